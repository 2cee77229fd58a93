/*
 * Persists one TBSOBRECARGA record (scale code, date, weight), keyed by SOB_CODIGO, through the
 * base class. AtualizaDados copies the first row of a result into the fields, and ObtemParametros
 * turns them back into parameters. DefineFiltroDataBalanca narrows the base search to one calendar
 * day. The private code is sent only when the record is not new.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class SobrecargaNegocio : AbstractNegocio
    {
        public SobrecargaNegocio()
        {
        }

        public SobrecargaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBSOBRECARGA";
            ChavePrimaria = "SOB_CODIGO";
        }

        private int codigo;

        public int CodBalanca { get; set; }

        public DateTime Data { get; set; }

        public decimal Peso { get; set; }

        /// <summary>Localiza limita-se aos registros do dia da data dada.</summary>
        public void DefineFiltroDataBalanca(DateTime data)
        {
            // The range is half-open, from midnight of the given day up to the next midnight. Its
            // values are stored in ValoresFiltro under the same names the filter text uses.
            Filtro = "SOB_DATA >= @INICIO_FILTRO AND SOB_DATA < @FIM_FILTRO";
            ValoresFiltro["@INICIO_FILTRO"] = data.Date;
            ValoresFiltro["@FIM_FILTRO"] = data.Date.AddDays(1);
        }

        /// <summary>Localiza pela balança (coluna INT) com o código em texto.</summary>
        public new bool Localiza(string campo, string valor, SqlTransaction transacao)
        {
            // The text value is converted to int so the comparison matches the INT column, and
            // non-numeric text throws FormatException.
            return Localiza(campo, (object)Convert.ToInt32(valor));
        }

        public override void LimpaCampos()
        {
            // CodBalanca and Data keep their previous values; only the code and the weight are
            // reset.
            codigo = 0;
            Peso = 0;
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            codigo = Convert.ToInt32(linha["SOB_CODIGO"]);
            CodBalanca = Convert.ToInt32(linha["BAL_CODIGO"]);
            Data = Convert.ToDateTime(linha["SOB_DATA"]);
            Peso = Convert.ToDecimal(linha["SOB_PESO"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            List<SqlParameter> parametros = new List<SqlParameter> { new SqlParameter("@BAL_CODIGO", CodBalanca), new SqlParameter("@SOB_DATA", Data), new SqlParameter("@SOB_PESO", Peso) };
            if (!NovoRegistro)
                parametros.Add(new SqlParameter("@SOB_CODIGO", codigo));
            return parametros.ToArray();
        }
    }
}
