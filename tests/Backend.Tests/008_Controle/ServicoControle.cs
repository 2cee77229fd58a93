using System;
using System.Diagnostics;
using System.Reflection;

namespace Backend.Tests.Part008
{
    /// <summary>
    /// O srvControle como os testes o ligam: o LojasController que o serviço inicia, e as balanças TCP do stand-in stubs/Balanca.
    /// </summary>
    public static class ServicoControle
    {
        private static readonly Type TipoLojas = typeof(Controle.srvControle).Assembly.GetType("Controle.Controller.LojasController");

        public static void Chama(string metodo)
        {
            object lojas = TipoLojas.GetProperty("Instancia").GetValue(null);
            TipoLojas.GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(lojas, new object[0]);
        }

        public static Process IniciaBalanca(int porta, string pasta)
        {
            Process processo = Process.Start(new ProcessStartInfo("mono", "Balanca.exe servidor " + porta + " " + pasta) { UseShellExecute = false, RedirectStandardOutput = true });
            processo.StandardOutput.ReadLine();
            return processo;
        }
    }
}
