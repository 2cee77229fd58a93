using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;

namespace Backend.Tests
{
    /// <summary>
    /// Bancos de loja de teste, criados pelo comando do README através do stand-in de SQL Server.
    /// </summary>
    public static class Banco
    {
        public static string StringConexao(string banco, string usuario = "mgv6adm", string senha = "mgv6adm")
        {
            return "Data Source=127.0.0.1,1433;Initial Catalog=" + banco + ";User ID=" + usuario + ";Password=" + senha + ";Pooling=false";
        }

        public static void Cria(string banco)
        {
            Executa("postgres", "DROP DATABASE IF EXISTS " + banco);
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Alnolor/Banco/cria-banco.sh"));
            using (Process processo = Process.Start(new ProcessStartInfo("bash", script + " " + banco) { UseShellExecute = false }))
            {
                processo.WaitForExit();
                if (processo.ExitCode != 0)
                    throw new Exception("cria-banco.sh " + banco + " falhou");
            }
        }

        public static object Executa(string banco, string sql, string usuario = "mgv6adm", string senha = "mgv6adm")
        {
            return ExecutaEm(StringConexao(banco, usuario, senha), sql);
        }

        /// <summary>Executa o SQL no banco com os valores dados como parâmetros (@nome no texto).</summary>
        public static object Executa(string banco, string sql, params SqlParameter[] parametros)
        {
            return ExecutaEm(StringConexao(banco), sql, parametros);
        }

        private static object ExecutaEm(string stringConexao, string sql, params SqlParameter[] parametros)
        {
            using (SqlConnection conexao = new SqlConnection(stringConexao))
            using (SqlCommand comando = new SqlCommand(sql, conexao))
            {
                comando.Parameters.AddRange(parametros);
                conexao.Open();
                return comando.ExecuteScalar();
            }
        }

        /// <summary>
        /// Aponta a pasta de dados comum para uma pasta nova com o arquivo de lojas dado.
        /// </summary>
        public static string PastaDados(string nome, params string[] lojas)
        {
            string pasta = Path.Combine(Path.GetTempPath(), "backend-testes", nome);
            if (Directory.Exists(pasta))
                Directory.Delete(pasta, true);
            Directory.CreateDirectory(pasta);
            File.WriteAllLines(Path.Combine(pasta, "Lojas.txt"), lojas);
            Environment.SetEnvironmentVariable("ALNOLOR_DADOS_COMUM", pasta);
            return pasta;
        }
    }
}
