using System;
using System.Data.SqlClient;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Log dos programas do MGV 6: texto pelo Logger e, em GeraLogCRBD, também a tabela LOG_CARGA_REMOTA da loja.
    /// </summary>
    public static class LoggerApp
    {
        public static void GeraLog(CategoriaLogAplicacao categoria, Exception erro, string classe, string metodo)
        {
            Logger.GeraLog(classe + "." + metodo + ": " + erro, categoria);
        }

        public static void GeraLog(CategoriaLogAplicacao categoria, Exception erro, string classe, string metodo, bool mostraMensagem, bool gravaNoBanco)
        {
            GeraLog(categoria, erro, classe, metodo);
        }

        public static void GeraLog(string msg, CategoriaLogAplicacao categoria, bool mostraMensagem, bool gravaNoBanco)
        {
            Logger.GeraLog(msg, categoria);
        }

        public static void GeraLogCRTXT(string metodo, string classe, string msg, CategoriaLogAplicacao categoria = CategoriaLogAplicacao.Erro)
        {
            Logger.GeraLog(classe + "." + metodo + ": " + msg, categoria);
        }

        public static void GeraLogCRBD(int codigoLoja, string metodo, string classe, string msg, CategoriaLogAplicacao categoria)
        {
            Logger.GeraLog((metodo == null ? "" : classe + "." + metodo + ": ") + "Loja " + codigoLoja + ": " + msg, categoria);
            try
            {
                LojaTO loja = LojaNegocio.RetornaLoja(codigoLoja);
                if (loja == null)
                    return;
                using (SqlConnection conexao = new SqlConnection(loja.StringConexaoSenhaDesmascarada))
                using (SqlCommand comando = new SqlCommand("INSERT INTO LOG_CARGA_REMOTA (DATA, CATEGORIA, CLASSE, METODO, MENSAGEM) VALUES (CURRENT_TIMESTAMP, @CATEGORIA, @CLASSE, @METODO, @MENSAGEM)", conexao))
                {
                    comando.Parameters.AddWithValue("@CATEGORIA", (int)categoria);
                    comando.Parameters.AddWithValue("@CLASSE", (object)classe ?? DBNull.Value);
                    comando.Parameters.AddWithValue("@METODO", (object)metodo ?? DBNull.Value);
                    comando.Parameters.AddWithValue("@MENSAGEM", msg);
                    conexao.Open();
                    comando.ExecuteNonQuery();
                }
            }
            catch (Exception erro)
            {
                GeraLogCRTXT("GeraLogCRBD", "LoggerApp", erro.Message, CategoriaLogAplicacao.Erro);
            }
        }
    }
}
