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
        public static string Exe(string nome)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, nome);
        }

        public static int Roda(string exe, string pasta, string argumentos, out bool exibiuMensagem)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + argumentos)
            {
                WorkingDirectory = pasta,
                UseShellExecute = false,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            exibiuMensagem = false;
            using (Process processo = Process.Start(info))
            {
                DateTime limite = DateTime.Now.AddSeconds(60);
                while (!processo.HasExited && DateTime.Now < limite)
                {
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
                string saida = processo.StandardOutput.ReadToEnd();
                processo.WaitForExit();
                return saida;
            }
        }
    }
}
