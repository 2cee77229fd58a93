using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Resources;

// As informações gerais de um assembly são controladas por conjunto de atributos. Altere estes valores de atributo para modificar as informações
// que estão associadas a um assembly.
[assembly: AssemblyTitle("PainelControle")]
[assembly: AssemblyDescription("Painel de Controle do MGV 6")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("PRIRALIX Sistemas de Automação")]
[assembly: AssemblyProduct("PainelControle")]
[assembly: AssemblyCopyright("Copyright © Alnolor do Brasil 2010")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Definir ComVisible como false torna os tipos neste assembly invisíveis
// para componentes COM. Caso precise acessar um tipo neste assembly de
// COM, defina o atributo ComVisible como true nesse tipo.
[assembly: ComVisible(false)]

// O GUID a seguir será destinado à ID de typelib se este projeto for exposto para COM
[assembly: Guid("a7fe058a-3fed-4cca-9a5f-3b3c72a9c843")]

// As informações da versão de um assembly consistem nos quatro valores a seguir:
//
//      Versão Principal
//      Versão Secundária 
//      Número da Versão
//      Revisão
//
// Você pode especificar todos os valores ou indicar como padrão os números de Versão e da Revisão 
// utilizando o "*", como mostrado abaixo:
[assembly: AssemblyVersion("1.6.222.2022")]

[assembly: SatelliteContractVersion("1.6.222.2022")]
[assembly: AssemblyFileVersion("1.6.222.2022")]

[assembly: NeutralResourcesLanguage("pt-BR")]
