using System;
using System.Data.SqlClient;
using System.IO;
using Alnolor.Componentes;

namespace Alnolor.Componentes.Logger
{
    /// <summary>Registro de log do aplicativo: linhas no arquivo ArquivoLog da pasta de dados comum.</summary>
    public static class Logger
    {
        private static readonly object trava = new object();

        public static string VersaoApp { get; set; }

        public static string NomeAplicacao { get; set; }

        public static bool RealizaLimpezaLogsAoLogar { get; set; }

        public static string ArquivoLog { get; set; } = "LOG.TXT";

        public static void GeraLog(string mensagem, CategoriaLogAplicacao categoria)
        {
            string arquivo = Path.IsPathRooted(ArquivoLog) ? ArquivoLog : Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), ArquivoLog);
            string linha = string.Format("{0:dd/MM/yyyy HH:mm:ss} [{1}] {2} {3}: {4}{5}", DateTime.Now, categoria, NomeAplicacao, VersaoApp, mensagem, Environment.NewLine);
            lock (trava)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
                File.AppendAllText(arquivo, linha);
            }
        }

        /// <summary>
        /// Mantém na tabela de log do banco só os maxLogs registros mais novos.
        /// </summary>
        public static void ApagaLogs(string stringConexao, int maxLogs)
        {
            using (SqlConnection conexao = new SqlConnection(stringConexao))
            using (SqlCommand comando = new SqlCommand("DELETE FROM TBLOGAPLICACAO WHERE LOG_CODIGO <= (SELECT MAX(LOG_CODIGO) FROM TBLOGAPLICACAO) - @MAXIMO", conexao))
            {
                comando.Parameters.AddWithValue("@MAXIMO", maxLogs);
                conexao.Open();
                comando.ExecuteNonQuery();
            }
        }
    }
}
