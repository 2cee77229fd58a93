/*
 * Performs the same nutrition-fact reads as InformacaoNutricionalNegocio, but the caller passes
 * the SQL text itself and rows are read by column name. Any query given must therefore bind
 * @BAL_CODIGO and return IN_CODIGO, IN_DESCRICAO, IN_PORCAO and IN_VALORENERGETICO. This class has
 * no export or state-marking step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class InformacaoNutricional_333_2011Negocio : AbstractNegocio
    {
        public InformacaoNutricional_333_2011Negocio()
        {
        }

        public InformacaoNutricional_333_2011Negocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        /// <summary>As informações nutricionais que a consulta dada (com @BAL_CODIGO) devolve.</summary>
        public List<AbstractTO> ConsultaInformacoesAssociadasBalanca(int codigoBalanca, string sql)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // A NULL energy value makes Convert.ToDecimal throw InvalidCastException, because
            // DBNull converts to no number.
            foreach (DataRow linha in Consulta(sql, new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new InformacaoNutricionalTO
                {
                    Codigo = Convert.ToString(linha["IN_CODIGO"]),
                    Descricao = Convert.ToString(linha["IN_DESCRICAO"]),
                    Porcao = Convert.ToString(linha["IN_PORCAO"]),
                    ValorEnergetico = Convert.ToDecimal(linha["IN_VALORENERGETICO"])
                });
            return lista;
        }

        public int ConsultaQtdInformacoesAssociadasBalanca(int codigoBalanca, string sql)
        {
            // The query must return at least one row, and its first cell is taken as the count.
            return Convert.ToInt32(Consulta(sql, new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows[0][0]);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql, bool alterados)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // Only the first column is read, by position, so the deletion query may return the
            // code under any column name.
            foreach (DataRow linha in Consulta(sql, new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new InformacaoNutricionalTO { Codigo = Convert.ToString(linha[0]) });
            return lista;
        }

        /// <summary>Calcula o valor diário (%VD) de cada informação sobre 2000 kcal.</summary>
        public void AtualizaValoresDiarios(ref List<AbstractTO> lista)
        {
            // Rounding goes to even: 30 kcal gives 1.5, which becomes 2, and 10 kcal gives 0.5,
            // which becomes 0.
            foreach (InformacaoNutricionalTO informacao in lista)
                informacao.ValorDiario = (int)Math.Round(informacao.ValorEnergetico * 100 / 2000);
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
