/*
 * Reads the maximum number of lines allowed for a data type on a scale type. The other overrides
 * do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class LimiteDadosNegocio : AbstractNegocio
    {
        public LimiteDadosNegocio()
        {
        }

        public LimiteDadosNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        /// <summary>O limite de linhas do tipo de dado no tipo de balança (TBLIMITEDADOS); lista vazia quando não há.</summary>
        public List<AbstractTO> ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum tipoDado, int codTipoBalanca)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // The enum is passed as its integer value. Each matching row becomes one LimiteDadoTO
            // holding only NumMaxLinhas, and no match gives an empty list rather than null.
            foreach (DataRow linha in Consulta("SELECT LDA_NUMMAXLINHAS FROM TBLIMITEDADOS WHERE TDA_CODIGO = @TIPO AND TBA_CODIGO = @BALANCA", new SqlParameter("@TIPO", (int)tipoDado), new SqlParameter("@BALANCA", codTipoBalanca)).Tables[0].Rows)
                lista.Add(new LimiteDadoTO { NumMaxLinhas = Convert.ToInt32(linha[0]) });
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
