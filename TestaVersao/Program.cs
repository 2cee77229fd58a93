/*
 * Runs the checks a caller can use to decide whether an update may go ahead, and reports the
 * outcome through the process exit code. The command line sets two flags. One switches the checks
 * to the central mode, and the other only deletes the Alnolor DLLs under the install folder, then
 * exits. Otherwise the install folder is made the working directory, and the translations are
 * loaded. Running programs, installed services, registered stores and the database version are
 * then checked in turn. The first check that fails goes through ExibeMsg, which sets exit code 1.
 * Any uncaught exception is appended to ErroTestaVersao.txt instead.
 */
using System;
using System.Data;
using System.Windows.Forms;

using THLib = Alnolor.MGV6.Negocio.Persistencia;

using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns;
using System.IO;
using System.Collections.Generic;
using System.Threading;


namespace TestaVersao
{
    static class Program
    {
        /// <summary>
        /// Set only from the command line, and decides which service set the later checks demand
        /// and the mode name shown in messages.
        /// </summary>
        private static Boolean ModoCentral = false;

        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Boolean ApagaDlls = false;

            try
            {
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                
                #region trecho responsável por pegar o modo MGV6 Global por paramêtro da linha de comando.                
                // The array also holds the program path as its first element, so that path is
                // tested too, and a match anywhere inside an argument counts, in any letter case.
                string[] _Listaparametros = System.Environment.GetCommandLineArgs();
                
                foreach (string s in _Listaparametros)
                {
                    if (s.ToUpper().Contains("MODOCENTRAL"))
                    {
                        ModoCentral = true;
                    }
                    
                    if (s.ToUpper().Contains("APAGADLLS")) 
                    {
                        ApagaDlls = true;
                    }
                }
                #endregion

                String Origem = System.Environment.CurrentDirectory.ToUpper();

                // Starts at success, and only ExibeMsg changes it to 1.
                System.Environment.ExitCode = 0;

                // Drops one trailing backslash so the UPDATE search and later path joins work on a
                // bare folder path, e.g. "C:\MGV6\" becomes "C:\MGV6".
                if (System.Environment.CurrentDirectory.EndsWith(@"\"))
                    Origem = Origem.Remove(Origem.Length - 1, 1);

                // Running from an UPDATE subfolder points the checks at the install folder:
                // "C:\MGV6\UPDATE" becomes "C:\MGV6\" (posicaoUpdate + 1 keeps the backslash and the 6
                // characters "UPDATE" go), and any text after it stays. Only the first match is
                // cut.
                int posicaoUpdate = Origem.IndexOf(@"\UPDATE");
                if (posicaoUpdate >= 0)
                    Origem = Origem.Remove(posicaoUpdate + 1, 6);

                // Later relative paths, including the error log in the catch block below, resolve
                // against the install folder from here on.
                System.Environment.CurrentDirectory = Origem;
                string maindir = Origem;

                if (ApagaDlls)
                {
                    String[] alnolorDLLs;

                    #region aguarda a finalizacao dos processos antes de apagar as dlls
                    Thread.Sleep(200);
                    #endregion

                    #region remove dlls do Alnolor
                    // The search covers every subfolder of the install folder, and the pattern
                    // needs at least two dots after "alnolor".
                    alnolorDLLs = Directory.GetFiles(maindir, "*alnolor.*.*", System.IO.SearchOption.AllDirectories);
                    foreach (string dll in alnolorDLLs)
                    {
                        try
                        {
                            // A file that cannot be deleted is skipped so the remaining DLLs are
                            // still tried.
                            File.Delete(dll);
                        }
                        catch
                        {
                        }
                    }
                    #endregion

                    // The DLL cleanup mode ends here without running any check and leaves the exit
                    // code at 0.
                    return;
                }

                #region carrega o arquivo Traducao.xml
                string TraducaoFullPath = Metodos.CompositeFullPath(Origem, "Traducao.XML");

                Traducao Trad = new Traducao();

                Trad.DataSetTextoIdioma = new DataSet();

                // Without the file the DataSet stays empty and no language is set; every PegaTexto
                // call below passes a default text along with its key.
                if (File.Exists(TraducaoFullPath))
                {
                    Trad.DataSetTextoIdioma.ReadXml(TraducaoFullPath);
                    Trad.Idioma = Funcoes.GetCodigoIdiomaInstalacao(Funcoes.GetLanguageMGV6());
                }
                #endregion

                string strModoCentral = string.Empty;
                if (ModoCentral) strModoCentral = "Global";

                // Any one of these three programs running is enough to stop the update.
                if ((Funcoes.VerificaSeProcessoEstaRodando("MGV6.EXE", false)) 
                    || (Funcoes.VerificaSeProcessoEstaRodando("MGV6CENTRAL.EXE", false))
                    || (Funcoes.VerificaSeProcessoEstaRodando("PAINELCONTROLE.EXE", false)))
                {
                    var msg = string.Format(Trad.PegaTexto("116511", "O MGV 6 {0} está em execução.  Feche o MGV 6 {0} e tente atualizar novamente."), strModoCentral);
                    ExibeMsg(msg,maindir);
                    return;
                }

                // The MGVOperationService must be installed exactly when the central mode flag is
                // given; this and the next check reject both mismatches.
                if (Funcoes.VerificaServicoInstalado("MGVOperationService") && !ModoCentral)
                {
                    var msg = Trad.PegaTexto("116512", "Este update não é para o MGV 6 Global. Não será possível continuar o update.");
                    ExibeMsg(msg, maindir);
                    return;
                }
                
                if (!Funcoes.VerificaServicoInstalado("MGVOperationService") && ModoCentral)
                {
                    var msg = string.Format(Trad.PegaTexto("116513", "Este update é para o MGV 6 {0}. Não será possível continuar o update."), strModoCentral);
                    ExibeMsg(msg, maindir);
                    return;
                }
                
                // At least one of these three services must be installed for the product to count
                // as present.
                if (!Funcoes.VerificaServicoInstalado("srvCargaRemota") 
                    && !Funcoes.VerificaServicoInstalado("srvControle")
                    && !Funcoes.VerificaServicoInstalado("srvGerenciadorWeb"))
                {
                    var msg = string.Format(Trad.PegaTexto("116514", "O MGV 6 {0} não está instalado!  Não será possível continuar o update."), strModoCentral);
                    ExibeMsg(msg, maindir);
                    return;
                }
                
                List<LojaTO> _lojas = THLib.LojaNegocio.RetornaListaLojas(maindir);

                if (_lojas.Count == 0)
                {
                    var msg = string.Format(Trad.PegaTexto("116515", "Não é possível aplicar a atualização pois não há lojas cadastradas."), strModoCentral);
                    ExibeMsg(msg, maindir);
                    return;
                }

                // A store whose version lookup throws is skipped, and the first store that returns
                // a version decides the outcome, because both branches break. If every store
                // throws, no message is shown and the exit code stays 0.
                foreach (LojaTO _lojaTO in _lojas)
                {
                    try
                    {
                        String dbVersion = Funcoes.VersaoBanco(_lojaTO.StringConexaoSenhaDesmascarada);
                        String updateVersion = "1.6.222";

                        // A positive comparison is treated as the database being newer than the
                        // update, e.g. a database at a version above 1.6.222 stops the update.
                        if (Metodos.ComparaVersoesApp(dbVersion, updateVersion) > 0)
                        {
                            var msg = string.Format(Trad.PegaTexto("116516", "A versão do MGV 6 {0} instalada ({1}) é maior que a versão do update ({2}).  Não será possível continuar o update."), strModoCentral, dbVersion, updateVersion);
                            ExibeMsg(msg, maindir);
                            break;
                        }
                        break;
                    }
                    catch { }
                }
                return;
            }
            catch (Exception ex)
            {
              // The exit code keeps whatever was set before the exception, so a failure before any
              // ExibeMsg call still ends with 0.
              File.AppendAllText( System.Environment.CurrentDirectory + @"\ErroTestaVersao.txt", DateTime.Now.ToString() + " - " + ex.Message + System.Environment.NewLine);
              return;
            }

        }

        /// <summary>
        /// Shared failure path for every check: it shows the error, calls GravaArquivoStopUpdate
        /// with the install folder and marks the run as failed with exit code 1. Callers return or
        /// break right after it.
        /// </summary>
        public static void ExibeMsg(String msg, String maindir)
        {
            Mensagem.Erro(null, msg);
            Funcoes.GravaArquivoStopUpdate(maindir);
            System.Environment.ExitCode = 1;
        }

    }
}
