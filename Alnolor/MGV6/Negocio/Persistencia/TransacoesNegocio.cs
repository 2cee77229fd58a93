/*
 * Maps one TBTRANSACOES row (a scale code, date, hour and transaction count) to properties for the
 * AbstractNegocio base. AtualizaDados copies a loaded row into them, LimpaCampos resets part of
 * them, and ObtemParametros turns them into SQL parameters. DefineFiltroDataHora sets Filtro and
 * ValoresFiltro to narrow lookups to one day and one hour.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TransacoesNegocio : AbstractNegocio
    {
        /// <summary>
        /// This constructor leaves Tabela and ChavePrimaria unset.
        /// </summary>
        public TransacoesNegocio()
        {
        }

        public TransacoesNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBTRANSACOES";
            ChavePrimaria = "TRS_CODIGO";
        }

        private int codigo;

        public int CodBalanca { get; set; }

        public DateTime Data { get; set; }

        public int Transacoes { get; set; }

        public int Hora { get; set; }


        /// <summary>Localiza limita-se aos registros do dia da data dada e da hora dada.</summary>
        public void DefineFiltroDataHora(DateTime data, int hora)
        {
            // Half-open day range: for a data at any time on day D, rows from D 00:00 up to but
            // not including D+1 00:00 match, so the time part of data is ignored.
            Filtro = "TRS_DATA >= @INICIO_FILTRO AND TRS_DATA < @FIM_FILTRO AND TRS_HORA = @HORA_FILTRO";
            ValoresFiltro["@INICIO_FILTRO"] = data.Date;
            ValoresFiltro["@FIM_FILTRO"] = data.Date.AddDays(1);
            ValoresFiltro["@HORA_FILTRO"] = hora;
        }

        /// <summary>Localiza pela coluna INT dada, com o valor em texto.</summary>
        public new bool Localiza(string campo, string valor, SqlTransaction transacao)
        {
            // Convert.ToInt32 throws FormatException on non-numeric text and gives 0 for null.
            return Localiza(campo, (object)Convert.ToInt32(valor));
        }

        public override void LimpaCampos()
        {
            // CodBalanca, Data and Hora keep their previous values.
            codigo = 0;
            Transacoes = 0;
        }

        public override void AtualizaDados(DataSet dados)
        {
            // Only the first row of the first table is read.
            DataRow linha = dados.Tables[0].Rows[0];
            codigo = Convert.ToInt32(linha["TRS_CODIGO"]);
            CodBalanca = Convert.ToInt32(linha["BAL_CODIGO"]);
            Data = Convert.ToDateTime(linha["TRS_DATA"]);
            Hora = Convert.ToInt32(linha["TRS_HORA"]);
            Transacoes = Convert.ToInt32(linha["TRS_TRANSACOES"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            List<SqlParameter> parametros = new List<SqlParameter> { new SqlParameter("@BAL_CODIGO", CodBalanca), new SqlParameter("@TRS_DATA", Data), new SqlParameter("@TRS_HORA", Hora), new SqlParameter("@TRS_TRANSACOES", Transacoes) };
            if (!NovoRegistro)
                parametros.Add(new SqlParameter("@TRS_CODIGO", codigo));
            return parametros.ToArray();
        }
    }
}
