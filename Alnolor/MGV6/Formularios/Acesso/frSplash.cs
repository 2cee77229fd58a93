/*
 * Startup splash that, one second after it is shown, picks a store and checks its database. It
 * takes code -1 in central mode, otherwise the first store with a positive code. It then reads
 * that database's version, compares it with Logger.VersaoApp and closes. The caller reads
 * ConexaoValida and DeveAtualizar afterwards. ConexaoValida becomes true only once the version has
 * been read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Formularios.Acesso
{
    /// <summary>
    /// Abertura do Painel: escolhe a loja (a central no modo central, senão a primeira do arquivo de lojas),
    /// confere a conexão com o banco dela e se a versão do banco é a do programa, e fecha.
    /// </summary>
    public class frSplash : Form
    {
        /// <summary>
        /// Because the timer starts on Shown, the splash is already on screen when the blocking
        /// database call runs on the UI thread.
        /// </summary>
        private Timer timer = new Timer { Interval = 1000 };

        public bool ConexaoValida { get; private set; }

        public bool DeveAtualizar { get; private set; }

        public frSplash()
        {
            Text = "MGV 6 - Painel de Controle";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(400, 120);
            BackColor = Color.SteelBlue;
            Controls.Add(new Label { Text = "MGV 6 - Painel de Controle\r\n\r\nConectando ao banco da loja...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, Font = new Font(Font.FontFamily, 12) });
            timer.Tick += Verifica;
            Shown += (s, e) => timer.Start();
        }

        private void Verifica(object sender, EventArgs e)
        {
            // Stopped first so the check runs once, even though Tick would repeat.
            timer.Stop();
            try
            {
                // Find returns the first match in list order, so with several stores the earliest
                // positive code in the file wins, not the lowest.
                LojaTO loja = LojaNegocio.RetornaListaLojas().Find(l => InformacoesMGV.ModoCentral ? l.CodigoInt == -1 : l.CodigoInt > 0);
                if (loja == null)
                {
                    Mensagem.Erro(this, "Nenhuma loja cadastrada.");
                }
                else
                {
                    string versaoBanco = Funcoes.VersaoBanco(loja.StringConexaoSenhaDesmascarada);
                    // Set only after VersaoBanco returns, so a failed connection leaves it false.
                    ConexaoValida = true;
                    // Any nonzero result from ComparaVersoesApp sets it, whichever version is the
                    // newer.
                    DeveAtualizar = Metodos.ComparaVersoesApp(versaoBanco, Logger.VersaoApp) != 0;
                    if (DeveAtualizar)
                        Mensagem.Erro(this, string.Format("A versão do banco da loja {0} ({1}) é diferente da versão do programa ({2}). Atualize o MGV 6.", loja.Nome, versaoBanco, Logger.VersaoApp));
                    // The store becomes the logged one even when the versions differ.
                    InformacoesMGV.LojaLogada = loja;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and shown, then the form closes as on every other path.
                LoggerApp.GeraLog(CategoriaLogAplicacao.Error, ex, "frSplash", "Verifica", null, string.Empty);
                Mensagem.Erro(this, "Não foi possível conectar ao banco da loja: " + Funcoes.TrataErro(ex));
            }
            Close();
        }
    }
}
