using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Comuns.Utils
{
    /// <summary>
    /// Modo da instalação: central (MGV 6 Global) quando o arquivo de lojas tem a central (código -1).
    /// </summary>
    public static class InformacoesMGV
    {
        private static bool? modoCentral;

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

        public static LojaTO LojaCentral
        {
            get { return LojaNegocio.RetornaLoja(-1); }
        }

        /// <summary>Usuário logado: nenhum nos programas sem login.</summary>
        public static int? CodigoUsuarioCorrente { get; }

        /// <summary>
        /// Banco das tabelas de gerenciamento (funcionalidades, política, log): a central ou a loja.
        /// </summary>
        public static int CodigoLojaTabelasGerenciamento()
        {
            if (ModoCentral)
                return LojaCentral.CodigoInt;
            var lojas = LojaNegocio.RetornaListaSomenteLojas();
            return lojas.Count > 0 ? lojas[0].CodigoInt : 0;
        }
    }
}
