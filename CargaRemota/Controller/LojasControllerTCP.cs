/*
 * A background loop rereads the security policy about every ten seconds and opens or closes a
 * TcpListener to match. Between reads, the same thread accepts waiting clients one at a time.
 * Atende reads and checks each request, calls EfetuaCargaRemota and writes a single reply line.
 * Only the loop and Para touch the listener field. Encerra clears threadAtiva and waits for the
 * thread, whose last step stops the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Importacao;
using Alnolor.MGV6.Negocio.Persistencia;

namespace CargaRemota.Controller
{
    /// <summary>
    /// Carga remota por TCP: enquanto a política de segurança tem AtivaCargaRemotaTCP, escuta na porta
    /// MgvIni.CR_PortaCargaRemotaTCP. Cada pedido é uma linha com o código da loja: com a funcionalidade CargaRemota,
    /// os arquivos da pasta de importação da loja são importados (sem arquivo de sinalização nem horário), a carga
    /// das balanças é pedida e o pedido fica no log TBLOGCARGAREMOTATCP da loja. A resposta é "OK" ou "ERRO mensagem".
    /// </summary>
    public class LojasControllerTCP
    {
        private static LojasControllerTCP _Instancia;
        private Thread threadControle;
        /// <summary>
        /// The loop checks this after each policy read and each 100 ms step; clearing it ends
        /// ControleThread.
        /// </summary>
        private bool threadAtiva;
        /// <summary>
        /// Null while the policy is off or after an error; a non-null value means the port is open.
        /// </summary>
        private TcpListener servidor;

        public static LojasControllerTCP Instancia
        {
            get
            {
                if (_Instancia == null)
                    _Instancia = new LojasControllerTCP();
                return _Instancia;
            }
        }

        public void Inicializa()
        {
            // Set before Start, so the loop's first test of threadAtiva already sees true.
            threadAtiva = true;
            threadControle = new Thread(ControleThread);
            // A background thread does not keep the process alive if Encerra is never called.
            threadControle.IsBackground = true;
            threadControle.Name = "threadCargaRemotaTCP";
            threadControle.Start();
        }

        public void Encerra()
        {
            // The loop sees this within one 100 ms step, or after the policy read or client
            // request in progress finishes.
            threadAtiva = false;
            // Join returns only after ControleThread has run its final Para, so the port is closed
            // when Encerra returns; the null check covers Encerra called without Inicializa.
            if (threadControle != null)
                threadControle.Join();
            threadControle = null;
        }

        private void ControleThread()
        {
            while (threadAtiva)
            {
                try
                {
                    bool ativa;
                    using (PoliticaSegurancaNegocio politica = new PoliticaSegurancaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                        ativa = politica.CarregaPoliticaSegurancaAtual().AtivaCargaRemotaTCP;
                    // The port is read only when the listener is created, so a new
                    // MgvIni.CR_PortaCargaRemotaTCP takes effect only after the listener is
                    // recreated (policy off and on again, or after an error).
                    if (ativa && servidor == null)
                    {
                        servidor = new TcpListener(IPAddress.Any, MgvIni.CR_PortaCargaRemotaTCP);
                        servidor.Start();
                    }
                    else if (!ativa)
                        Para();
                    // When idle, 100 steps of 100 ms give about 10 s between policy reads. Pending
                    // does not block, so AcceptTcpClient is called only when a connection is
                    // waiting, and clients are served one after another.
                    for (int i = 0; i < 100 && threadAtiva; i++)
                    {
                        if (servidor != null && servidor.Pending())
                            Atende(servidor.AcceptTcpClient());
                        else
                            Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.Message, CategoriaLogAplicacao.Critical);
                    // Any failure, including one from the policy read, closes the listener; if the
                    // policy is still active, the next pass opens it again.
                    Para();
                    // Pause of 10000 ms before retrying; threadAtiva is passed by reference.
                    Funcoes.Wait(10000, ref threadAtiva);
                }
            }
            Para();
        }

        private void Para()
        {
            if (servidor != null)
                servidor.Stop();
            servidor = null;
        }

        private void Atende(TcpClient cliente)
        {
            using (cliente)
            using (StreamReader leitor = new StreamReader(cliente.GetStream()))
            using (StreamWriter escritor = new StreamWriter(cliente.GetStream()) { AutoFlush = true })
            {
                // Limits the read below to 10 s. A client that connects and sends nothing gets an
                // I/O error, which ends in the catch block with an ERRO reply.
                cliente.ReceiveTimeout = 10000;
                string origem = ((IPEndPoint)cliente.Client.RemoteEndPoint).Address.ToString();
                try
                {
                    // Only the first line is read. Non-numeric text fails in int.Parse, and a
                    // connection closed before any line makes ReadLine return null; both end as
                    // ERRO replies.
                    LojaTO loja = LojaNegocio.RetornaLoja(int.Parse(leitor.ReadLine().Trim()));
                    // An unknown code, or one whose CodigoInt is zero or below, is refused before
                    // any import.
                    if (loja == null || loja.CodigoInt <= 0)
                        throw new ArgumentException("loja desconhecida");
                    if (!FuncionalidadesSistemaNegocio.FuncionalidadeAtiva(FuncionalidadesSistemaEnum.CargaRemota))
                        throw new InvalidOperationException("carga remota não permitida");
                    EfetuaCargaRemota(loja, origem);
                    // AutoFlush sends the reply at once; the connection closes when the using
                    // blocks end.
                    escritor.WriteLine("OK");
                }
                catch (Exception ex)
                {
                    // The reply carries only the exception message; the log line adds the client
                    // address.
                    escritor.WriteLine("ERRO " + ex.Message);
                    LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), origem + ": " + ex.Message, CategoriaLogAplicacao.Erro);
                }
            }
        }

        private static void EfetuaCargaRemota(LojaTO loja, string origem)
        {
            bool importouReqAcumulados = false;
            bool importou;
            using (ConfiguracaoAplicacaoNegocio configuracao = new ConfiguracaoAplicacaoNegocio(loja.CodigoInt))
            {
                configuracao.CarregaConfiguracaoAtual();
                ImportarArquivo importacao = new ImportarArquivo { NumeroUnidadeNegocio = loja.CodigoInt };
                // The store's own configured import folder is used; importouReqAcumulados is
                // filled by the import for the load request below.
                importou = importacao.RealizaImportacaoDeArquivos(configuracao.FConfiguracaoAplicacaoTO.PastaImportacaoArquivos, true, loja, true, false, out importouReqAcumulados, TipoDadoEnum.Arquivos);
            }
            using (ConfiguracaoComunicacaoNegocio comunicacao = new ConfiguracaoComunicacaoNegocio(loja.CodigoInt))
                comunicacao.SalvaPedidoCarga("CARGA REMOTA TCP", importouReqAcumulados);
            using (LogCargaRemotaTCPNegocio log = new LogCargaRemotaTCPNegocio(loja.CodigoInt))
                log.Registra(origem, importou ? "Arquivos importados; carga pedida." : "Sem arquivos; carga pedida.");
        }
    }
}
