using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Vendas registradas pelas balanças (TBTRANSACAOBALANCA) com a validade do produto.
    /// </summary>
    public class TransacaoBalancaNegocio : AbstractNegocio
    {
        public TransacaoBalancaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        /// <summary>
        /// Transações ainda não marcadas como vencidas cujo produto vence até amanhã.
        /// </summary>
        public List<TransacaoBalancaTO> RetornaTransacoesQueEstaoParaVencer()
        {
            List<TransacaoBalancaTO> transacoes = new List<TransacaoBalancaTO>();
            DataSet dados = Consulta("SELECT TRB_DATA_VALIDADE FROM TBTRANSACAOBALANCA WHERE TRB_VENCIDA = 0 AND TRB_DATA_VALIDADE <= @LIMITE", new SqlParameter("@LIMITE", DateTime.Now.AddDays(1)));
            foreach (DataRow linha in dados.Tables[0].Rows)
                transacoes.Add(new TransacaoBalancaTO { DataValidade = linha["TRB_DATA_VALIDADE"] as DateTime? });
            return transacoes;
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
