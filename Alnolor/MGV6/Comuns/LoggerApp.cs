/*
 * Sends MGV6 log messages to the shared Logger and, when asked, to database tables as well. The
 * overloads that take an exception, a tag or extra text build one line of text and forward it.
 * Those with a database flag end in the four-argument GeraLog, which always writes the file log
 * first and only then inserts into TBLOGAPLICACAO. Remote-load logging has its own pair:
 * GeraLogCRTXT writes only to the file, and GeraLogCRBD also writes to TBLOGCARGAREMOTA of the
 * given store. A database failure never reaches the caller.
 */
using System;
using System.Data.SqlClient;
using Alnolor.Componentes.Logger;
using System.Data.SqlClient;
using System.IO;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>Log dos programas MGV6; as mensagens vão para o Logger.</summary>
    public static class LoggerApp
    {
        public static void GeraLog(CategoriaLogAplicacao categoria, Exception erro, string classe, string metodo)
        {
            // File log only, as "classe.metodo: " followed by the exception's text.
            Logger.GeraLog(classe + "." + metodo + ": " + erro, categoria);
        }

        public static void GeraLog(CategoriaLogAplicacao categoria, Exception erro, string classe, string metodo, bool exibeMensagem, bool gravaNoBD)
        {
            // gravaNoBD alone decides whether the line also goes to the database.
            GeraLog(classe + "." + metodo + ": " + erro, categoria, gravaNoBD, true);
        }

        public static void GeraLog(CategoriaLogAplicacao categoria, Exception erro, string classe, string metodo, int? codigoUsuario = null, string informacoesAdicionaisErro = null, bool showMessageBox = false, bool gravaNoBD = false)
        {
            // The extra text goes between the prefix and the exception, followed by a space; with
            // null nothing is added. Example: "A", "B", info "x" gives "A.B: x " plus the
            // exception.
            GeraLog(classe + "." + metodo + ": " + (informacoesAdicionaisErro == null ? "" : informacoesAdicionaisErro + " ") + erro, categoria, gravaNoBD, true);
        }

        public static void GeraLog(string mensagem, CategoriaLogAplicacao categoria)
        {
            Logger.GeraLog(mensagem, categoria);
        }

        /// <summary>
        /// A linha vai para o arquivo de log e, com gravaBanco, para TBLOGAPLICACAO do banco de gerenciamento (a central
        /// no modo central, senão a loja), que o monitor exibe.
        /// </summary>
        public static void GeraLog(string mensagem, CategoriaLogAplicacao categoria, bool gravaBanco, bool gravaArquivo)
        {
            // The file line is written before any database work, so it is kept even when the
            // insert fails.
            Logger.GeraLog(mensagem, categoria);
            if (!gravaBanco)
                return;
            // Any failure in finding the store or inserting the row is caught and dropped, so
            // logging never throws.
            try
            {
                // In central mode this is -1, the central; otherwise it is the logged-in store's
                // code.
                LojaTO loja = LojaNegocio.RetornaLoja(InformacoesMGV.CodigoLojaTabelasGerenciamento());
                using (SqlConnection conexao = new SqlConnection(loja.StringConexaoSenhaDesmascarada))
                using (SqlCommand comando = new SqlCommand("INSERT INTO TBLOGAPLICACAO (CLG_SEQUENCIAL, LAP_DATA, LAP_INFO) VALUES (@CLG_SEQUENCIAL, @LAP_DATA, @LAP_INFO)", conexao))
                {
                    // The category is stored as its integer value.
                    comando.Parameters.AddWithValue("@CLG_SEQUENCIAL", (int)categoria);
                    comando.Parameters.AddWithValue("@LAP_DATA", DateTime.Now);
                    comando.Parameters.AddWithValue("@LAP_INFO", mensagem);
                    conexao.Open();
                    comando.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
            }
        }

        public static void GeraLog(string mensagem, CategoriaLogAplicacao categoria, Exception erro = null, string informacoesAdicionais = null, string codLoja = null, bool exibeMensagem = false, bool gravaNoBD = false)
        {
            // Null or empty parts are skipped. Example: mensagem "M", info "I", codLoja "5" gives
            // "5 I M", plus " " and the exception when one is given.
            string texto = mensagem;
            if (!string.IsNullOrEmpty(informacoesAdicionais))
                texto = informacoesAdicionais + " " + texto;
            if (!string.IsNullOrEmpty(codLoja))
                texto = codLoja + " " + texto;
            if (erro != null)
                texto += " " + erro;
            GeraLog(texto, categoria, gravaNoBD, true);
        }

        public static void GeraLog(int tag, CategoriaLogAplicacao categoria, Exception erro, string informacoesAdicionais, string codLoja, bool exibeMensagem, bool gravaNoBD)
        {
            // A tag with no translation logs the default text "Tag N: {0}".
            GeraLog(TraducaoAlnolor.TraduzTagCache(tag), categoria, erro, informacoesAdicionais, codLoja, exibeMensagem, gravaNoBD);
        }

        public static void GeraLogCRTXT(string metodo, string classe, string mensagem, CategoriaLogAplicacao categoria = CategoriaLogAplicacao.Erro)
        {
            Logger.GeraLog(classe + "." + metodo + ": " + mensagem, categoria);
        }

        /// <summary>Log da carga remota: no arquivo e na tabela TBLOGCARGAREMOTA do banco da loja.</summary>
        public static void GeraLogCRBD(int codigoLoja, string metodo, string classe, string msg, CategoriaLogAplicacao categoria)
        {
            // A null metodo drops the whole "classe.metodo: " prefix, even when classe is set.
            // Example: store 3, msg "ok" gives "Loja 3: ok".
            Logger.GeraLog((metodo == null ? "" : classe + "." + metodo + ": ") + "Loja " + codigoLoja + ": " + msg, categoria);
            try
            {
                LojaTO loja = LojaNegocio.RetornaLoja(codigoLoja);
                // With no such store, only the file line remains.
                if (loja == null)
                    return;
                using (SqlConnection conexao = new SqlConnection(loja.StringConexaoSenhaDesmascarada))
                using (SqlCommand comando = new SqlCommand("INSERT INTO TBLOGCARGAREMOTA (DATA, CATEGORIA, CLASSE, METODO, MENSAGEM) VALUES (CURRENT_TIMESTAMP, @CATEGORIA, @CLASSE, @METODO, @MENSAGEM)", conexao))
                {
                    comando.Parameters.AddWithValue("@CATEGORIA", (int)categoria);
                    // A null classe or metodo is stored as a database NULL.
                    comando.Parameters.AddWithValue("@CLASSE", (object)classe ?? DBNull.Value);
                    comando.Parameters.AddWithValue("@METODO", (object)metodo ?? DBNull.Value);
                    comando.Parameters.AddWithValue("@MENSAGEM", msg);
                    conexao.Open();
                    comando.ExecuteNonQuery();
                }
            }
            catch (Exception erro)
            {
                // The failure goes only to the file log, so it cannot start another database
                // write.
                GeraLogCRTXT("GeraLogCRBD", "LoggerApp", erro.Message, CategoriaLogAplicacao.Erro);
            }
        }
    }
}
