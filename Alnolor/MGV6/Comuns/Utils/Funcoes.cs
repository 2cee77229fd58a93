using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using Alnolor.Componentes;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Negocio.Persistencia;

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

        /// <summary>
        /// O Logger escreve os textos como lhe são dados: não há tradução a associar.
        /// </summary>
        public static void AssociaTraducaoLogger()
        {
        }

        /// <summary>
        /// Mensagem de erro quando a versão do banco central difere da do aplicativo; vazia quando são iguais.
        /// </summary>
        public static string DetectaVersaoBancoDiferenteDaApp()
        {
            string versaoBanco = VersaoBanco(InformacoesMGV.LojaCentral.StringConexaoSenhaDesmascarada);
            if (versaoBanco == Logger.VersaoApp)
                return string.Empty;
            return string.Format("Versão do banco de dados ({0}) diferente da versão do aplicativo {1} ({2}).", versaoBanco, Logger.NomeAplicacao, Logger.VersaoApp);
        }

        /// <summary>
        /// Os endereços IPv4 deste computador e o seu nome.
        /// </summary>
        public static List<string> RetornaEnderecosComputador(bool maiusculas)
        {
            List<string> enderecos = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => a.Address.ToString()).ToList();
            enderecos.Add(Dns.GetHostName());
            return maiusculas ? enderecos.ConvertAll(e => e.ToUpper()) : enderecos;
        }

        /// <summary>
        /// Espera ms milissegundos, ou menos se ativo ficar falso.
        /// </summary>
        public static void Wait(int ms, ref bool ativo)
        {
            DateTime fim = DateTime.Now.AddMilliseconds(ms);
            while (ativo && DateTime.Now < fim)
                Thread.Sleep(100);
        }

        private static readonly Random sorteio = new Random();

        /// <summary>
        /// Tempo de espera em ms sorteado entre inicial e final; cresce com o número de lojas.
        /// </summary>
        public static int Sleep(int inicial, int final, int qtdLojas)
        {
            lock (sorteio)
                return sorteio.Next(inicial, Math.Max(inicial, final) + 1) * Math.Max(1, qtdLojas);
        }

        /// <summary>
        /// Registra no log cada serviço do MGV6 instalado que não está rodando.
        /// </summary>
        public static void MonitoraServicosMGV6(ref bool ativo, int tempoAlertaServicos)
        {
            foreach (string servico in new string[] { "srvCargaRemota", "srvControle", "srvGerenciadorWeb" })
            {
                if (ativo && VerificaServicoInstalado(servico) && !VerificaSeProcessoEstaRodando(servico.Substring(3) + ".EXE", false))
                    LoggerApp.GeraLog("Serviço " + servico + " parado.", CategoriaLogAplicacao.AlertaGerenciador, true, true);
            }
        }

        private static void ExecutaNetsh(string argumentos)
        {
            try
            {
                using (Process processo = Process.Start(new ProcessStartInfo("netsh", argumentos) { UseShellExecute = false, CreateNoWindow = true }))
                    processo.WaitForExit();
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, erro, "Funcoes", "Firewall: netsh " + argumentos);
            }
        }

        public static void AdicionaPortaAoFirewall(string nome, int porta)
        {
            ExecutaNetsh(string.Format("advfirewall firewall add rule name=\"{0}\" dir=in action=allow protocol=TCP localport={1}", nome, porta));
        }

        public static void AdicionaProgramaAoFirewall(string nome, string executavel)
        {
            ExecutaNetsh(string.Format("advfirewall firewall add rule name=\"{0}\" dir=in action=allow program=\"{1}\"", nome, executavel));
        }

        public static void AdicionaSQLBrowserAoFirewall()
        {
            ExecutaNetsh("advfirewall firewall add rule name=\"SQL Browser\" dir=in action=allow protocol=UDP localport=1434");
        }

        /// <summary>
        /// Libera a porta do SQL Server da fonte de dados ("servidor,porta"; sem porta, 1433).
        /// </summary>
        public static void AdicionaPortaSQLFirewall(string dataSource)
        {
            string[] partes = dataSource.Split(',');
            AdicionaPortaAoFirewall("MGV6 - SQL Server", partes.Length > 1 ? Convert.ToInt32(partes[1].Trim()) : 1433);
        }

        public static string MontaLogProcesso(Process processo)
        {
            return string.Format("Processo {0} ({1}): {2} threads, {3} handles, {4} KB de memória.", processo.ProcessName, processo.Id, processo.Threads.Count, processo.HandleCount, processo.WorkingSet64 / 1024);
        }
    }
}
