using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.Enums;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Alnolor.Componentes.Logger;
using System.Drawing;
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
            return RetornaProcessos(executavel, ignoraProprio).Length > 0;
        }

        /// <summary>Os processos do executável dado ("MGV6.EXE"), pelo nome ou, sob o Mono, pelo .exe da linha de comando.</summary>
        public static Process[] RetornaProcessos(string executavel, bool ignoraProprio = false)
        {
            int proprio = Process.GetCurrentProcess().Id;
            List<Process> processos = new List<Process>();
            foreach (Process processo in Process.GetProcesses())
            {
                try
                {
                    if (ignoraProprio && processo.Id == proprio)
                        continue;
                    string nome = processo.ProcessName.ToUpper();
                    string linhaComando = "/proc/" + processo.Id + "/cmdline";
                    // Sob o Mono os outros programas .NET aparecem como "mono-sgen": vale o .exe da linha de comando.
                    if (nome.StartsWith("MONO") && File.Exists(linhaComando))
                        nome = Path.GetFileName(File.ReadAllText(linhaComando).Split('\0').LastOrDefault(a => a.EndsWith(".EXE", StringComparison.OrdinalIgnoreCase)) ?? nome).ToUpper();
                    if (nome == executavel.ToUpper() || nome + ".EXE" == executavel.ToUpper())
                        processos.Add(processo);
                }
                catch (Exception)
                {
                }
            }
            return processos.ToArray();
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

        /// <summary>O Logger não tem textos traduzidos aqui: nada a associar.</summary>
        public static void AssociaTraducaoLogger()
        {
        }

        /// <summary>
        /// O MGV 6 Global é a instalação com o serviço MGVOperationService.
        /// </summary>
        public static AppsMGV6Enum VerificaVersaoMGV6()
        {
            return VerificaServicoInstalado("MGVOperationService") ? AppsMGV6Enum.GlobalSQL : AppsMGV6Enum.MGV6;
        }

        /// <summary>
        /// Falso quando outro processo deste programa já roda; exibeMensagem avisa o usuário.
        /// </summary>
        public static bool UnicaInstancia(bool exibeMensagem)
        {
            if (!VerificaSeProcessoEstaRodando(Path.GetFileName(Assembly.GetEntryAssembly().Location), true))
                return true;
            if (exibeMensagem)
                Mensagem.Erro(null, "O programa já está em execução.");
            return false;
        }

        /// <summary>
        /// Mensagem do erro seguida das dos erros internos.
        /// </summary>
        public static string TrataErro(Exception erro)
        {
            string texto = erro.Message;
            for (Exception interno = erro.InnerException; interno != null; interno = interno.InnerException)
                texto += Environment.NewLine + interno.Message;
            return texto;
        }

        /// <summary>Mensagem quando o banco da central tem versão diferente da aplicação; vazio quando concordam.</summary>
        public static string DetectaVersaoBancoDiferenteDaApp()
        {
            string versao = VersaoBanco(InformacoesMGV.LojaCentral.StringConexaoSenhaDesmascarada);
            if (versao == Logger.VersaoApp)
                return string.Empty;
            return "Versão do banco (" + versao + ") diferente da versão da aplicação (" + Logger.VersaoApp + ")";
        }

        /// <summary>Endereços IPv4 deste computador, os das placas antes do loopback, e o nome da máquina.</summary>
        public static List<string> RetornaEnderecosComputador(bool maiusculas)
        {
            List<string> enderecos = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(u => u.Address.AddressFamily == AddressFamily.InterNetwork)
                .OrderBy(u => IPAddress.IsLoopback(u.Address))
                .Select(u => u.Address.ToString()).Distinct().ToList();
            string nome = Dns.GetHostName();
            enderecos.Add(maiusculas ? nome.ToUpper() : nome);
            return enderecos;
        }

        public static void AdicionaProgramaAoFirewall(string nome, string executavel)
        {
            Netsh("advfirewall firewall add rule name=\"" + nome + "\" dir=in action=allow program=\"" + executavel + "\"");
        }

        public static void AdicionaPortaAoFirewall(string nome, int porta)
        {
            Netsh("advfirewall firewall add rule name=\"" + nome + "\" dir=in action=allow protocol=TCP localport=" + porta);
        }

        private static void Netsh(string argumentos)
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

        public static void AdicionaSQLBrowserAoFirewall()
        {
            Netsh("advfirewall firewall add rule name=\"SQL Browser\" dir=in action=allow protocol=UDP localport=1434");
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

        /// <summary>Verdadeiro quando a porta local está em uso (ouvindo ou numa conexão).</summary>
        public static bool VerificaPortaTcp(uint porta)
        {
            IPGlobalProperties propriedades = IPGlobalProperties.GetIPGlobalProperties();
            return propriedades.GetActiveTcpListeners().Any(p => p.Port == porta)
                || propriedades.GetActiveTcpConnections().Any(c => c.LocalEndPoint.Port == porta);
        }

        /// <summary>Reinicia quando o processo começou antes do horário de verificação.</summary>
        public static bool VerificaSeDeveReiniciarGW(DateTime horario)
        {
            return Process.GetCurrentProcess().StartTime < horario;
        }

        /// <summary>IP na forma normal ("192.168.001.010" -> "192.168.1.10").</summary>
        public static string CorrigeIP(string ip)
        {
            return string.Join(".", ip.Trim().Split('.').Select(p => Convert.ToInt32(p).ToString()));
        }

        /// <summary>
        /// Começa a tocar o arquivo em repetição até o tocador devolvido parar (sem áudio aqui, ver MP3Player).
        /// </summary>
        public static MP3Player TocarSom(string arquivo)
        {
            return new MP3Player();
        }

        public static bool IdiomaConfiguradoEmBr()
        {
            return GetCodigoIdiomaInstalacao(GetLanguageMGV6()) == 1;
        }

        public static Font ChangeFontSize(Font fonte, int tamanho)
        {
            return new Font(fonte.FontFamily, tamanho, fonte.Style, fonte.Unit);
        }

        /// <summary>
        /// Pedido de outro programa para mostrar o monitor: o arquivo ApresentarMonitor.txt na pasta de dados
        /// comum, apagado ao ser visto.
        /// </summary>
        public static bool VerificaArquivoApresentarMonitor()
        {
            return ConsomeArquivo("ApresentarMonitor.txt");
        }

        /// <summary>
        /// Pedido para fechar o monitor: o arquivo FecharMonitor.txt na pasta de dados comum, apagado ao ser visto.
        /// </summary>
        public static bool VerificaSeDeveFecharMonitor()
        {
            return ConsomeArquivo("FecharMonitor.txt");
        }

        private static bool ConsomeArquivo(string nome)
        {
            string arquivo = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), nome);
            if (!File.Exists(arquivo))
                return false;
            File.Delete(arquivo);
            return true;
        }
    }
}
