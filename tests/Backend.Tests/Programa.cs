/*
 * Starts a back-end program under mono with a 60-second limit, as a user would. While it runs, it
 * closes any window titled "MGV 6" by focusing it and pressing Return through xdotool, and reports
 * whether one appeared. Espera polls a condition until it holds or the test fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Backend.Tests
{
    /// <summary>
    /// Roda um programa do back end com o mono, como o usuário o inicia, e fecha as caixas de mensagem com o xdotool.
    /// </summary>
    public static class Programa
    {
        /// <summary>Espera a condição por até segundos (uma exceção dela conta como ainda não); falha dizendo o que não aconteceu.</summary>
        public static void Espera(Func<bool> condicao, string oQue, int segundos = 150)
        {
            // Checks the condition every 500 ms. An exception counts as false, and Assert.Fail
            // names what didn't happen once the time is up.
            for (Stopwatch relogio = Stopwatch.StartNew(); relogio.Elapsed.TotalSeconds < segundos; Thread.Sleep(500))
            {
                try
                {
                    if (condicao())
                        return;
                }
                catch (Exception)
                {
                }
            }
            Xunit.Assert.Fail("não aconteceu: " + oQue);
        }

        public static string Exe(string nome)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, nome);
        }

        public static int Roda(string exe, string pasta, string argumentos, out bool exibiuMensagem)
        {
            // The exe path is quoted so paths with spaces survive, and the arguments are appended
            // as given.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + argumentos)
            {
                WorkingDirectory = pasta,
                UseShellExecute = false,
            };
            // This applies only to the child's environment.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            exibiuMensagem = false;
            using (Process processo = Process.Start(info))
            {
                DateTime limite = DateTime.Now.AddSeconds(60);
                while (!processo.HasExited && DateTime.Now < limite)
                {
                    // Searched again on every pass, so message boxes that appear one after another
                    // are each closed; only the first match is used.
                    string janela = Xdotool("search --name \"^MGV 6$\"").Trim();
                    if (janela.Length > 0)
                    {
                        exibiuMensagem = true;
                        Thread.Sleep(300);
                        Xdotool("windowfocus " + janela.Split('\n')[0]);
                        Xdotool("key Return");
                    }
                    Thread.Sleep(300);
                }
                // The program is killed after 60 s, and WaitForExit is still called so ExitCode
                // can be read.
                if (!processo.HasExited)
                    processo.Kill();
                processo.WaitForExit();
                return processo.ExitCode;
            }
        }

        private static string Xdotool(string argumentos)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", argumentos) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process processo = Process.Start(info))
            {
                // Output is read before WaitForExit, so a full pipe can't block the child.
                string saida = processo.StandardOutput.ReadToEnd();
                processo.WaitForExit();
                return saida;
            }
        }
    }
}
