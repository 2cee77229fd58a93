using System;
using System.Data.SqlClient;
using System.IO;
using Alnolor.Componentes;
using Alnolor.Componentes.Eventos;

namespace Alnolor.Componentes.Logger
{
    /// <summary>
    /// Log da aplicação: uma linha por mensagem no arquivo ArquivoLog (relativo à pasta de dados comum) e, com
    /// GravaNoBD, na tabela TBLOGAPLICACAO do banco de StringConexao.
    /// </summary>
    public static class Logger
    {
        private static readonly object trava = new object();

        /// <summary>Versão do programa que registra; a dos programas desta entrega até que ele a defina.</summary>
        public static string VersaoApp { get; set; } = "1.6.222";

        public static string NomeAplicacao { get; set; }

        public static bool RealizaLimpezaLogsAoLogar { get; set; }

        public static string ArquivoLog { get; set; } = "LOG.TXT";

        public static bool GravaNoBD { get; set; }

        public static bool GravaApenasNoArqTxt { get; set; }

        public static string StringConexao { get; set; }

        /// <summary>Chamado antes de gravar: Arg1 = mensagem; Arg5 = false descarta a mensagem.</summary>
        public static event EventHandler<EventoPadrao> onFiltro;

        public static void GeraLog(string mensagem, CategoriaLogAplicacao categoria)
        {
            EventoPadrao evento = new EventoPadrao { Arg1 = mensagem, Arg5 = true };
            if (onFiltro != null)
                onFiltro(null, evento);
            if (Equals(evento.Arg5, false))
                return;
            lock (trava)
            {
                try
                {
                    string arquivo = Path.IsPathRooted(ArquivoLog) ? ArquivoLog : Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), ArquivoLog);
                    Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
                    File.AppendAllText(arquivo, string.Format("{0:dd/MM/yyyy HH:mm:ss} [{1}] {2} {3}: {4}{5}", DateTime.Now, categoria, NomeAplicacao, VersaoApp, mensagem, Environment.NewLine));
                    if (GravaNoBD && !GravaApenasNoArqTxt && !string.IsNullOrEmpty(StringConexao))
                    {
                        using (SqlConnection conexao = new SqlConnection(StringConexao))
                        using (SqlCommand comando = new SqlCommand("INSERT INTO TBLOGAPLICACAO (CLG_SEQUENCIAL, LAP_DATA, LAP_INFO) VALUES (@categoria, CURRENT_TIMESTAMP, @mensagem)", conexao))
                        {
                            comando.Parameters.AddWithValue("@categoria", (int)categoria);
                            comando.Parameters.AddWithValue("@mensagem", NomeAplicacao + ": " + mensagem);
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

        /// <summary>
        /// Mantém na tabela de log do banco só os maxLogs registros mais novos.
        /// </summary>
        public static void ApagaLogs(string stringConexao, int maxLogs)
        {
            using (SqlConnection conexao = new SqlConnection(stringConexao))
            using (SqlCommand comando = new SqlCommand("DELETE FROM TBLOGAPLICACAO WHERE LAP_SEQUENCIAL <= (SELECT MAX(LAP_SEQUENCIAL) FROM TBLOGAPLICACAO) - @MAXIMO", conexao))
            {
                comando.Parameters.AddWithValue("@MAXIMO", maxLogs);
                conexao.Open();
                comando.ExecuteNonQuery();
            }
        }
    }
}
