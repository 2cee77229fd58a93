using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Alnolor.Componentes.Logger;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class Funcoes
    {
        public static string GetLanguageMGV6()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        /// Código do idioma usado nas traduções: 1 português, 2 espanhol, 3 inglês.
        /// </summary>
        public static int GetCodigoIdiomaInstalacao(string idioma)
        {
            if (idioma.StartsWith("es", StringComparison.OrdinalIgnoreCase))
                return 2;
            if (idioma.StartsWith("en", StringComparison.OrdinalIgnoreCase))
                return 3;
            return 1;
        }

        /// <summary>
        /// Procura um processo pelo nome do executável ("MGV6.EXE"); ignoraProprio deixa de fora este processo.
        /// </summary>
        public static bool VerificaSeProcessoEstaRodando(string executavel, bool ignoraProprio)
        {
            int proprio = Process.GetCurrentProcess().Id;
            foreach (Process processo in Process.GetProcesses())
            {
                try
                {
                    if (ignoraProprio && processo.Id == proprio)
                        continue;
                    string nome = processo.ProcessName.ToUpper();
                    if (nome == executavel.ToUpper() || nome + ".EXE" == executavel.ToUpper())
                        return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Um serviço está instalado quando tem sua chave em HKLM\SYSTEM\CurrentControlSet\Services.
        /// </summary>
        public static bool VerificaServicoInstalado(string servico)
        {
            using (RegistryKey chave = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + servico))
            {
                return chave != null;
            }
        }

        public static string VersaoBanco(string stringConexao)
        {
            using (SqlConnection conexao = new SqlConnection(stringConexao))
            using (SqlCommand comando = new SqlCommand("SELECT VERSAO FROM VERSAO_BANCO", conexao))
            {
                conexao.Open();
                return Convert.ToString(comando.ExecuteScalar()).Trim();
            }
        }

        /// <summary>
        /// Deixa na pasta o arquivo que impede o update de continuar.
        /// </summary>
        public static void GravaArquivoStopUpdate(string pasta)
        {
            File.WriteAllText(Metodos.CompositeFullPath(pasta, "STOPUPDATE.TXT"), DateTime.Now.ToString());
        }

        public static void AssociaTraducaoLogger()
        {
            TraducaoAlnolor.ObtemInstancia();
        }

        /// <summary>
        /// Mensagem quando a versão do banco da central difere da versão da aplicação; vazia quando concordam.
        /// </summary>
        public static string DetectaVersaoBancoDiferenteDaApp()
        {
            string versaoBanco = VersaoBanco(InformacoesMGV.LojaCentral.StringConexaoSenhaDesmascarada);
            if (Metodos.ComparaVersoesApp(versaoBanco, Logger.VersaoApp) == 0)
                return "";
            return string.Format("Versão do banco ({0}) diferente da versão da aplicação ({1}).", versaoBanco, Logger.VersaoApp);
        }

        /// <summary>
        /// Nome e endereços IP deste computador (inclui 127.0.0.1).
        /// </summary>
        public static List<string> RetornaEnderecosComputador(bool maiusculas)
        {
            List<string> enderecos = new List<string> { Environment.MachineName, "127.0.0.1" };
            try
            {
                foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
                    enderecos.Add(ip.ToString());
            }
            catch (Exception)
            {
            }
            return enderecos.Select(e => maiusculas ? e.ToUpper() : e).Distinct().ToList();
        }

        /// <summary>
        /// Espera ms milissegundos, voltando antes quando ativo fica falso.
        /// </summary>
        public static void Wait(int ms, ref bool ativo)
        {
            Stopwatch espera = Stopwatch.StartNew();
            while (ativo && espera.ElapsedMilliseconds < ms)
                Thread.Sleep(Math.Min(100, ms));
        }

        /// <summary>
        /// Pausa entre passagens: inicial por loja, no máximo final (ms).
        /// </summary>
        public static int Sleep(int inicial, int final, int qtdLojas)
        {
            return Math.Min(final, inicial * Math.Max(1, qtdLojas));
        }

        /// <summary>
        /// Alerta no log para cada serviço do MGV 6 instalado cujo programa não está rodando.
        /// </summary>
        public static void MonitoraServicosMGV6(ref bool ativo, int tempoAlertaServicos)
        {
            string[,] servicos = { { "srvControle", "Controle.exe" }, { "srvGerenciadorWeb", "GerenciadorWeb.exe" }, { "srvCargaRemota", "CargaRemota.exe" } };
            for (int i = 0; ativo && i < servicos.GetLength(0); i++)
            {
                if (VerificaServicoInstalado(servicos[i, 0]) && !ServicoRodando(servicos[i, 1]))
                    Logger.GeraLog(string.Format("Serviço {0} instalado e parado.", servicos[i, 0]), CategoriaLogAplicacao.Critical);
            }
        }

        /// <summary>
        /// Sob o Mono o processo de um serviço chama-se "mono": procura também o executável na linha de comando (/proc).
        /// </summary>
        private static bool ServicoRodando(string executavel)
        {
            if (VerificaSeProcessoEstaRodando(executavel, false))
                return true;
            if (!Directory.Exists("/proc"))
                return false;
            foreach (string pasta in Directory.GetDirectories("/proc"))
            {
                try
                {
                    if (File.ReadAllText(Path.Combine(pasta, "cmdline")).IndexOf(executavel, StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Libera o programa no firewall do Windows (netsh); fora do Windows a chamada falha e quem chamou registra.
        /// </summary>
        public static void AdicionaProgramaAoFirewall(string nome, string executavel)
        {
            using (Process netsh = Process.Start(new ProcessStartInfo("netsh", string.Format("advfirewall firewall add rule name=\"{0}\" dir=in action=allow program=\"{1}\"", nome, executavel)) { UseShellExecute = false }))
                netsh.WaitForExit();
        }
    }
}
