using System;
using System.Data.SqlClient;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class Validador
    {
        /// <summary>
        /// Diz se o banco responde; mantemAberta não se aplica a uma conexão de teste, que é sempre fechada.
        /// </summary>
        public static bool ValidaConexao(bool mantemAberta, string stringConexao)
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
