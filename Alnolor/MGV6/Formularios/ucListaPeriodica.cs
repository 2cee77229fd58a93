using System.Drawing;
using System.Windows.Forms;

namespace Alnolor.MGV6.Formularios
{
    /// <summary>
    /// Painel do monitor com um título e uma lista de linhas relida a cada 2 s enquanto ativo; título e uma linha
    /// cabem nos 40 px que o formulário dá ao painel de importação.
    /// </summary>
    public abstract class ucListaPeriodica : UserControl
    {
        protected readonly Label lblTitulo = new Label { Dock = DockStyle.Top, Height = 18, BackColor = Color.Black, ForeColor = Color.White, Font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold) };
        protected readonly ListBox lista = new ListBox { Dock = DockStyle.Fill, BackColor = Color.Black, ForeColor = Color.White, BorderStyle = BorderStyle.None, IntegralHeight = false, Font = new Font(FontFamily.GenericSansSerif, 9) };
        private readonly Timer timer = new Timer { Interval = 2000 };

        protected ucListaPeriodica(string titulo)
        {
            BackColor = Color.Black;
            lblTitulo.Text = titulo;
            Controls.Add(lista);
            Controls.Add(lblTitulo);
            timer.Tick += (s, e) => AtualizaLista();
        }

        protected void IniciaAtualizacao()
        {
            AtualizaLista();
            timer.Start();
        }

        protected void ParaAtualizacao()
        {
            timer.Stop();
        }

        private void AtualizaLista()
        {
            string[] linhas = Linhas();
            lista.BeginUpdate();
            lista.Items.Clear();
            if (linhas != null)
                lista.Items.AddRange(linhas);
            lista.EndUpdate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// As linhas a mostrar agora (null: lista vazia).
        /// </summary>
        protected abstract string[] Linhas();
    }
}
