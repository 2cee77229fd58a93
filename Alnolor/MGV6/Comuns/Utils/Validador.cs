using System;
using System.Data.SqlClient;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class Validador
    {
        /// <summary>Verdadeiro quando o banco abre; mantemAberta não se aplica (a conexão é só do teste).</summary>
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
