/*
 * Login dialog for the store in InformacoesMGV.LojaLogada. The Entrar button checks the typed user
 * and password against that store's database through AcessoSistemaNegocio and UsuarioNegocio. It
 * sets DialogResult to OK on success or Retry on refusal, and Sair gives Cancel. Setting any
 * DialogResult closes a modal form, so the caller decides what Retry leads to.
 */
using System.Drawing;
using System.Windows.Forms;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Formularios.Acesso
{
    /// <summary>
    /// Login na loja logada: OK com usuário e senha certos, Cancel ao sair, Retry quando recusado.
    /// </summary>
    public class frLogin : Form
    {
        private TextBox txtUsuario = new TextBox { Name = "txtUsuario", Location = new Point(90, 42), Width = 180 };
        private TextBox txtSenha = new TextBox { Name = "txtSenha", Location = new Point(90, 72), Width = 180, UseSystemPasswordChar = true };

        public frLogin()
        {
            // The constructor reads LojaLogada.Nome, so a store must be available. In central mode
            // with no store set, LojaLogada returns null.
            Text = "MGV 6 - Login - " + InformacoesMGV.LojaLogada.Nome;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(290, 150);
            Button btnOk = new Button { Name = "btnOk", Text = "Entrar", Location = new Point(90, 110) };
            Button btnCancelar = new Button { Name = "btnCancelar", Text = "Sair", Location = new Point(180, 110), DialogResult = DialogResult.Cancel };
            btnOk.Click += (s, e) => Entra();
            Controls.AddRange(new Control[] {
                new Label { Text = "Loja: " + InformacoesMGV.LojaLogada.Nome, Location = new Point(10, 12), AutoSize = true },
                new Label { Text = "Usuário", Location = new Point(10, 45), AutoSize = true }, txtUsuario,
                new Label { Text = "Senha", Location = new Point(10, 75), AutoSize = true }, txtSenha, btnOk, btnCancelar });
            // Enter runs Entra through btnOk. Escape uses btnCancelar, which already carries
            // DialogResult.Cancel.
            AcceptButton = btnOk;
            CancelButton = btnCancelar;
        }

        private void Entra()
        {
            // Both business objects open on the same code from CodigoLojaOuMatriz, so the user
            // lookup and the password check use the same database. The using blocks dispose them
            // even if the check throws.
            using (AcessoSistemaNegocio acesso = new AcessoSistemaNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
            using (UsuarioNegocio usuarios = new UsuarioNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
            {
                // The record found by the typed login is passed along with the typed credentials,
                // and VerificaSenha gives the verdict.
                if (acesso.VerificaSenha(txtUsuario.Text, txtSenha.Text, usuarios.ConsultaUsuarioPorLogin(txtUsuario.Text)))
                {
                    // The user's access is defined only after a successful check.
                    acesso.DefiniAcessoUsuario(txtUsuario.Text);
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    Mensagem.Erro(this, "Usuário ou senha inválidos.");
                    // Only the password box is cleared for the retry; the user name stays.
                    txtSenha.Text = string.Empty;
                    DialogResult = DialogResult.Retry;
                }
            }
        }
    }
}
