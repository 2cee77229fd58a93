using System;
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Comuns.Utils
{
    /// <summary>
    /// Estado do programa em execução: modos pedidos na linha de comando, loja e usuário logados.
    /// </summary>
    public static class InformacoesMGV
    {
        /// <summary>Central (MGV 6 Global) quando definido assim ou, sem definição, quando o arquivo de lojas tem a central.</summary>
        public static bool ModoCentral
        {
            get
            {
                if (modoCentral == null)
                    modoCentral = LojaCentral != null;
                return modoCentral.Value;
            }
            set { modoCentral = value; }
        }

        public static bool ModoCentralLoja { get; private set; }

        public static bool ModoSetup { get; private set; }

        public static bool ModoUninstall { get; private set; }

        public static bool ModoTesteDeVersao { get; private set; }

        public static string VersaoParaTestar { get; private set; }

        public static bool RodouWizard { get; set; }

        public static bool AutenticacaoAutomatica { get; set; }

        public static string UsuarioLogin { get; set; }

        public static string SenhaLogin { get; private set; }

        public static int? CodigoUsuarioCorrente { get; set; }

        private static LojaTO lojaLogada;

        /// <summary>A loja em uso; sem uma definida, fora do modo central, a primeira do arquivo de lojas.</summary>
        public static LojaTO LojaLogada
        {
            get { return lojaLogada ?? (ModoCentral ? null : LojaNegocio.RetornaListaSomenteLojas().FirstOrDefault()); }
            set { lojaLogada = value; }
        }

        public static bool VersaoMGVGlobalClient { get; set; }

        public static bool ModoLoja
        {
            get { return !ModoCentral; }
        }

        public static LojaTO LojaCentral
        {
            get { return LojaNegocio.RetornaDadosCentral(); }
        }

        /// <summary>Modo central quando o arquivo de lojas tem a central, código -1.</summary>
        public static void VerificaSeEModoCentral()
        {
            ModoCentral = LojaCentral != null;
        }

        /// <summary>Banco das tabelas de gerenciamento: a central no modo central, senão a loja em uso.</summary>
        public static int CodigoLojaTabelasGerenciamento()
        {
            return ModoCentral ? -1 : CodigoLojaOuMatriz();
        }

        /// <summary>
        /// Stand-in da ativação do produto (a licença do MGV 6 que o Controle consulta antes de cada comunicação da fila):
        /// a ativação não se obtém nestas máquinas, então responde sempre "não ativado".
        /// </summary>
        public static bool ProgramaAtivo(string stringConexao)
        {
            return false;
        }

        /// <summary>
        /// Código da loja logada; sem loja, o da central (matriz), -1, no modo central, senão o da primeira loja.
        /// </summary>
        public static int CodigoLojaOuMatriz()
        {
            if (LojaLogada != null)
                return LojaLogada.CodigoInt;
            if (ModoCentral)
                return -1;
            LojaTO primeira = LojaNegocio.RetornaListaSomenteLojas().FirstOrDefault();
            return primeira == null ? 0 : primeira.CodigoInt;
        }

        /// <summary>
        /// Chaves da linha de comando, em maiúsculas ou não: MODOCENTRAL, MODOCENTRALLOJA, SETUP, UNINSTALL,
        /// TESTEVERSAO=versão, USUARIO=login e SENHA=senha (qualquer dos dois pede o login automático).
        /// </summary>
        public static void DefineInformacoesMGV(string[] args)
        {
            Dictionary<string, string> chaves = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                string[] partes = arg.Split(new char[] { '=' }, 2);
                chaves[partes[0].Trim().ToUpper()] = partes.Length > 1 ? partes[1] : string.Empty;
            }
            string valor;
            ModoCentral = chaves.ContainsKey("MODOCENTRAL");
            ModoCentralLoja = chaves.ContainsKey("MODOCENTRALLOJA");
            ModoSetup = chaves.ContainsKey("SETUP");
            ModoUninstall = chaves.ContainsKey("UNINSTALL");
            ModoTesteDeVersao = chaves.TryGetValue("TESTEVERSAO", out valor);
            VersaoParaTestar = valor;
            AutenticacaoAutomatica = chaves.ContainsKey("USUARIO") || chaves.ContainsKey("SENHA");
            UsuarioLogin = chaves.TryGetValue("USUARIO", out valor) ? valor : string.Empty;
            SenhaLogin = chaves.TryGetValue("SENHA", out valor) ? valor : string.Empty;
        }

        private static bool? modoCentral;
    }
}
