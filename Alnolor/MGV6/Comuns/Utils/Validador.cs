using System;
using System.Data.SqlClient;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class Validador
    {
        /// <summary>
        /// Verdadeiro quando o banco da string de conexão abre.
        /// </summary>
        public static bool ValidaConexao(bool exibeMensagem, string stringConexao)
        {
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
    }
}
