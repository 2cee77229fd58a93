/*
 * Persists TBTOLERANCIA records (scale code, date, value) keyed by TOL_CODIGO. AtualizaDados
 * copies the first row of a result into the fields, and ObtemParametros turns them back into
 * parameters, adding the code only for an existing record. Ultimo loads the newest record that
 * matches the current Filtro.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ToleranciaNegocio : AbstractNegocio
    {
        public ToleranciaNegocio()
        {
        }

        public ToleranciaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBTOLERANCIA";
            ChavePrimaria = "TOL_CODIGO";
        }

        private int codigo;

        public int CodBalanca { get; set; }

        public DateTime Data { get; set; }

        public decimal Valor { get; set; }


        /// <summary>Carrega o último registro (o de maior código) que atende Filtro; false quando não há.</summary>
        public bool Ultimo(SqlTransaction transacao)
        {
            // Filtro is inserted as SQL text, and when it is null or empty every row qualifies.
            // The descending sort puts the highest code first, and AtualizaDados reads only that
            // row.
            DataSet dados = Consulta("SELECT * FROM TBTOLERANCIA" + (string.IsNullOrEmpty(Filtro) ? "" : " WHERE " + Filtro) + " ORDER BY TOL_CODIGO DESC");
            if (dados.Tables[0].Rows.Count == 0)
                return false;
            AtualizaDados(dados);
            // Marks the loaded record as existing, so ObtemParametros then adds TOL_CODIGO.
            NovoRegistro = false;
            return true;
        }

        /// <summary>Localiza pela coluna INT dada, com o valor em texto.</summary>
        public new bool Localiza(string campo, string valor, SqlTransaction transacao)
        {
            // The text value becomes an int for the INT column, and non-numeric text throws
            // FormatException.
            return Localiza(campo, (object)Convert.ToInt32(valor));
        }

        public override void LimpaCampos()
        {
            codigo = 0;
            Valor = 0;
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            codigo = Convert.ToInt32(linha["TOL_CODIGO"]);
            CodBalanca = Convert.ToInt32(linha["BAL_CODIGO"]);
            Data = Convert.ToDateTime(linha["TOL_DATA"]);
            Valor = Convert.ToDecimal(linha["TOL_VALOR"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            List<SqlParameter> parametros = new List<SqlParameter> { new SqlParameter("@BAL_CODIGO", CodBalanca), new SqlParameter("@TOL_DATA", Data), new SqlParameter("@TOL_VALOR", Valor) };
            if (!NovoRegistro)
                parametros.Add(new SqlParameter("@TOL_CODIGO", codigo));
            return parametros.ToArray();
        }
    }
}
