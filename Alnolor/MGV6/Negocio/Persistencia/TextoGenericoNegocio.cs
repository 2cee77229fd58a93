/*
 * Loads one TBTEXTOGENERICO record, keyed by TXG_CODIGO, into Codigo, Data and TextoGenerico
 * through the base class. ObtemParametros sends no parameters, and LimpaCampos leaves the fields
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TextoGenericoNegocio : AbstractNegocio
    {
        public TextoGenericoNegocio()
        {
        }

        public TextoGenericoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBTEXTOGENERICO";
            ChavePrimaria = "TXG_CODIGO";
        }

        public int Codigo { get; set; }

        public DateTime Data { get; set; }

        public string TextoGenerico { get; set; }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
            // Only the first row of the first table is used, so the data set must hold at least
            // one row or the indexing throws.
            DataRow linha = dados.Tables[0].Rows[0];
            Codigo = Convert.ToInt32(linha["TXG_CODIGO"]);
            Data = Convert.ToDateTime(linha["TXG_DATA"]);
            TextoGenerico = Convert.ToString(linha["TXG_TEXTO"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
