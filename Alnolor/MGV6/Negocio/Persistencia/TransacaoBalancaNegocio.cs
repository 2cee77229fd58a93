using System;
using System.Data;
using System.Data.SqlClient;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Transações das balanças (tabela TRANSACAO_BALANCA): a venda no PDV e a exportação da validade das rastreáveis.
    /// </summary>
    public class TransacaoBalancaNegocio : AbstractNegocio
    {
        public TransacaoBalancaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public void MarcaVendida(long codigoDaTransacao, DateTime dataVenda)
        {
            Executa("UPDATE TRANSACAO_BALANCA SET VENDIDA = 1, DATA_VENDA = @DATA WHERE CODIGO_DA_TRANSACAO = @CODIGO", new SqlParameter("@DATA", dataVenda), new SqlParameter("@CODIGO", codigoDaTransacao));
        }

        /// <summary>Vendidas cuja validade ainda não foi exportada: CODIGO_DA_TRANSACAO, ITEM, DATA_VALIDADE.</summary>
        public DataTable SelecionaVendidasNaoExportadas()
        {
            return Consulta("SELECT CODIGO_DA_TRANSACAO, ITEM, DATA_VALIDADE FROM TRANSACAO_BALANCA WHERE VENDIDA = 1 AND VALIDADE_EXPORTADA = 0 ORDER BY CODIGO_DA_TRANSACAO").Tables[0];
        }

        public void MarcaValidadeExportada(long codigoDaTransacao)
        {
            Executa("UPDATE TRANSACAO_BALANCA SET VALIDADE_EXPORTADA = 1 WHERE CODIGO_DA_TRANSACAO = @CODIGO", new SqlParameter("@CODIGO", codigoDaTransacao));
        }

        /// <summary>Acumulados por item: ITEM, QUANTIDADE (transações), VENDIDAS.</summary>
        public DataTable SelecionaTotaisPorItem()
        {
            return Consulta("SELECT ITEM, COUNT(*) AS QUANTIDADE, SUM(VENDIDA) AS VENDIDAS FROM TRANSACAO_BALANCA GROUP BY ITEM ORDER BY ITEM").Tables[0];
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
