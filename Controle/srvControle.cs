/*
 * Windows service that passes service control events to the LojasController singleton. Start and
 * continue call Inicializa, while stop, pause and shutdown call Encerra, so a pause fully shuts
 * the controller down and a continue fully starts it again. Custom command codes 128 to 255 are
 * cast to EnumServicesCMD. Each lifecycle handler catches and logs its own exceptions instead of
 * passing them to the service host.
 */
namespace Controle {
    using Alnolor.Componentes.Logger;
    using Alnolor.MGV6.Comuns;
    using Alnolor.MGV6.Comuns.Enums;
    using Controle.Controller;
    using System;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;

    /// <summary>
    /// Classe para controle das lojas e executa funções remotas.
    /// </summary>
    public class srvControle : ServiceBase {
        private System.ComponentModel.IContainer components = null;

        public srvControle() {
            InitializeComponent();
        }

        /// <summary>
        /// Sobrescrevendo função onCustomCommand para fazer a chamada a teste de conexão remoto.
        /// </summary>
        /// <param name="command"></param>
        protected override void OnCustomCommand(int command) {
            // Windows reserves custom command codes below 128, so only 128 to 255 are handled here
            // and any other code goes to the base class. A code in this range that matches no case
            // is ignored.
            if ((command >= 128) && (command <= 255)) {
                EnumServicesCMD _Command = (EnumServicesCMD)command;
                switch (_Command) {
                    case EnumServicesCMD.RecarregarSistema:
                        break;

                    case EnumServicesCMD.TesteConexaoLojas:
                        // Sending this custom command to the running service starts a database
                        // connection test through the controller.
                        Controle.Controller.LojasController.Instancia.TesteConexaoBD();
                        break;
                }
            } else {
                base.OnCustomCommand(command);
            }
        }
        protected override void OnStart(string[] args) {
            try {
                Controle.Controller.LojasController.Instancia.Inicializa();
            } catch (Exception ex) {
                // The exception is only logged, so OnStart still returns normally and the host
                // treats the service as started even if Inicializa failed.
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvControle", "OnStart", false, true);
            }
        }
        protected override void OnStop() {
            try {
                Controle.Controller.LojasController.Instancia.Encerra();
            } catch (Exception ex) {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvControle", "OnStop", false, true);
            }
        }
        protected override void OnPause() {
            try {
                Controle.Controller.LojasController.Instancia.Encerra();
            } catch (Exception ex) {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvControle", "OnPause", false, true);
            }
        }
        protected override void OnContinue() {
            try {
                Controle.Controller.LojasController.Instancia.Inicializa();
            } catch (Exception ex) {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvControle", "OnContinue", false, true);
            }
        }
        protected override void OnShutdown() {
            try {
                // The inner catch logs a failure of Encerra. The outer finally makes
                // base.OnShutdown run even if that logging call throws.
                try {
                    Controle.Controller.LojasController.Instancia.Encerra();
                } catch (Exception ex) {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, "srvControle", "OnShutdown", false, true);
                }
            } finally {
                base.OnShutdown();
            }
        }
        /// <summary>
        /// The designer container is disposed only on an explicit Dispose call, where disposing is
        /// true, and not during finalization.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if ((disposing && (components != null))) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// CanPauseAndContinue must be true for the host to deliver OnPause and OnContinue.
        /// </summary>
        private void InitializeComponent() {
            this.CanPauseAndContinue = true;
            this.ServiceName = "srvControle";
        }
        #endregion
    }
}
