/*
 * Drives the PainelControle program both in this process and as a separate process. Roda invokes
 * its private Program.Main by reflection while a WinForms timer feeds each visible window the next
 * scripted step built by Login, Principal or a test lambda, and it collects message box texts. The
 * static constructor seeds user admin with password 1234 in both store databases, and each test
 * instance writes a data folder listing both stores. TestaVersao instead runs PainelControle.exe
 * under mono with a private registry folder and checks its exit code, whether it showed a message
 * and whether STOPUPDATE.TXT was written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Formularios.Acesso;
using Alnolor.MGV6.Formularios.Comuns.WizardConfigMgv;
using Xunit;

namespace Backend.Tests.Part007
{
    [Collection("Registro")]
    public class PainelControleTests
    {
        /// <summary>
        /// Main is private and static, hence the NonPublic | Static lookup.
        /// </summary>
        private static readonly MethodInfo Main = Assembly.Load("PainelControle").GetType("PainelControle.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        private readonly string pasta;

        /// <summary>
        /// A static constructor runs once, so both databases are created and seeded a single time
        /// for all tests in the class.
        /// </summary>
        static PainelControleTests()
        {
            foreach (string banco in new[] { "pc_loja1", "pc_loja2" })
            {
                Banco.Cria(banco);
                Banco.Executa(banco, "INSERT INTO USUARIO (CODIGO, LOGIN, SENHA) VALUES (1, 'admin', '1234')");
            }
        }

        public PainelControleTests()
        {
            pasta = Banco.PastaDados("painelcontrole", "1|Loja 1|" + Banco.StringConexao("pc_loja1"), "2|Loja 2|" + Banco.StringConexao("pc_loja2"));
        }

        /// <summary>
        /// Roda o Program.Main do Painel neste processo. A cada 200 ms a janela visível do topo recebe o próximo passo,
        /// se ele a aceita; caixas de mensagem são fechadas e seu texto devolvido. Falha se faltou passo ou sobrou janela.
        /// </summary>
        private static List<string> Roda(string argumentos, params Func<Form, bool>[] passos)
        {
            List<string> mensagens = new List<string>();
            int passo = 0;
            string sobrou = null;
            DateTime limite = DateTime.Now.AddSeconds(20);
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // The last visible open form is taken as the window on top.
                    Form topo = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    // The splash is skipped so no step is tried until it closes.
                    if (topo == null || topo is frSplash)
                        return;
                    if (topo.GetType().Name == "MessageBoxForm")
                    {
                        // Message boxes are recognized by type name and their text is read from a
                        // private field. Closing them lets the program continue.
                        mensagens.Add((string)topo.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(topo));
                        topo.Close();
                    }
                    else if (passo < passos.Length && passos[passo](topo))
                        passo++;
                    else if (passo == passos.Length || DateTime.Now > limite)
                    {
                        // Once every step is used or 20 s have passed, any window still open is
                        // closed so Main can return. Only the first such title is kept for the
                        // assert.
                        sobrou = sobrou ?? topo.Text;
                        topo.Close();
                    }
                };
                timer.Start();
                // The timer ticks only while Main pumps messages on this thread, and the call
                // returns when the program ends.
                Main.Invoke(null, new object[] { argumentos.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) });
            }
            Assert.Null(sobrou);
            Assert.Equal(passos.Length, passo);
            return mensagens;
        }

        private static Control Controle(Form form, string nome)
        {
            // Searches child controls recursively; indexing [0] throws if no control has that
            // name.
            return form.Controls.Find(nome, true)[0];
        }

        private static void Clica(Form form, string botao)
        {
            // BeginInvoke defers the click until the tick handler returns, so a modal window
            // opened by the click does not block the handler.
            form.BeginInvoke((Action)((Button)Controle(form, botao)).PerformClick);
        }

        private static Func<Form, bool> Login(string loja, string senha)
        {
            return f =>
            {
                // Matches only the login window whose title ends with the given store name.
                if (!(f is frLogin) || !f.Text.EndsWith(loja))
                    return false;
                Controle(f, "txtUsuario").Text = "admin";
                Controle(f, "txtSenha").Text = senha;
                Clica(f, "btnOk");
                return true;
            };
        }

        /// <summary>A janela principal da loja: troca para a loja trocaPara ou, sem ela, fecha.</summary>
        private static Func<Form, bool> Principal(string loja, string trocaPara = null)
        {
            return f =>
            {
                if (!(f is frPrincipal) || !Controle(f, "lblLogado").Text.Contains(loja))
                    return false;
                ComboBox lojas = (ComboBox)Controle(f, "cboLojas");
                if (trocaPara != null)
                    lojas.SelectedItem = lojas.Items.Cast<LojaTO>().First(l => l.Nome == trocaPara);
                Clica(f, trocaPara == null ? "btnFechar" : "btnTrocarLoja");
                return true;
            };
        }

        [Fact]
        public void LoginTrocaDeLojaEFechamento()
        {
            List<string> mensagens = Roda("", Login("Loja 1", "errada"), Login("Loja 1", "1234"), Principal("Loja 1", "Loja 2"), Login("Loja 2", "1234"), Principal("Loja 2"));
            // Only the wrong password produces a message; the rest of the run logs into both
            // stores and closes.
            Assert.Equal(new[] { "Usuário ou senha inválidos." }, mensagens);
        }

        [Fact]
        public void BancoMaisNovoQueOProgramaParaNoSplash()
        {
            Banco.Executa("pc_loja1", "UPDATE VERSAO_BANCO SET VERSAO = '1.6.300'");
            try
            {
                // With the database newer than the program, the only message names that version
                // and no window is reached, so no steps are passed.
                Assert.Contains("(1.6.300)", Assert.Single(Roda("")));
            }
            finally
            {
                Banco.Executa("pc_loja1", "UPDATE VERSAO_BANCO SET VERSAO = '1.6.222'");
            }
        }

        [Fact]
        public void SetupMostraOWizardEGravaAConfiguracao()
        {
            Banco.Executa("pc_loja1", "DELETE FROM CONFIGURACAO_WIZARD");
            // Empties the wizard configuration and clears RodouWizard so that SETUP shows the
            // wizard before the login.
            InformacoesMGV.RodouWizard = false;
            Func<Form, bool> wizard = f =>
            {
                if (!(f is frWizardConfiguracao))
                    return false;
                Controle(f, "txtConfiguracoes").Text = "BALANCAS=2";
                Clica(f, "btnSalvar");
                return true;
            };
            Assert.Empty(Roda("SETUP", wizard, Login("Loja 1", "1234"), Principal("Loja 1", "Loja 2"), Login("Loja 2", "1234"), Principal("Loja 2")));
            // The text typed in the wizard must be saved with TIPO_APP 2.
            Assert.Equal("BALANCAS=2", Banco.Executa("pc_loja1", "SELECT CONFIGURACOES FROM CONFIGURACAO_WIZARD WHERE TIPO_APP = 2"));
        }

        [Fact]
        public void LoginAutomaticoPulaOFormulario()
        {
            // Credentials on the command line skip the login form, so the main window of Loja 1 is
            // the first step.
            Assert.Empty(Roda("USUARIO=admin SENHA=1234", Principal("Loja 1")));
        }

        [Fact]
        public void LoginAutomaticoRecusadoPedeOLoginECancelarNaoAbreAJanela()
        {
            Func<Form, bool> cancela = f =>
            {
                if (!(f is frLogin) || !f.Text.EndsWith("Loja 2"))
                    return false;
                Clica(f, "btnCancelar");
                return true;
            };
            // The rejected automatic login falls back to the Loja 1 form. Cancelling the Loja 2
            // login after the switch must end the run without opening another main window or
            // showing a message.
            Assert.Empty(Roda("USUARIO=admin SENHA=errada", Login("Loja 1", "1234"), Principal("Loja 1", "Loja 2"), cancela));
        }

        [Fact]
        public void UninstallAcrescentaSuaLinhaAoLog()
        {
            string diretorio = Environment.CurrentDirectory;
            // A C: folder under pasta, made the current directory, catches the log path that
            // begins with C:.
            Directory.CreateDirectory(Path.Combine(pasta, "C:"));
            Environment.CurrentDirectory = pasta;
            try
            {
                Roda("UNINSTALL");
                Roda("UNINSTALL");
            }
            finally
            {
                Environment.CurrentDirectory = diretorio;
            }
            string[] log = File.ReadAllLines(Path.Combine(pasta, "C:", "LogUninstall.txt"));
            // Two runs must append one line each to the same file.
            Assert.Equal(2, log.Length);
            Assert.All(log, l => Assert.StartsWith("MGV 6 removido em ", l));
        }

        /// <summary>
        /// Roda PainelControle.exe no modo de teste de versão; a pasta do registro do mono é a do teste.
        /// </summary>
        private int TestaVersao(string argumentos, bool esperaMensagem)
        {
            // Removes the marker before each run so its presence afterwards reflects only this
            // run.
            File.Delete(Path.Combine(pasta, "STOPUPDATE.TXT"));
            int codigo = Programa.Roda(Programa.Exe("PainelControle.exe"), pasta, argumentos, out bool exibiuMensagem);
            Assert.True(esperaMensagem == exibiuMensagem, "mensagem com '" + argumentos + "'");
            Assert.Equal(esperaMensagem, File.Exists(Path.Combine(pasta, "STOPUPDATE.TXT")));
            return codigo;
        }

        [Fact]
        public void ModoTesteDeVersaoComoOTestaVersao()
        {
            // Folders under this registry key mark services as installed, as the program sees them
            // through MONO_REGISTRY_PATH.
            string servicos = Path.Combine(pasta, "registro", "LocalMachine", "system", "currentcontrolset", "services");
            Directory.CreateDirectory(servicos);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(pasta, "registro"));
            try
            {
                Assert.Equal(1, TestaVersao("TESTEVERSAO=1.6.222", true));                  // nenhum serviço instalado (116514)
                Directory.CreateDirectory(Path.Combine(servicos, "srvcontrole"));
                Assert.Equal(1, TestaVersao("TESTEVERSAO=1.6.222 MODOCENTRAL", true));      // Global sem MGVOperationService (116513)
                // A second running Painel must be detected; it is killed in finally.
                Process rodando = Process.Start("mono", "\"" + Programa.Exe("PainelControle.exe") + "\"");
                try
                {
                    Assert.Equal(1, TestaVersao("TESTEVERSAO=1.6.222", true));              // outro Painel em execução (116511)
                }
                finally
                {
                    rodando.Kill();
                }
                Banco.Executa("pc_loja1", "UPDATE VERSAO_BANCO SET VERSAO = '1.6.99'");
                // With the database at 1.6.99, update 1.6.100 passes with exit code 0 and no
                // message, while 1.6.98 is refused.
                Assert.Equal(0, TestaVersao("TESTEVERSAO=1.6.100", false));
                Assert.Equal(1, TestaVersao("TESTEVERSAO=1.6.98", true));                   // banco mais novo que o update (116516)
                Directory.CreateDirectory(Path.Combine(servicos, "mgvoperationservice"));
                Assert.Equal(1, TestaVersao("TESTEVERSAO=1.6.100 MODOCENTRALLOJA", true));  // update não é do Global (116512)
                // An empty Lojas.txt leaves the program with no store.
                File.WriteAllText(Path.Combine(pasta, "Lojas.txt"), "");
                Assert.Equal(1, TestaVersao("TESTEVERSAO=1.6.100", true));                  // nenhuma loja (116515)
            }
            finally
            {
                // Clears the registry path and restores the database version for the other tests.
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
                Banco.Executa("pc_loja1", "UPDATE VERSAO_BANCO SET VERSAO = '1.6.222'");
            }
        }
    }
}
