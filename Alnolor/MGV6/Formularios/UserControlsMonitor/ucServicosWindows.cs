/*
 * Monitor panel that, every 2 seconds, lists each installed MGV 6 service as running or stopped.
 * Verifica walks MonitorServicoNegocio.Servicos and skips services that are not installed. It
 * compares the overall result with the one kept in haServicoParado. It raises
 * onIniciaNotificacaoProblema when some service stops and onInterrompeNotificacaoProblema when
 * none is stopped any more. Inicializa and Finaliza start and stop the timer.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Formularios.UserControlsMonitor
{
    /// <summary>
    /// Estado dos serviços do MGV 6 instalados, relido a cada 2 s; avisa quando algum para e quando todos
    /// voltam a rodar.
    /// </summary>
    public class ucServicosWindows : UserControl
    {
        private readonly Label lblTitulo = new Label { Dock = DockStyle.Top, Height = 24, ForeColor = Color.White, Font = new Font(FontFamily.GenericSansSerif, 11, FontStyle.Bold), Text = "Serviços do MGV 6" };
        private readonly Label lblServicos = new Label { Dock = DockStyle.Fill, ForeColor = Color.White, Font = new Font(FontFamily.GenericSansSerif, 10) };
        /// <summary>
        /// Windows Forms timer, so Verifica runs on the UI thread and can set the label directly.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 2000 };
        /// <summary>
        /// Starts false, so a first check with every service running raises nothing. A first check
        /// finding one stopped raises the start event.
        /// </summary>
        private bool haServicoParado;

        public event EventHandler onIniciaNotificacaoProblema;
        public event EventHandler onInterrompeNotificacaoProblema;

        public ucServicosWindows()
        {
            BackColor = Color.Black;
            Controls.Add(lblServicos);
            Controls.Add(lblTitulo);
            timer.Tick += (s, e) => Verifica();
        }

        public void SetLabelColor(Color cor)
        {
            lblTitulo.ForeColor = cor;
        }

        public Color GetLabelColor()
        {
            return lblTitulo.ForeColor;
        }

        /// <summary>
        /// A primeira verificação vem no primeiro tique, depois de quem chamou assinar os eventos.
        /// </summary>
        public void Inicializa()
        {
            timer.Start();
        }

        public void Finaliza()
        {
            timer.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the timer with the control stops further ticks.
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }

        private void Verifica()
        {
            StringBuilder texto = new StringBuilder();
            bool parado = false;
            // Column 0 of each row is the name used for the installed check and the label. Column
            // 1 goes to VerificaSeProcessoEstaRodando.
            for (int i = 0; i < MonitorServicoNegocio.Servicos.GetLength(0); i++)
            {
                // A service that is not installed is neither listed nor counted as stopped. With
                // none installed, the label is empty and parado stays false.
                if (!Funcoes.VerificaServicoInstalado(MonitorServicoNegocio.Servicos[i, 0]))
                    continue;
                bool rodando = Funcoes.VerificaSeProcessoEstaRodando(MonitorServicoNegocio.Servicos[i, 1], false);
                // One stopped service is enough to make parado true for the whole check.
                parado |= !rodando;
                texto.AppendLine(MonitorServicoNegocio.Servicos[i, 0] + ": " + (rodando ? "em execução" : "PARADO"));
            }
            lblServicos.Text = texto.ToString();
            // Events fire only on a change. For example, ticks reading running, stopped, stopped,
            // running raise onIniciaNotificacaoProblema on the second and
            // onInterrompeNotificacaoProblema on the fourth.
            if (parado != haServicoParado)
            {
                haServicoParado = parado;
                EventHandler evento = parado ? onIniciaNotificacaoProblema : onInterrompeNotificacaoProblema;
                if (evento != null)
                    evento(this, EventArgs.Empty);
            }
        }
    }
}
