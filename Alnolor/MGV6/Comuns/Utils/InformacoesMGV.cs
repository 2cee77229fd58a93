using System;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class InformacoesMGV
    {
        private static LojaTO lojaLogada;

        public static bool ModoCentral { get; set; }

        public static bool VersaoMGVGlobalClient { get; set; }

        public static LojaTO LojaCentral
        {
            get { return LojaNegocio.RetornaDadosCentral(); }
        }

        /// <summary>A loja em uso; sem uma definida, a primeira do arquivo de lojas.</summary>
        public static LojaTO LojaLogada
        {
            get { return lojaLogada ?? LojaNegocio.RetornaListaSomenteLojas().FirstOrDefault(); }
            set { lojaLogada = value; }
        }

        /// <summary>O modo central vale quando o arquivo de lojas tem a central.</summary>
        public static void VerificaSeEModoCentral()
        {
            ModoCentral = LojaNegocio.RetornaDadosCentral() != null;
        }

        /// <summary>Banco das tabelas de gerenciamento: a central no modo central, senão a loja em uso.</summary>
        public static int CodigoLojaTabelasGerenciamento()
        {
            return ModoCentral ? -1 : LojaLogada.CodigoInt;
        }

        /// <summary>Verdadeiro enquanto o programa está ativado no banco da string de conexão.</summary>
        public static bool ProgramaAtivo(string stringConexao)
        {
            throw new NotImplementedException();
        }
    }
}
