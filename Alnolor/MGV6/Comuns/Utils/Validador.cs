/*
 * Checks whether a database connection string opens and whether a folder exists, each answered as
 * a plain boolean.
 */
using System;
using System.Data.SqlClient;
using System.IO;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class Validador
    {
        /// <summary>
        /// Verdadeiro quando o banco da string de conexão abre.
        /// </summary>
        public static bool ValidaConexao(bool exibeMensagem, string stringConexao)
        {
            // Any failure lands in the catch and yields false, including a malformed string, an
            // unreachable server or a refused login; the using block closes the opened connection
            // before true is returned.
            try
            {
                using (SqlConnection conexao = new SqlConnection(stringConexao))
                    conexao.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ValidaPasta(string pasta)
        {
            return Directory.Exists(pasta);
        }
    }
}
