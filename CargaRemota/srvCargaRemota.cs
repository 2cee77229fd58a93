using CargaRemota.Controller;
using System;
using System.ServiceProcess;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;

namespace CargaRemota
{
    /// <summary>
    /// Serviço Windows para carga remota
    /// </summary>
    public class srvCargaRemota : ServiceBase
    {
        #region Contrutor

        /// <summary>
        /// Construtor padrão
        /// </summary>
        public srvCargaRemota()
        {
            // Sets CanPauseAndContinue; without it the service control manager never calls OnPause
            // or OnContinue.
            InitializeComponent();
        }

        #endregion

        #region Eventos

        /// <summary>
        /// Executa quando o servico é startado
        /// </summary>
        /// <param name="args">Argumentos</param>
        protected override void OnStart(string[] args)
        {
            try
            {
                // Both controllers are inside one try, so if this call throws, the TCP controller
                // is not started. The exception is only logged, so the service still reports that
                // it started.
                LojasController.Instancia.Inicializa();
                LojasControllerTCP.Instancia.Inicializa();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvCargaRemota", "OnStart", false, true);
            }
        }

        /// <summary>
        /// Executa quando o servico é parado
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                // If the first Encerra throws, the TCP controller is left running; the error is
                // logged and the stop goes ahead.
                LojasController.Instancia.Encerra();
                LojasControllerTCP.Instancia.Encerra();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvCargaRemota", "OnStop", false, true);
            }
        }

        /// <summary>
        /// Executa quando o servico é pausado.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                // Pausing shuts down both controllers just as stopping does; OnContinue restarts
                // them through Inicializa.
                LojasController.Instancia.Encerra();
                LojasControllerTCP.Instancia.Encerra();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvCargaRemota", "OnPause", false, true);
            }
        }

        /// <summary>
        /// Executa quando o servico é retomado após pausa.
        /// </summary>
        protected override void OnContinue()
        {
            try
            {
                // Resuming repeats the start sequence, so a failure in the first controller again
                // skips the TCP one.
                LojasController.Instancia.Inicializa();
                LojasControllerTCP.Instancia.Inicializa();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvCargaRemota", "OnContinue", false, true);
            }
        }

        /// <summary>
        /// Executa quando o servico vai ser desligado.
        /// </summary>
        protected override void OnShutdown()
        {
            try
            {
                // The controllers are stopped before base.OnShutdown, which runs in finally even
                // if Encerra throws.
                LojasController.Instancia.Encerra();
                LojasControllerTCP.Instancia.Encerra();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvCargaRemota", "OnShutdown", false, true);
            }
            finally
            {
                base.OnShutdown();
            }
        }

        #endregion

        #region Controle Do Serviço

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components stays null unless the designer adds components, so the check is
                // needed before Dispose.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Código gerado pelo Windows Service Installation Designer

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // srvCargaRemota
            //
            this.CanPauseAndContinue = true;
            this.ServiceName = "srvCargaRemota";

        }

        #endregion

    }
}
