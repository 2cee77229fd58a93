using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TransacoesBalRawNegocio : AbstractNegocio
    {
        public TransacoesBalRawNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBTRANSACAOBALRAW";
        }

        /// <summary>Apaga as transações brutas já enviadas com mais de 7 dias.</summary>
        public void LimpaTransacaoesBalancaRaw()
        {
            ApagaAnteriores("TBR_DATA", 7, "TBR_ENVIADA = 1");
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

        public List<TransacaoBalancaRawTO> SelecionaTransacaosPendentesDeEnvio()
        {
            return Consulta("SELECT TBR_CODIGO, TBR_DADOORIGINAL FROM TBTRANSACAOBALRAW WHERE TBR_ENVIADA = 0 ORDER BY TBR_CODIGO").Tables[0].Rows.Cast<DataRow>()
                .Select(l => new TransacaoBalancaRawTO { Codigo = Texto(l, "TBR_CODIGO"), DadoOriginal = Convert.ToString(l["TBR_DADOORIGINAL"]) }).ToList();
        }

        public void MarcaTransacoesComoEnviadas(List<TransacaoBalancaRawTO> transacoes)
        {
            foreach (TransacaoBalancaRawTO transacao in transacoes)
                Executa("UPDATE TBTRANSACAOBALRAW SET TBR_ENVIADA = 1 WHERE TBR_CODIGO = @CODIGO", new SqlParameter("@CODIGO", int.Parse(transacao.Codigo)));
        }
    }
}
