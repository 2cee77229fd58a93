using System.Data;
using System.Data.SqlClient;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Log da carga remota por TCP (tabela LOG_CARGA_REMOTA_TCP: DATA, ORIGEM, MENSAGEM).
    /// </summary>
    public class LogCargaRemotaTCPNegocio : AbstractNegocio
    {
        public LogCargaRemotaTCPNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public void Registra(string origem, string mensagem)
        {
            Executa("INSERT INTO LOG_CARGA_REMOTA_TCP (DATA, ORIGEM, MENSAGEM) VALUES (CURRENT_TIMESTAMP, @ORIGEM, @MENSAGEM)", new SqlParameter("@ORIGEM", origem), new SqlParameter("@MENSAGEM", mensagem));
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
