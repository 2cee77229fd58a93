using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Transações das balanças como chegaram (tabela TRANSACAO_BALANCA_RAW: CODIGO, DADO_ORIGINAL, ENVIADA 0/1),
    /// enviadas ao MGV 6 Global no modo loja.
    /// </summary>
    public class TransacoesBalRawNegocio : AbstractNegocio
    {
        public TransacoesBalRawNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public List<TransacaoBalancaRawTO> SelecionaTransacaosPendentesDeEnvio()
        {
            return Consulta("SELECT CODIGO, DADO_ORIGINAL FROM TRANSACAO_BALANCA_RAW WHERE ENVIADA = 0 ORDER BY CODIGO").Tables[0].Rows.Cast<DataRow>()
                .Select(l => new TransacaoBalancaRawTO { Codigo = Texto(l, "CODIGO"), DadoOriginal = (string)l["DADO_ORIGINAL"] }).ToList();
        }

        public void MarcaTransacoesComoEnviadas(List<TransacaoBalancaRawTO> transacoes)
        {
            foreach (TransacaoBalancaRawTO transacao in transacoes)
                Executa("UPDATE TRANSACAO_BALANCA_RAW SET ENVIADA = 1 WHERE CODIGO = @CODIGO", new SqlParameter("@CODIGO", int.Parse(transacao.Codigo)));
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
