using System;
using System.Data.SqlClient;
using System.IO;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Log da aplicação: o arquivo LogAplicacao.txt da pasta de dados comum e a tabela TBLOGAPLICACAO do
    /// banco de gerenciamento (a central no modo central, senão a loja).
    /// </summary>
    public static class LoggerApp
    {
        public static void GeraLog(string mensagem, CategoriaLogAplicacao categoria, bool gravaBanco, bool gravaArquivo)
        {
            try
            {
                if (gravaArquivo)
                    GravaArquivo(categoria + " " + mensagem);
                if (gravaBanco)
                {
                    LojaTO loja = LojaNegocio.RetornaLoja(InformacoesMGV.CodigoLojaTabelasGerenciamento());
                    using (SqlConnection conexao = new SqlConnection(loja.StringConexaoSenhaDesmascarada))
                    using (SqlCommand comando = new SqlCommand("INSERT INTO TBLOGAPLICACAO (CLG_SEQUENCIAL, LAP_DATA, LAP_INFO) VALUES (@CLG_SEQUENCIAL, @LAP_DATA, @LAP_INFO)", conexao))
                    {
                        comando.Parameters.AddWithValue("@CLG_SEQUENCIAL", (int)categoria);
                        comando.Parameters.AddWithValue("@LAP_DATA", DateTime.Now);
                        comando.Parameters.AddWithValue("@LAP_INFO", mensagem);
                        conexao.Open();
                        comando.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void GeraLog(CategoriaLogAplicacao categoria, Exception erro, string classe, string metodo)
        {
            try
            {
                GravaArquivo(categoria + " " + classe + "." + metodo + ": " + erro);
            }
            catch (Exception)
            {
            }
        }

        public static void GeraLog(CategoriaLogAplicacao categoria, Exception erro, string classe, string metodo, int? usuario)
        {
            GeraLog(categoria, erro, classe, metodo);
        }

        private static void GravaArquivo(string linha)
        {
            File.AppendAllText(Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), "LogAplicacao.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + linha + Environment.NewLine);
        }
    }
}
