using System;
using System.Data.SqlClient;
using System.IO;

namespace Alnolor.Componentes.Logger
{
    /// <summary>
    /// Log da aplicação: uma linha por mensagem no arquivo ArquivoLog e, com GravaNoBD, na tabela TBLOGAPLICACAO do banco de StringConexao.
    /// </summary>
    public static class Logger
    {
        private static readonly object trava = new object();

        public static string VersaoApp { get; set; }

        public static string NomeAplicacao { get; set; }

        public static bool RealizaLimpezaLogsAoLogar { get; set; }

        public static string ArquivoLog { get; set; }

        public static bool GravaNoBD { get; set; }

        public static bool GravaApenasNoArqTxt { get; set; }

        public static string StringConexao { get; set; }

        public static void GeraLog(string mensagem, CategoriaLogAplicacao categoria)
        {
            lock (trava)
            {
                try
                {
                    if (!string.IsNullOrEmpty(ArquivoLog))
                        File.AppendAllText(ArquivoLog, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " [" + categoria + "] " + NomeAplicacao + " " + VersaoApp + " - " + mensagem + Environment.NewLine);
                    if (GravaNoBD && !GravaApenasNoArqTxt && !string.IsNullOrEmpty(StringConexao))
                    {
                        using (SqlConnection conexao = new SqlConnection(StringConexao))
                        using (SqlCommand comando = new SqlCommand("INSERT INTO TBLOGAPLICACAO (LOG_DATA, LOG_CATEGORIA, LOG_APLICACAO, LOG_MENSAGEM) VALUES (CURRENT_TIMESTAMP, @categoria, @aplicacao, @mensagem)", conexao))
                        {
                            comando.Parameters.AddWithValue("@categoria", categoria.ToString());
                            comando.Parameters.AddWithValue("@aplicacao", NomeAplicacao ?? string.Empty);
                            comando.Parameters.AddWithValue("@mensagem", mensagem);
                            conexao.Open();
                            comando.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
