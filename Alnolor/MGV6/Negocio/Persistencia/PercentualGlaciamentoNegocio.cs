/*
 * Reads every row of TBPERCENTUALGLACIAMENTO, in PGL_CODIGO order, into PercentualGlaciamentoTO
 * objects. The clear, load and parameter overrides do nothing, so this class only reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class PercentualGlaciamentoNegocio : AbstractNegocio
    {
        public PercentualGlaciamentoNegocio()
        {
        }

        public PercentualGlaciamentoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<AbstractTO> SelecionaTOs()
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // Columns are read by position, so if the SELECT changes, index 0 must stay PGL_CODIGO
            // and index 1 PGL_PERCENTUAL. An empty table yields an empty list.
            foreach (DataRow linha in Consulta("SELECT PGL_CODIGO, PGL_PERCENTUAL FROM TBPERCENTUALGLACIAMENTO ORDER BY PGL_CODIGO").Tables[0].Rows)
                lista.Add(new PercentualGlaciamentoTO { Codigo = Convert.ToString(linha[0]), Percentual = Convert.ToDecimal(linha[1]) });
            return lista;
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
