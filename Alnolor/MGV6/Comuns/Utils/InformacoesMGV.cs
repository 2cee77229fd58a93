using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Comuns.Utils
{
    /// <summary>
    /// Modo do sistema: central (o arquivo de lojas tem a central, código -1) ou loja.
    /// </summary>
    public static class InformacoesMGV
    {
        public static bool ModoCentral { get; set; }

        public static bool ModoLoja
        {
            get { return !ModoCentral; }
        }

        public static LojaTO LojaCentral
        {
            get { return LojaNegocio.RetornaDadosCentral(); }
        }

        public static LojaTO LojaLogada { get; set; }

        public static void VerificaSeEModoCentral()
        {
            ModoCentral = LojaCentral != null;
        }

        /// <summary>Loja das tabelas de gerenciamento: a central, ou a primeira loja.</summary>
        public static int CodigoLojaTabelasGerenciamento()
        {
            return CodigoLojaOuMatriz();
        }

        public static int CodigoLojaOuMatriz()
        {
            if (ModoCentral)
                return -1;
            if (LojaLogada != null)
                return LojaLogada.CodigoInt;
            LojaTO primeira = LojaNegocio.RetornaListaSomenteLojas().FirstOrDefault();
            return primeira == null ? 0 : primeira.CodigoInt;
        }
    }
}
