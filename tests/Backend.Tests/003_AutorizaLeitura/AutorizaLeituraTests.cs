/*
 * Clicks the single button of frAutorizaLeitura and reads the text of the message box it opens.
 * The text comes from a timer that finds the open box by type name, reads its private msgbox_text
 * field by reflection and closes it. With no stores the expected text is "Nenhuma loja
 * encontrada". Next, two databases are created and listed as stores, and the current directory is
 * moved into the data folder. The test then checks that role mgv6 can read but not write in each
 * store, and that a second authorization also succeeds and logs both phases.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AutorizaLeitura;
using Xunit;

namespace Backend.Tests.Part003
{
    [Collection("Registro")]
    public class AutorizaLeituraTests
    {
        /// <summary>
        /// Clica o botão do formulário e devolve o texto da caixa de mensagem que ele abre (fechada aqui).
        /// </summary>
        private static string ClicaAutoriza()
        {
            // Stays null if no message box appears while the click runs.
            string texto = null;
            using (frAutorizaLeitura form = new frAutorizaLeitura())
            using (Timer timer = new Timer { Interval = 200 })
            {
                // The click blocks inside the message box's loop, so the timer's tick on that same
                // thread is what closes the box and lets PerformClick return.
                timer.Tick += (s, e) =>
                {
                    foreach (Form aberto in Application.OpenForms)
                    {
                        if (aberto.GetType().Name == "MessageBoxForm")
                        {
                            texto = (string)aberto.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aberto);
                            aberto.Close();
                            return;
                        }
                    }
                };
                timer.Start();
                form.Show();
                ((Button)form.Controls[0]).PerformClick();
            }
            return texto;
        }

        [Fact]
        public void AutorizaLeituraEmCadaLoja()
        {
            string pasta = Banco.PastaDados("autorizaleitura");
            Assert.Equal("Nenhuma loja encontrada", ClicaAutoriza());

            // Both store databases and the mgv6 role are dropped first, so the run has to create
            // the role and grant access from nothing.
            Banco.Executa("postgres", "DROP DATABASE IF EXISTS al_loja1; DROP DATABASE IF EXISTS al_loja2; DROP ROLE IF EXISTS mgv6");
            Banco.Cria("al_loja1");
            Banco.Cria("al_loja2");
            Banco.PastaDados("autorizaleitura", "1|Loja 1|" + Banco.StringConexao("al_loja1"), "2|Loja 2|" + Banco.StringConexao("al_loja2"));
            string diretorio = Environment.CurrentDirectory;
            // The current directory becomes the data folder, so a "c:" folder inside it receives
            // the program's log, which is read back as pasta/c:/AutorizaLeitura.log.
            Directory.CreateDirectory(Path.Combine(pasta, "c:"));
            Environment.CurrentDirectory = pasta;
            try
            {
                Assert.Equal("Sucesso!", ClicaAutoriza());
                foreach (string banco in new[] { "al_loja1", "al_loja2" })
                {
                    // Logging in as mgv6 must be able to read the version but fail on any insert.
                    Assert.Equal("1.6.222", Banco.Executa(banco, "SELECT VERSAO FROM VERSAO_BANCO", "mgv6", "<SENHA_LEITURA>"));
                    Assert.Throws<SqlException>(() => Banco.Executa(banco, "INSERT INTO VERSAO_BANCO (VERSAO) VALUES ('9')", "mgv6", "<SENHA_LEITURA>"));
                }

                // A second run, with the role and grants already present, must still report
                // success.
                Assert.Equal("Sucesso!", ClicaAutoriza());
                string[] log = File.ReadAllLines(Path.Combine(pasta, "c:", "AutorizaLeitura.log"));
                Assert.Contains(log, l => l.Contains("## Loja 2 Fase 1 - "));
                Assert.Contains(log, l => l.Contains("## Loja 1 Fase 2 - "));
            }
            finally
            {
                // Restores the working directory even when an assertion fails, because later tests
                // depend on it.
                Environment.CurrentDirectory = diretorio;
            }
        }
    }
}
