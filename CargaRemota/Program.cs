/*
 * Starts the process by setting up the logger and exception logging. Under a debugger it
 * initializes both store controllers directly in this process; otherwise it runs srvCargaRemota as
 * a Windows service.
 */
using CargaRemota.Controller;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Utils;
using System.Diagnostics;
using System.ServiceProcess;

namespace CargaRemota
{
    static class Program
    {
        static void Main()
        {
            Alnolor.Componentes.ControleConexoesBancos.Objeto.GerarExcecaoSeFaltarBancoControlado = true;
            #region LOGGER

            Logger.VersaoApp = "1.6.222";
            Logger.NomeAplicacao = "CargaRemota";

            //Realiza limpeza do log após realizar código de limpeza da aplicação...
            Logger.RealizaLimpezaLogsAoLogar = false;
            // Upper-casing both sides makes the match case-insensitive; a matching message gets
            // Arg5 set to false.
            Logger.onFiltro += new System.EventHandler<Alnolor.Componentes.Eventos.EventoPadrao>(Logger_onFiltro);

            Funcoes.AssociaTraducaoLogger();

            // Removing the handler before adding it keeps a single subscription.
            System.Windows.Forms.Application.ThreadException -= ApplicationThreadException;
            System.Windows.Forms.Application.ThreadException += ApplicationThreadException;
            //Caso só exista uma exception do tipo Thread was being aborted. ele não mostra como erro
            #endregion

            if (Debugger.IsAttached)
            {
                // Without the service host, both controllers are initialized in order:
                // LojasController first, then LojasControllerTCP.
                LojasController.Instancia.Inicializa();
                LojasControllerTCP.Instancia.Inicializa();
            }
            else
            {
                
                var ServicesToRun = new ServiceBase[]
                { 
                    new srvCargaRemota()
                };
                // ServiceBase.Run blocks until the service stops.
                ServiceBase.Run(ServicesToRun);
            }
        }

        static void Logger_onFiltro(object sender, Alnolor.Componentes.Eventos.EventoPadrao e)
        {
            if (!string.IsNullOrEmpty(e.Arg1))
            {
                if (e.Arg1.ToUpper().Contains("Thread was being aborted".ToUpper()))
                    e.Arg5 = false;
            }
        }

        /// <summary>
        /// Logs unhandled Windows Forms thread exceptions under the EXCEPTION category, tagged with
        /// Program.cs and this method's name.
        /// </summary>
        private static void ApplicationThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.EXCEPTION, e.Exception, "Program.cs", System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
    }
}
