using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Comuns.Utils
{
    /// <summary>
    /// Estado do programa em execução: modos pedidos na linha de comando, loja e usuário logados.
    /// </summary>
    public static class InformacoesMGV
    {
        public static bool ModoCentral { get; set; }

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

        public static LojaTO LojaLogada { get; set; }

        /// <summary>
        /// Código da loja logada; sem loja, o da central (matriz), -1.
        /// </summary>
        public static int CodigoLojaOuMatriz()
        {
            return LojaLogada != null ? LojaLogada.CodigoInt : -1;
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
    }
}
