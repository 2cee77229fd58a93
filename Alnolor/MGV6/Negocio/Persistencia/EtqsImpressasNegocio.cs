/*
 * Keeps an integer value per scale and day in TBETQSIMPRESSAS. DefineFiltroData limits the base
 * lookup to one calendar day, and the Localiza overload finds the scale's row within it.
 * ObtemParametros writes back the scale, date and value, and adds the row code only for an
 * existing row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class EtqsImpressasNegocio : AbstractNegocio
    {
        public EtqsImpressasNegocio()
        {
        }

        public EtqsImpressasNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBETQSIMPRESSAS";
            ChavePrimaria = "ETI_CODIGO";
        }

        private int codigo;

        public int CodBalanca { get; set; }

        public DateTime Data { get; set; }

        public int Valor { get; set; }

        /// <summary>Localiza limita-se aos registros do dia da data dada.</summary>
        public void DefineFiltroData(DateTime data)
        {
            // The range is half-open: for 14:30 on a day, it runs from that day's midnight up to,
            // but not including, the next midnight, so times late in the day still match.
            Filtro = "ETI_DATA >= @INICIO_FILTRO AND ETI_DATA < @FIM_FILTRO";
            ValoresFiltro["@INICIO_FILTRO"] = data.Date;
            ValoresFiltro["@FIM_FILTRO"] = data.Date.AddDays(1);
        }

        /// <summary>Localiza pela balança (coluna INT) com o código em texto.</summary>
        public new bool Localiza(string campo, string valor, SqlTransaction transacao)
        {
            // The code arrives as text and is turned into an int before the call, so a non-numeric
            // value throws FormatException.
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
            codigo = Convert.ToInt32(linha["ETI_CODIGO"]);
            CodBalanca = Convert.ToInt32(linha["BAL_CODIGO"]);
            Data = Convert.ToDateTime(linha["ETI_DATA"]);
            Valor = Convert.ToInt32(linha["ETI_VALOR"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            List<SqlParameter> parametros = new List<SqlParameter> { new SqlParameter("@BAL_CODIGO", CodBalanca), new SqlParameter("@ETI_DATA", Data), new SqlParameter("@ETI_VALOR", Valor) };
            // A new record gets no @ETI_CODIGO; an existing one adds the code that AtualizaDados
            // read.
            if (!NovoRegistro)
                parametros.Add(new SqlParameter("@ETI_CODIGO", codigo));
            return parametros.ToArray();
        }
    }
}
