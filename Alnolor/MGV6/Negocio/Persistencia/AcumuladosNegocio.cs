/*
 * Loads and saves one TBACUMULADOS row, with a scale code, item code, price, quantity, weight and
 * transaction count, through the base class's Localiza and Salva.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class AcumuladosNegocio : AbstractNegocio
    {
        /// <summary>
        /// Leaves Tabela and ChavePrimaria unset; only the store constructor prepares Localiza and
        /// Salva.
        /// </summary>
        public AcumuladosNegocio()
        {
        }

        public AcumuladosNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBACUMULADOS";
            ChavePrimaria = "ACM_CODIGO";
        }

        private int codigo;

        /// <summary>
        /// LimpaCampos sets this to the current time, so a new row is dated when Novo runs, not
        /// when Salva does.
        /// </summary>
        private DateTime data;

        public int CodBalanca { get; set; }

        public int CodItem { get; set; }

        public decimal Preco { get; set; }

        public decimal Quantidade { get; set; }

        public decimal Peso { get; set; }

        public int Transacoes { get; set; }


        /// <summary>Localiza pela coluna INT dada, com o valor em texto.</summary>
        public new bool Localiza(string campo, string valor, SqlTransaction transacao)
        {
            // The transaction is not used. "15" becomes 15, and non-numeric text throws
            // FormatException.
            return Localiza(campo, (object)Convert.ToInt32(valor));
        }

        /// <summary>
        /// CodBalanca and CodItem keep their previous values.
        /// </summary>
        public override void LimpaCampos()
        {
            codigo = 0;
            data = DateTime.Now;
            Preco = 0;
            Quantidade = 0;
            Peso = 0;
            Transacoes = 0;
        }

        /// <summary>
        /// Reads only the first row; a NULL in any column makes its Convert call throw.
        /// </summary>
        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            codigo = Convert.ToInt32(linha["ACM_CODIGO"]);
            data = Convert.ToDateTime(linha["ACM_DATA"]);
            CodBalanca = Convert.ToInt32(linha["BAL_CODIGO"]);
            CodItem = Convert.ToInt32(linha["ITN_CODIGO"]);
            Preco = Convert.ToDecimal(linha["ACM_PRECO"]);
            Quantidade = Convert.ToDecimal(linha["ACM_QUANTIDADE"]);
            Peso = Convert.ToDecimal(linha["ACM_PESO"]);
            Transacoes = Convert.ToInt32(linha["ACM_TRANSACOES"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            List<SqlParameter> parametros = new List<SqlParameter> { new SqlParameter("@BAL_CODIGO", CodBalanca), new SqlParameter("@ITN_CODIGO", CodItem), new SqlParameter("@ACM_DATA", data), new SqlParameter("@ACM_PRECO", Preco),
                new SqlParameter("@ACM_QUANTIDADE", Quantidade), new SqlParameter("@ACM_PESO", Peso), new SqlParameter("@ACM_TRANSACOES", Transacoes) };
            // The key is added only for UPDATE, where Salva uses it in WHERE and leaves it out of
            // SET; INSERT lists just the seven other columns.
            if (!NovoRegistro)
                parametros.Add(new SqlParameter("@ACM_CODIGO", codigo));
            return parametros.ToArray();
        }
    }
}
