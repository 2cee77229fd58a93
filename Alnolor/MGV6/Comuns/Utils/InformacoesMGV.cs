using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Comuns.Utils
{
    /// <summary>
    /// Modo de operação: central (o arquivo de lojas tem a central, código -1) ou loja.
    /// </summary>
    public static class InformacoesMGV
    {
        public static bool ModoCentral { get; set; }

        public static bool ModoLoja
        {
            get { return !ModoCentral; }
        }

        /// <summary>Cliente do MGV 6 Global: não vigia os serviços locais.</summary>
        public static bool VersaoMGVGlobalClient { get; set; }

        public static LojaTO LojaCentral
        {
            get { return LojaNegocio.RetornaLoja(-1); }
        }

        public static LojaTO LojaLogada { get; set; }

        public static void VerificaSeEModoCentral()
        {
            ModoCentral = LojaNegocio.RetornaListaLojas().Exists(l => l.CodigoInt == -1);
        }

        /// <summary>Loja cujo banco guarda as tabelas de gerenciamento (permissões, política, configurações gerais).</summary>
        public static int CodigoLojaTabelasGerenciamento()
        {
            return CodigoLojaOuMatriz();
        }

        /// <summary>A central (-1) no modo central; senão a primeira loja do arquivo de lojas.</summary>
        public static int CodigoLojaOuMatriz()
        {
            if (ModoCentral)
                return -1;
            var lojas = LojaNegocio.RetornaListaSomenteLojas();
            return lojas.Count > 0 ? lojas[0].CodigoInt : 0;
        }
    }
}
