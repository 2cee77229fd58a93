/*
 * Runs TestaVersao.exe in a fixed folder through Programa.Roda, changing service registry keys,
 * files and databases between runs to drive each of its checks. Each run asserts the exit code and
 * whether a message was shown. It also asserts that STOPUPDATE.TXT exists exactly when a message
 * was shown. The steps build on each other: each service key, store line or database added stays
 * for every later run, so their order decides which check fails. All four service keys are removed
 * before and after the test.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests.Part002
{
    [Collection("Registro")]
    public class TestaVersaoTests
    {
        // O programa passa a pasta atual para maiúsculas: a pasta de teste já é assim.
        private const string Pasta = "/MGV6_TESTES/TESTAVERSAO";
        /// <summary>
        /// Services are simulated by keys under this HKEY_LOCAL_MACHINE path, with a trailing
        /// backslash so a service name can be appended.
        /// </summary>
        private const string Servicos = @"SYSTEM\CurrentControlSet\Services\";

        /// <summary>
        /// Creates an empty service key when instalado is true. Otherwise it deletes the key only
        /// if it exists, because DeleteSubKeyTree throws on a missing key.
        /// </summary>
        private static void Servico(string nome, bool instalado)
        {
            if (instalado)
                Registry.LocalMachine.CreateSubKey(Servicos + nome).Close();
            else if (Registry.LocalMachine.OpenSubKey(Servicos + nome) != null)
                Registry.LocalMachine.DeleteSubKeyTree(Servicos + nome);
        }

        private static int Roda(string argumentos, bool esperaMensagem)
        {
            // The marker file is deleted first, so its presence after the run reflects only this
            // run.
            File.Delete(Path.Combine(Pasta, "STOPUPDATE.TXT"));
            int codigo = Programa.Roda(Programa.Exe("TestaVersao.exe"), Pasta, argumentos, out bool exibiuMensagem);
            Assert.True(esperaMensagem == exibiuMensagem, "mensagem com '" + argumentos + "'");
            Assert.Equal(esperaMensagem, File.Exists(Path.Combine(Pasta, "STOPUPDATE.TXT")));
            return codigo;
        }

        [Fact]
        public void VerificacoesAntesDoUpdate()
        {
            // Starts from an empty folder so files from earlier runs do not change the outcome.
            if (Directory.Exists(Pasta))
                Directory.Delete(Pasta, true);
            Directory.CreateDirectory(Path.Combine(Pasta, "SUB"));
            foreach (string s in new[] { "MGVOperationService", "srvCargaRemota", "srvControle", "srvGerenciadorWeb" })
                Servico(s, false);
            try
            {
                File.WriteAllText(Path.Combine(Pasta, "mgv6.alnolor.comuns.dll"), "");
                File.WriteAllText(Path.Combine(Pasta, "SUB", "alnolor.componentes.dll"), "");
                File.WriteAllText(Path.Combine(Pasta, "outra.dll"), "");
                // APAGADLLS must delete both named DLLs, including the one in SUB, and leave any
                // other DLL.
                Assert.Equal(0, Roda("APAGADLLS", false));
                Assert.Equal(new[] { Path.Combine(Pasta, "outra.dll") }, Directory.GetFiles(Pasta, "*.dll", SearchOption.AllDirectories));

                Assert.Equal(1, Roda("", true));                      // nenhum serviço instalado (116514)
                Servico("srvControle", true);
                Assert.Equal(1, Roda("MODOCENTRAL", true));           // Global sem MGVOperationService (116513)
                Assert.Equal(1, Roda("", true));                      // nenhuma loja (116515)
                // Port 1 with Connect Timeout=2 makes this store fail quickly to connect.
                File.WriteAllText(Path.Combine(Pasta, "Lojas.txt"), "1|Loja 1|Data Source=127.0.0.1,1;Initial Catalog=x;User ID=x;Password=x;Connect Timeout=2\n");
                Assert.Equal(0, Roda("", false));                     // loja ilegível é pulada
                Servico("MGVOperationService", true);
                Assert.Equal(1, Roda("", true));                      // update não é do Global (116512)
                Assert.Equal(0, Roda("MODOCENTRAL", false));

                Banco.Cria("tv_loja1");
                File.AppendAllText(Path.Combine(Pasta, "Lojas.txt"), "2|Loja 2|" + Banco.StringConexao("tv_loja1") + "\n");
                Assert.Equal(0, Roda("MODOCENTRAL", false));          // versão do banco igual à do update
                // Raising the stored version above the update's makes the version check fail.
                Banco.Executa("tv_loja1", "UPDATE VERSAO_BANCO SET VERSAO = '1.6.1000'");
                Assert.Equal(1, Roda("MODOCENTRAL", true));           // banco mais novo que o update (116516)

                string mgv6 = Path.Combine(Pasta, "MGV6.EXE");
                // A copy of sleep named MGV6.EXE, started with 60, gives a process under that name
                // for up to 60 seconds.
                File.Copy("/bin/sleep", mgv6);
                using (Process rodando = Process.Start(mgv6, "60"))
                {
                    Assert.Equal(1, Roda("MODOCENTRAL", true));       // MGV6.EXE em execução (116511)
                    // The process is killed before disposal so it does not outlive the test.
                    rodando.Kill();
                }
            }
            finally
            {
                // Removing the keys in finally keeps later tests from seeing the services as
                // installed.
                foreach (string s in new[] { "MGVOperationService", "srvCargaRemota", "srvControle", "srvGerenciadorWeb" })
                    Servico(s, false);
            }
        }
    }
}
