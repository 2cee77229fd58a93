/*
 * Form with a single button that loads the configured stores, runs the read-only user setup for
 * each store through one shared AutorizaLeituraNegocio instance, and then reports whether any
 * store was found.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AutorizaLeitura.Negocio;
using Alnolor.MGV6.Negocio.Persistencia;

namespace AutorizaLeitura
{
    public class frAutorizaLeitura : Form
    {
        private Button btnAutorizaLeitura;
        private System.ComponentModel.IContainer components = null;

        public frAutorizaLeitura()
        {
            InitializeComponent();
        }

        private void btnAutorizaLeitura_Click(object sender, EventArgs e)
        {
            using (AutorizaLeituraNegocio negocio = new AutorizaLeituraNegocio())
            {
                LojaNegocio.ObtemLojasConfiguradas("");

                int count = 0;
                foreach (var loja in LojaNegocio.RetornaListaSomenteLojas(""))
                {
                    negocio.CriaUsuario(loja.CodigoInt);
                    count += 1;
                }

                // The count only shows whether any store was listed, because SQL errors in each
                // phase are caught and logged inside CriaUsuario and do not change this message.
                if (count > 0) MessageBox.Show("Sucesso!");
                else MessageBox.Show("Nenhuma loja encontrada");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnAutorizaLeitura = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // btnAutorizaLeitura
            //
            this.btnAutorizaLeitura.Location = new System.Drawing.Point(22, 21);
            this.btnAutorizaLeitura.Name = "btnAutorizaLeitura";
            this.btnAutorizaLeitura.Size = new System.Drawing.Size(249, 23);
            this.btnAutorizaLeitura.TabIndex = 0;
            this.btnAutorizaLeitura.Text = "Autoriza acesso somente leitura";
            this.btnAutorizaLeitura.UseVisualStyleBackColor = true;
            this.btnAutorizaLeitura.Click += new System.EventHandler(this.btnAutorizaLeitura_Click);
            //
            // frAutorizaLeitura
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 65);
            this.Controls.Add(this.btnAutorizaLeitura);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frAutorizaLeitura";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Autoriza Leitura";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
