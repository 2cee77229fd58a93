using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Avisos dos programas para o AutoManager (TBAUTOMANAGERMESSAGE).</summary>
    public class AutoManagerMessageNegocio : AbstractNegocio
    {
        public AutoManagerMessageNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public bool RegistraInformativaSoftware(InformativaEnum informativa, AppsMGV6Enum aplicacao, int loja, string mensagem)
        {
            return Executa("INSERT INTO TBAUTOMANAGERMESSAGE (AMM_DATA, AMM_INFORMATIVA, AMM_APLICACAO, AMM_LOJA, AMM_MENSAGEM) VALUES (CURRENT_TIMESTAMP, @informativa, @aplicacao, @loja, @mensagem)",
                new SqlParameter("@informativa", (int)informativa), new SqlParameter("@aplicacao", (int)aplicacao), new SqlParameter("@loja", loja), new SqlParameter("@mensagem", mensagem)) == 1;
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
