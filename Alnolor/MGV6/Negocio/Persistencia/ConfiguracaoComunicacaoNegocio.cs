using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Pedidos de carga das balanças (tabela PEDIDO_CARGA), atendidos pelo serviço Controle.
    /// </summary>
    public class ConfiguracaoComunicacaoNegocio : AbstractNegocio
    {
        public ConfiguracaoComunicacaoNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        /// <summary>Enfileira um pedido de carga; acumulados = a carga leva também os requisitos acumulados.</summary>
        public void SalvaPedidoCarga(string solicitante, bool acumulados)
        {
            Executa("INSERT INTO PEDIDO_CARGA (SOLICITANTE, DATA, ACUMULADOS, PROCESSADO) VALUES (@SOLICITANTE, CURRENT_TIMESTAMP, @ACUMULADOS, 0)",
                new SqlParameter("@SOLICITANTE", solicitante), new SqlParameter("@ACUMULADOS", acumulados ? 1 : 0));
        }

        /// <summary>Pede a carga das balanças depois de uma importação.</summary>
        public void EfetuaCarga(bool importouReqAcumulados, ConfiguracaoAplicacaoTO configuracao)
        {
            SalvaPedidoCarga("CARGA REMOTA", importouReqAcumulados);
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
