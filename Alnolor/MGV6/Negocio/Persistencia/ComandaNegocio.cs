/*
 * Opens, closes and cancels scale comandas as table rows, with the status codes set in the SQL.
 * New numbers come from the table's current maximum plus one. Closing or cancelling only moves a
 * comanda still at status 0, so the return value tells whether it was found open.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Comandas pedidas pelas balanças (TBCOMANDA): número sequencial da loja; situação 0 aberta, 1 fechada, 2 cancelada.
    /// </summary>
    public class ComandaNegocio : AbstractNegocio
    {
        public ComandaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public EnumRetornoComanda RegistraComandaBalanca(int balanca, out int? numeroComanda)
        {
            // The lock makes callers in this process take the read-the-maximum-then-insert step
            // one at a time.
            lock (typeof(ComandaNegocio))
            {
                // For example, a highest number of 41 gives 42, and an empty table gives COALESCE
                // 0 + 1 = 1.
                numeroComanda = Convert.ToInt32(Consulta("SELECT COALESCE(MAX(CMD_NUMERO), 0) + 1 FROM TBCOMANDA").Tables[0].Rows[0][0]);
                Executa("INSERT INTO TBCOMANDA (CMD_NUMERO, CMD_BALANCA, CMD_SITUACAO, CMD_DATAABERTURA) VALUES (@numero, @balanca, 0, CURRENT_TIMESTAMP)",
                    new SqlParameter("@numero", numeroComanda.Value), new SqlParameter("@balanca", balanca));
                return EnumRetornoComanda.Sucesso;
            }
        }

        public EnumRetornoComanda FechaComanda(int balanca, int numeroComanda)
        {
            return Encerra(numeroComanda, 1);
        }

        public EnumRetornoComanda CancelaComanda(int balanca, int numeroComanda)
        {
            return Encerra(numeroComanda, 2);
        }

        /// <summary>Só uma comanda aberta muda de situação.</summary>
        private EnumRetornoComanda Encerra(int numeroComanda, int situacao)
        {
            // A missing number, or a comanda already closed or cancelled, changes 0 rows. Two open
            // rows with the same number would change 2. Neither case returns Sucesso.
            int alteradas = Executa("UPDATE TBCOMANDA SET CMD_SITUACAO = @situacao, CMD_DATAFECHAMENTO = CURRENT_TIMESTAMP WHERE CMD_NUMERO = @numero AND CMD_SITUACAO = 0",
                new SqlParameter("@situacao", situacao), new SqlParameter("@numero", numeroComanda));
            return alteradas == 1 ? EnumRetornoComanda.Sucesso : EnumRetornoComanda.ComandaNaoEncontrada;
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
