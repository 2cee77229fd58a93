/*
 * Main window showing the logged store and user. Choosing another store in cboLojas and pressing
 * Trocar loja replaces InformacoesMGV.LojaLogada, sets TrocarLoja and closes the window. The
 * caller reads TrocarLoja after the window has closed.
 */
using System.Drawing;
using System.Windows.Forms;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Formularios.Acesso
{
    /// <summary>
    /// Janela principal: a loja e o usuário logados, a troca para outra loja do arquivo de lojas e o fechamento.
    /// </summary>
    public class frPrincipal : Form
    {
        /// <summary>
        /// DisplayMember "Nome" makes each LojaTO item show its Nome property.
        /// </summary>
        private ComboBox cboLojas = new ComboBox { Name = "cboLojas", Location = new Point(10, 70), Width = 220, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Nome" };

        /// <summary>
        /// Stays false when the window is closed with Fechar or the title bar.
        /// </summary>
        public bool TrocarLoja { get; private set; }

        public frPrincipal()
        {
            Text = "MGV 6 - Painel de Controle";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 150);
            Button btnTrocarLoja = new Button { Name = "btnTrocarLoja", Text = "Trocar loja", Location = new Point(240, 69), Width = 120 };
            Button btnFechar = new Button { Name = "btnFechar", Text = "Fechar", Location = new Point(10, 110) };
            btnTrocarLoja.Click += (s, e) => Troca();
            btnFechar.Click += (s, e) => Close();
            // The list leaves out the store already logged, compared by Codigo. LojaLogada is read
            // for every item, so it must not be null when the form is built.
            cboLojas.Items.AddRange(LojaNegocio.RetornaListaLojas().FindAll(l => l.Codigo != InformacoesMGV.LojaLogada.Codigo).ToArray());
            Controls.AddRange(new Control[] {
                new Label { Name = "lblLogado", Text = "Loja: " + InformacoesMGV.LojaLogada.Nome + "\r\nUsuário: " + InformacoesMGV.UsuarioLogin, Location = new Point(10, 10), AutoSize = true },
                new Label { Text = "Outra loja:", Location = new Point(10, 50), AutoSize = true }, cboLojas, btnTrocarLoja, btnFechar });
        }

        private void Troca()
        {
            // Without a selection nothing changes and the window stays open.
            if (cboLojas.SelectedItem == null)
                return;
            InformacoesMGV.LojaLogada = (LojaTO)cboLojas.SelectedItem;
            TrocarLoja = true;
            Close();
        }
    }
}
