using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Formularios
{
    /// <summary>
    /// Consulta de leitura dos painéis do monitor no banco de uma loja; null quando o banco não responde.
    /// </summary>
    internal static class ConsultaLoja
    {
        public static DataTable Consulta(int loja, string sql, params SqlParameter[] parametros)
        {
            try
            {
                using (SqlConnection conexao = new SqlConnection(LojaNegocio.RetornaLoja(loja).StringConexaoSenhaDesmascarada))
                using (SqlDataAdapter adaptador = new SqlDataAdapter(sql, conexao))
                {
                    adaptador.SelectCommand.Parameters.AddRange(parametros);
                    DataTable dados = new DataTable();
                    adaptador.Fill(dados);
                    return dados;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
