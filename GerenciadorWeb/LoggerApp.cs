/*
 * Writes log entries through Logger, whose target settings are static and are set again before
 * every write. Each method takes the same lock, chooses a destination (a database connection or a
 * text file in the LOG folder of the common data area), and then writes. Holding the lock keeps
 * another call from changing the target during a write.
 */
using System;
using System.Windows.Forms;
using Alnolor.Componentes;
using Alnolor.Componentes.ControleConexoesBancos;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns.Utils;

namespace GerenciadorWeb
{
    class LoggerApp
    {
        /// <summary>
        /// One lock is shared by all four methods, because Logger's settings are global and setting
        /// them up and writing must happen as a single step.
        /// </summary>
        private static Object Locker = new Object();

        static public void GeraLogBD(string metodo, string classe, string msg, CategoriaLogAplicacao categoria,int numeroUnidadeNegocio)
        {
            lock (Locker)
            {
                Logger.GravaNoBD = true;
                Logger.GravaApenasNoArqTxt = false;
                Logger.RealizaLimpezaLogsAoLogar = true;
                // A positive business-unit number selects that unit's connection. Zero or a
                // negative number falls back to the central connection in central mode; otherwise
                // the database is skipped and only the text file is written.
                if (numeroUnidadeNegocio > 0)
                    Logger.StringConexao = ControleConexoesBancos.Objeto.ObtemConexaoUN(numeroUnidadeNegocio);
                else if (InformacoesMGV.ModoCentral)
                    Logger.StringConexao = ControleConexoesBancos.Objeto.StringConexaoMatriz;
                else
                {
                    Logger.GravaNoBD = false;
                    Logger.GravaApenasNoArqTxt = true;
                }

                const string nomeArq = "LOG_GERENCIADOR_WEB.TXT";
                string path = InfoProduto.AreaSalvacaoDadosComum() + "\\LOG\\";
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                Logger.ArquivoLog = System.IO.Path.Combine(path, nomeArq);

                Logger.RealizaLimpezaLogsAoLogar = true;
                // If both the method and the class are blank, and whitespace counts as blank, the
                // message is logged without the prefix; for example ("", " ", "x") logs just "x".
                if ((metodo.Trim().Length == 0) && (classe.Trim().Length == 0))
                    Logger.GeraLog(msg, categoria);
                else
                    Logger.GeraLog("Gerenciador Web - Método: " + metodo + " - Classe: " + classe + " - Msg: " + msg, categoria);
            }
        }

        static public void GeraLogTXT(string metodo, string classe, string msg, CategoriaLogAplicacao categoria)
        {
            lock (Locker)
            {
                // Null characters become spaces and then the ends are trimmed; for example
                // "OK\0\0" becomes "OK".
                msg = msg.Replace('\0', ' ').Trim();

                const string nomeArq = "LOG_GERENCIADOR_WEB.TXT";
                string path = InfoProduto.AreaSalvacaoDadosComum() + "\\LOG\\";
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                Logger.ArquivoLog = System.IO.Path.Combine(path, nomeArq);

                // Database writing is switched off explicitly, because an earlier GeraLogBD call
                // may have left it on.
                Logger.GravaNoBD = false;
                Logger.GravaApenasNoArqTxt = true;
                Logger.GeraLog("Gerenciador Web - Método: " + metodo + " - Classe: " + classe + " - Msg: " + msg, categoria);
            }
        }

        /// <summary>
        /// Works like GeraLogTXT, but writes to a separate IoT log file.
        /// </summary>
        static public void GeraLogIoT(string metodo, string classe, string msg, CategoriaLogAplicacao categoria)
        {
            lock (Locker)
            {
                msg = msg.Replace('\0', ' ').Trim();

                const string nomeArq = "LOG_IoT.TXT";
                string path = InfoProduto.AreaSalvacaoDadosComum() + "\\LOG\\";
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                Logger.ArquivoLog = System.IO.Path.Combine(path, nomeArq);

                Logger.GravaNoBD = false;
                Logger.GravaApenasNoArqTxt = true;
                Logger.GeraLog("Gerenciador Web - Método: " + metodo + " - Classe: " + classe + " - Msg: " + msg, categoria);
            }
        }

        /// <summary>
        /// Unlike the other text methods, this one does not clean null characters and adds no
        /// "Gerenciador Web" prefix; it writes to its own debug file.
        /// </summary>
        static public void GeraLogDebug(string metodo, string classe, string msg, CategoriaLogAplicacao categoria)
        {
            lock (Locker)
            {
                const string nomeArq = "LOG_DEBUG.TXT";
                string path = InfoProduto.AreaSalvacaoDadosComum() + "\\LOG\\";
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                Logger.ArquivoLog = System.IO.Path.Combine(path, nomeArq);

                Logger.GravaNoBD = false;
                Logger.GravaApenasNoArqTxt = true;
                Logger.GeraLog("Método: " + metodo + " - Classe: " + classe + " - Msg: " + msg, categoria);
            }
        }

    }
}
