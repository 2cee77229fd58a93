using System;
using System.Data.SqlClient;
using System.IO;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class Validador
    {
        public static bool ValidaConexao(bool mostraMensagem, string stringConexao)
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

        public static bool ValidaPasta(string pasta)
        {
            return Directory.Exists(pasta);
        }
    }
}
