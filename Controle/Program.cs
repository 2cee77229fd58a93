/*
 * Sets the buffer limits and logger settings, then starts the store controller. With a debugger
 * attached, LojasController.Instancia.Inicializa is called directly on the current thread.
 * Otherwise an srvControle instance is handed to the Windows service host.
 */
namespace Controle {
    using System;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Windows.Forms;
    using Alnolor.Componentes;
    using Alnolor.Componentes.Logger;
    using Alnolor.MGV6.Comuns;
    using Alnolor.MGV6.Comuns.Utils;

    static class Program {

        static void Main() {
            // These static settings are assigned before anything else runs, so later code that
            // reads them sees these values.
            StaticSettings.MAX_BUFFER_ENCRYPTION_SIZE = 1024000;
            StaticSettings.MAX_BUFFER_COMMUNICATION_SIZE = 1024000;
            Logger.ArquivoLog = "LOG.TXT";
            Logger.VersaoApp = "1.6.222";
            Logger.NomeAplicacao = "Controle";
            Logger.RealizaLimpezaLogsAoLogar = false;

            Funcoes.AssociaTraducaoLogger();
            Application.ThreadException += ApplicationThreadException;
            // Under a debugger the service host is skipped, and Main returns as soon as Inicializa
            // returns.
            if (System.Diagnostics.Debugger.IsAttached) {
                Controle.Controller.LojasController.Instancia.Inicializa();
            } else {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
				{ 
					new srvControle() 
				};

                // ServiceBase.Run blocks until every service in the array has stopped.
                ServiceBase.Run(ServicesToRun);
            }
        }

        /// <summary>
        /// Logs the exception in the critical category and does not rethrow it.
        /// </summary>
        private static void ApplicationThreadException(object sender, System.Threading.ThreadExceptionEventArgs e) {
            LoggerApp.GeraLog(CategoriaLogAplicacao.Critico, e.Exception, "Program.cs", System.Reflection.MethodBase.GetCurrentMethod().Name, null, string.Empty, false, false);
        }
    }
}
