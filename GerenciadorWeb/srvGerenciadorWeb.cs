/*
 * A Windows service shell that maps service control events onto the shared LojasController
 * instance. Start and continue call Inicializa, while stop, pause and shutdown call Encerra. Each
 * handler catches an exception from the controller, writes only its message to the text log and
 * does not rethrow it, so the stack trace is not kept.
 */
using System;
using System.ServiceProcess;
using GerenciadorWeb.Controller;
using Alnolor.Componentes.Logger;

namespace GerenciadorWeb
{
    public partial class srvGerenciadorWeb : ServiceBase
    {
        public srvGerenciadorWeb()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                LojasController.Instancia.Inicializa();
            }
            catch (Exception e)
            {
                // For example, "OnStart" and "srvGerenciadorWeb" are passed in as the method and
                // class names.
                LoggerApp.GeraLogTXT(System.Reflection.MethodBase.GetCurrentMethod().Name, this.GetType().Name, e.Message, CategoriaLogAplicacao.Erro);
            }
        }

        protected override void OnStop()
        {
            try
            {
                LojasController.Instancia.Encerra();
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogTXT(System.Reflection.MethodBase.GetCurrentMethod().Name, this.GetType().Name, e.Message, CategoriaLogAplicacao.Erro);
            }
        }

        /// <summary>
        /// Pausing shuts the controller down the same way stopping does; resuming relies on
        /// Inicializa to build it up again.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                LojasController.Instancia.Encerra();
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogTXT(System.Reflection.MethodBase.GetCurrentMethod().Name, this.GetType().Name, e.Message, CategoriaLogAplicacao.Erro);
            }
        }

        protected override void OnContinue()
        {
            try
            {
                LojasController.Instancia.Inicializa();
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogTXT(System.Reflection.MethodBase.GetCurrentMethod().Name, this.GetType().Name, e.Message, CategoriaLogAplicacao.Erro);
            }
        }

        /// <summary>
        /// The finally block makes sure the base shutdown handling still runs even if logging the
        /// failure throws.
        /// </summary>
        protected override void OnShutdown()
        {
            try
            {
                try
                {
                    LojasController.Instancia.Encerra();
                }
                catch (Exception e)
                {
                    LoggerApp.GeraLogTXT(System.Reflection.MethodBase.GetCurrentMethod().Name, this.GetType().Name, e.Message, CategoriaLogAplicacao.Erro);
                }
            }
            finally
            {
                // Gerencialmente quando o Windows nos chama diz que o computador esta prestes a shutdown.
                base.OnShutdown();
            }
        }
    }
}
