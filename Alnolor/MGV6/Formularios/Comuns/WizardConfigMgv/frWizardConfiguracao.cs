/*
 * Dialog for the wizard configuration text of one TipoAppEnum in the database from
 * CodigoLojaOuMatriz. The constructor loads the record found by TIPO_APP. Salvar updates that
 * record or creates one, then closes with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Formularios.Comuns.WizardConfigMgv
{
    /// <summary>
    /// Assistente de configuração: mostra e grava, no banco da loja logada, o texto das configurações do
    /// tipo de aplicativo (o que a sincronização leva como configurações do wizard).
    /// </summary>
    public class frWizardConfiguracao : Form
    {
        /// <summary>
        /// Kept so Salva looks up and writes the same application type the form was opened for.
        /// </summary>
        private TipoAppEnum tipoApp;
        private TextBox txtConfiguracoes = new TextBox { Name = "txtConfiguracoes", Location = new Point(10, 30), Size = new Size(400, 150), Multiline = true, ScrollBars = ScrollBars.Vertical };

        public frWizardConfiguracao(TipoAppEnum tipoApp)
        {
            this.tipoApp = tipoApp;
            // The title shows the enum value's name.
            Text = "MGV 6 - Assistente de configuração - " + tipoApp;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 230);
            Button btnSalvar = new Button { Name = "btnSalvar", Text = "Salvar", Location = new Point(250, 190) };
            Button btnCancelar = new Button { Text = "Cancelar", Location = new Point(335, 190), DialogResult = DialogResult.Cancel };
            btnSalvar.Click += (s, e) => Salva();
            Controls.AddRange(new Control[] { new Label { Text = "Configurações (uma por linha):", Location = new Point(10, 8), AutoSize = true }, txtConfiguracoes, btnSalvar, btnCancelar });
            CancelButton = btnCancelar;
            // When no record is found the box stays empty. This business object is disposed right
            // after loading, so Salva opens its own.
            using (ConfiguracaoWizardNegocio negocio = new ConfiguracaoWizardNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
            {
                if (negocio.Localiza("TIPO_APP", (int)tipoApp))
                    txtConfiguracoes.Text = negocio.Configuracoes;
            }
        }

        private void Salva()
        {
            using (ConfiguracaoWizardNegocio negocio = new ConfiguracaoWizardNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
            {
                // When Localiza finds nothing, Novo runs before the fields are set. TipoApp is
                // assigned on both paths, so a new record carries it.
                if (!negocio.Localiza("TIPO_APP", (int)tipoApp))
                    negocio.Novo();
                negocio.TipoApp = tipoApp;
                negocio.Configuracoes = txtConfiguracoes.Text;
                negocio.Salva();
            }
            // Reached only after Salva returns, so an exception while saving does not set OK.
            DialogResult = DialogResult.OK;
        }
    }
}
