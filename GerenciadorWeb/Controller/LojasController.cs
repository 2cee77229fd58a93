/*
 * Runs a hub that accepts scale connections over TCP, turns each incoming framed message into
 * queued work, and routes it to per-store handling in LojaController. Inicializa creates the
 * handle table, the server list and the message queue, then starts three threads. A control loop
 * runs passes about five seconds apart: it reloads configuration, opens or stops listening ports,
 * drops idle handles, probes connection status and checks a memory restart rule. A consumer
 * dequeues parsed messages, resolves the store and scale for the sender and dispatches them by
 * opcode, and a worker forwards pending weighing transactions to a local checkout API. Server
 * events feed raw bytes into a per-handle receive protocol, whose valid-message event fills the
 * locked queue the consumer reads; replies go back through EnviaMensagemTCP using the same handle
 * table.
 */
using Msc1302;
using POSDVR64;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.AccessControl;
using System.Threading;
using System.Windows.Forms;
using Alnolor.Componentes;
using Alnolor.Componentes.Eventos;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Criptografia;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio;
using Alnolor.MGV6.Negocio.GerenciadorWeb;
using Alnolor.MGV6.Negocio.GerenciadorWeb.Estrutura;
using Alnolor.MGV6.Negocio.IoT;
using Alnolor.MGV6.Negocio.Persistencia;

namespace GerenciadorWeb.Controller
{
    public class LojasController
    {
        /// <summary>
        /// Backing field for CfgSistemaCached. VerificaControleCentralizado fills it by reference,
        /// and it is reused until the stopwatch passes 20 seconds.
        /// </summary>
        ConfiguracaoSistemaNegocio _cfgSistema;
        readonly Stopwatch swCfgSistema = new Stopwatch();
        /// <summary>
        /// Base port for the checkout API. Each scale's port is this value plus the scale number,
        /// e.g. scale 3 gives 5003.
        /// </summary>
        private const uint PORTA_PADRAO_CHECKOUT_EXPERT = 5000;
        /// <summary>
        /// How long, in minutes, a handle may stay silent before VerificaHandlesInativos removes
        /// it. The comparison is strictly greater-than, so a handle is dropped only after more than
        /// five minutes.
        /// </summary>
        private const int MAX_TEMPO_INATIVIDADE_HANDLE_MIN = 5;
        /// <summary>
        /// Loop flag shared by the control thread and the checkout worker thread. Encerra clears
        /// it, and so does the memory-restart path in ControleThread.
        /// </summary>
        private bool threadAtiva = false;
        /// <summary>
        /// Loop flag for the message consumer thread only; Encerra clears it together with
        /// threadAtiva.
        /// </summary>
        private bool threadRecebeMsgAtiva = false;
        /// <summary>
        /// Contingency settings, replaced by CarregaCfgContingencia. VerificaLojas, VerificaRestart
        /// and SolicitaStatusConexoesTCP all call ServidorEmContingencia on it, so Inicializa loads
        /// it before any thread starts.
        /// </summary>
        private ConfiguracaoContingencia _Configuracao;
        private Thread threadControle = null;
        private Thread threadRecebeMsg = null;
        private Thread threadlogCheckoutExpert = null;
        private bool ModoSincronizacaoGlobalHabilitado => LojaController.ModoSincronizacaoGlobalHabilitado;
        /// <summary>
        /// Time of the store file that was last loaded. MinValue forces a reload on the next
        /// VerificaLojas pass, which is why every failure path in that method sets it back to
        /// MinValue.
        /// </summary>
        private DateTime ultimaAtualizacaoArquivoLojas = DateTime.MinValue;
        /// <summary>
        /// Store codes whose startup notice has already been registered. EnviaLogEncerramento
        /// reuses these keys to register one shutdown notice per store, then clears them.
        /// </summary>
        private Hashtable htLojasLog = new Hashtable();
        /// <summary>
        /// Cache from sender IP to the resolved store and scale data, created on first use in
        /// EncontraLojaPorIP. Entries older than five minutes are looked up again.
        /// </summary>
        private Hashtable htBalancasELojas;
        /// <summary>
        /// Rebuilt by VerificaLojas with only those stores whose configured server IP is one of
        /// this machine's addresses. InicializaServidoresTCP opens a port for each store in this
        /// list.
        /// </summary>
        private List<LojaTO> listaLojas = new List<LojaTO>();  //Todas as lojas encontradas no registry/arquivo de lojas
        private LojaTO lojaCentral = null;
        /// <summary>
        /// Listening servers, one per distinct port. Inicializa creates the list and
        /// FecharTodasConexoesTCP sets it to null, so the helpers that walk it expect Inicializa to
        /// have run.
        /// </summary>
        private List<ConexoesTCP> listaConexoesTCP;
        /// <summary>
        /// Every store from the last reload of the store file, before filtering by local IP. Each
        /// VerificaLojas pass walks it to validate connections and collect pending transactions.
        /// </summary>
        private List<LojaTO> lstLojas = new List<LojaTO>();
        /// <summary>
        /// Maps a formatted log message to the time it was last written.
        /// GeraLogBalancaNaoLocalizada uses it to throttle repeats, and LimitaTamanhoLogControlado
        /// bounds its size.
        /// </summary>
        private Dictionary<string, DateTime> LogsControlados = new Dictionary<string, DateTime>();
        private ConcurrentDictionary<int, LojaController> listaDeLojas = new ConcurrentDictionary<int, LojaController>();
        internal ConcurrentDictionary<int, LojaController> ListaDeLojas { get => listaDeLojas; set => listaDeLojas = value; }
        /// <summary>
        /// Created in Inicializa. An entry is added on the first data from a handle and removed on
        /// disconnect, in the idle sweep or at shutdown. The TCP event threads, the consumer and
        /// the control loop all read it concurrently.
        /// </summary>
        private ConcurrentDictionary<int, ConexoesTCP> tabelaProtocolo = null;    //Dicionário baseado no Handle e o corresto objeto de ProtocolosAlnolor e IP remoto
        /// <summary>
        /// Refreshes at most every 20 seconds: a null field, a stopped stopwatch or an age over 20
        /// s triggers a reload. For example, reads at 0 s and 15 s share one load, and a read at 21
        /// s reloads. The result can still be null, so callers check it.
        /// </summary>
        private ConfiguracaoSistemaNegocio CfgSistemaCached
        {
            get
            {
                if ((_cfgSistema == null) || (swCfgSistema.IsRunning == false) || (swCfgSistema.Elapsed.TotalSeconds > 20))
                {
                    swCfgSistema.Restart();
                    // The field is passed by reference so the loader can create or replace the
                    // instance that the getter returns.
                    ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref _cfgSistema);
                }
                return _cfgSistema;
            }
        }

        /// <summary>
        /// Hand-off between the protocol's valid-message event, which is the producer, and
        /// ProcessaMsgsRecebidas, which is the consumer. Enqueue, Dequeue and Clear each lock on
        /// this object; Inicializa replaces the instance before the consumer starts.
        /// </summary>
        private Queue<DadosProtocoloTO> FilaMsgRecebidas = new Queue<DadosProtocoloTO>();
        /// <summary>
        /// Transactions already marked as sent in the database and waiting for the checkout worker.
        /// VerificaTransacoesPendentesCheckOutExpert fills it and ProcessaFilaCheckoutExpert drains
        /// it.
        /// </summary>
        private ConcurrentQueue<TransacaoBalancaTO> FilaTransacoesCheckoutExpert = new ConcurrentQueue<TransacaoBalancaTO>();
        private static LojasController _Instancia;
        /// <summary>
        /// Time of the last database version check that passed validation. VerificaLojas repeats
        /// the check only after 60 minutes.
        /// </summary>
        private DateTime dataUltimoTesteDeVersao = DateTime.MinValue;
        /// <summary>
        /// Refreshed on each control pass in central mode from the security policy. When true, the
        /// consumer skips the IP lookup, the TCP message log is skipped, and newly created servers
        /// allow repeated IPs.
        /// </summary>
        private bool utilizaCFGServidorNAT = false;
        private List<string> _enderecos= new List<string>();
        /// <summary>
        /// Returns this computer's addresses. The list is reloaded when it is empty, when the
        /// stopwatch is not running, or after more than one minute. For example, two cached
        /// addresses at 40 s are returned without a reload.
        /// </summary>
        private List<string> EnderecosIPCached
        {
            get
            {
                if (!(_enderecos.Count>0 && swEnderecosIP.IsRunning) || swEnderecosIP.Elapsed.TotalMinutes>1)
                {
                    swEnderecosIP.Restart();
                    _enderecos = Funcoes.RetornaEnderecosComputador(false);
                }

                return _enderecos;
            }
        }
        /// <summary>
        /// Declared after the property that uses it; field initialisers run before the constructor,
        /// so it already exists on the first read.
        /// </summary>
        private Stopwatch swEnderecosIP = new Stopwatch();
        /// <summary>
        /// Switches the business layer into supervision mode and registers the executable in the
        /// firewall. This runs once per instance, when Instancia first builds it.
        /// </summary>
        public LojasController()
        {
            AbstractNegocio.ModoSupervisao = true;

            Funcoes.AdicionaProgramaAoFirewall("MGV6 - Gerenciador Web", Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), "GERENCIADORWEB.EXE"));
        }

        /// <summary>
        /// Creates the controller on first read. Encerra sets the field back to null, so a later
        /// read builds a new controller with fresh fields.
        /// </summary>
        public static LojasController Instancia
        {
            get
            {
                if (_Instancia == null)
                    _Instancia = new LojasController();
                return _Instancia;
            }
        }

        /// <summary>
        /// Reports the control loop flag. It turns false after Encerra, or just before the process
        /// exits through the memory restart rule.
        /// </summary>
        public bool ThreadPrincipalAtiva
        {
            get
            {
                return threadAtiva;
            }
        }
        
        /// <summary>
        /// Keeps the throttle dictionary below 10000 entries by removing whichever key enumeration
        /// yields first. It is called after each insert, so it trims at most one entry per call.
        /// </summary>
        private void LimitaTamanhoLogControlado()
        {
            if (LogsControlados.Count >= 10000)
                LogsControlados.Remove(LogsControlados.Keys.First());
        }
        
        /// <summary>
        /// Adds the scale number to the base port, e.g. scale 12 gives 5012. Convert.ToUInt32
        /// throws OverflowException for a negative scale number.
        /// </summary>
        private static uint RetornaPortaApiCheckoutExpert(int balanca)
        {
            return PORTA_PADRAO_CHECKOUT_EXPERT + Convert.ToUInt32(balanca);
        }

        /// <summary>
        /// Flattens one weighing transaction into the argument list of the native event call. Dates
        /// are formatted as yyyy-MM-dd HH:mm:ss, so a null validity date becomes 0001-01-01
        /// 00:00:00. Amounts are converted to double and the item to Int16, so an item above 32767
        /// throws and the outer catch logs it.
        /// </summary>
        private static void RealizaExportacaoChechoutExpert(TransacaoBalancaTO transacao)
        {
            try
            {
                var DataValidade    = transacao.DataValidade.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
                string Balanca      = transacao.Balanca.ToString();
                var LojaID          = transacao.LojaID;
                var DataDaTransacao = transacao.Data.ToString("yyyy-MM-dd HH:mm:ss");
                var TriggerEvent    = "PESAGEM";
                var Item            = Convert.ToInt16(transacao.Item);
                var Descricao       = transacao.Descritivo.Trim();
                // Status is sent with the same formatted validity date as DataValidade.
                var Status          = DataValidade;
                var PesoTara        = Convert.ToDouble(transacao.PesoTara);
                var Quantidade      = Convert.ToDouble(transacao.Quantidade);
                var Peso            = Convert.ToDouble(transacao.Peso);
                var Preco           = Convert.ToDouble(transacao.Preco);
                var PrecoTotal      = Convert.ToDouble(transacao.PrecoTotal);
                var Endereco        = string.Empty;
                var CodigoOperador  = transacao.CodigoDoOperador;
                var NomeOperador    = transacao.Operador;
                var NumeroSequencial= Convert.ToInt64(transacao.CodigoDaTransacao);
                var PesoMaximoON    = string.Empty;
                double PesoLiquido  = 0;
                string CodigoCliente= string.Empty;


                //Libera à API somente quando a aplicação estiver rodando no Windows
                if (Metodos.ObtemVersaoSO() == Metodos.VersaoSO.WINDOWS)
                {
                    try
                    {
                        // The checkout API is started only when the scale's port is not reported
                        // busy. This keeps a second initialisation off a port that is already
                        // bound; the event is sent either way. Both the scale's own port and the
                        // base port are passed. The base port also serves as the offset used to
                        // derive the scale port.
                        if(!Funcoes.VerificaPortaTcp(RetornaPortaApiCheckoutExpert(Int32.Parse(Balanca))))
                            client64dll.PA_INIT(Balanca, RetornaPortaApiCheckoutExpert(Int32.Parse(Balanca)), PORTA_PADRAO_CHECKOUT_EXPERT);
                        // Sends one event per transaction. The scale number and store code are
                        // passed as text, and the transaction code is converted to Int64 to form
                        // the sequence number.
                        client64dll.PB_EVENT(Balanca, LojaID, DataDaTransacao, TriggerEvent, Item,
                                             Descricao, Status, PesoTara, Quantidade, Peso, Preco, PrecoTotal, Endereco,
                                             CodigoOperador, NomeOperador, NumeroSequencial, PesoMaximoON, PesoLiquido, CodigoCliente);

                    }
                    catch (Exception ex)
                    {
                        // A failure inside the native calls drops this single transaction, and is
                        // logged. The transaction was already marked as sent before it was queued.
                        LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, transacao.GetType().Name, ex.Message, CategoriaLogAplicacao.ERRO, Convert.ToInt16(transacao.LojaID));
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches conversion errors raised before the native section, such as a
                // non-numeric transaction code or an item out of Int16 range. The transaction is
                // only logged, since it has already left the queue.
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, transacao.GetType().Name, ex.Message, CategoriaLogAplicacao.ERRO, Convert.ToInt16(transacao.LojaID));
            }
        }
        

        /// <summary>
        /// Raised by a listening server when a client disconnects. It removes the handle's entry
        /// and tears down its protocols, so a handle value seen again later gets a fresh entry on
        /// its next data.
        /// </summary>
        private void OnDesconexaoClient(object sender, DadosConexaoEventArgs e)
        {
            if (tabelaProtocolo.ContainsKey(e.HandleRemetente))
            {
                if (MgvIni.GW_GeraLogDebug)
                {
                    LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, this.GetType().Name, $"Desconexão de cliente: {e.EnderecoRemetente}.", CategoriaLogAplicacao.DEBUG);
                }

                ConexoesTCP conexao;
                // TryRemove can fail when the control thread's idle sweep removed the same handle
                // first; in that case only a debug line is written.
                if (tabelaProtocolo.TryRemove(e.HandleRemetente, out conexao))
                {
                    EncerraProtocolos(conexao);
                }
                else
                {
                    if (MgvIni.GW_GeraLogDebug)
                        LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), "Não foi possível remover a conexão da tabela de protocolo.", CategoriaLogAplicacao.DEBUG);
                }
            }
        }

        /// <summary>
        /// Stops the connection and detaches this class's handlers from both protocols before
        /// disposing them, so a late event from either protocol does not reach the queue. Both
        /// protocols must be set, as tcpServer_OnChegadaDadosTCP creates them together. The shared
        /// listening server is only unlinked here, not stopped.
        /// </summary>
        private void EncerraProtocolos(ConexoesTCP conexao)
        {
            conexao.Encerra();
            conexao.ProtocoloEnvio.OnMensagemPTOLValida -= protocoloAlnolor_OnMensagemPTOLValida;
            conexao.ProtocoloEnvio.OnErroCheckSum -= protocoloAlnolor_OnErroCheckSum;
            conexao.ProtocoloEnvio.OnErroTratamentoProtocolo -= protocoloAlnolor_OnErroTratamentoProtocolo;
            conexao.ProtocoloRecebimento.OnMensagemPTOLValida -= protocoloAlnolor_OnMensagemPTOLValida;
            conexao.ProtocoloRecebimento.OnErroCheckSum -= protocoloAlnolor_OnErroCheckSum;
            conexao.ProtocoloRecebimento.OnErroTratamentoProtocolo -= protocoloAlnolor_OnErroTratamentoProtocolo;
            conexao.ProtocoloEnvio?.Dispose();
            conexao.ProtocoloRecebimento?.Dispose();
            conexao.ProtocoloEnvio = null;
            conexao.ProtocoloRecebimento = null;
            conexao.TcpServer = null;
        }

        /// <summary>
        /// Entry point for raw bytes from any listening server. The first data from a handle
        /// creates its entry: a send and a receive protocol, the sender IP and a started idle
        /// timer. Later data restarts the timer. The bytes then go to the receive protocol, which
        /// raises OnMensagemPTOLValida for each complete frame.
        /// </summary>
        private void tcpServer_OnChegadaDadosTCP(object sender, DadosProtocoloEventArgs e)
        {
            try
            {
                if (MgvIni.GW_GeraLogMsgTCP)
                {
                    LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, this.GetType().Name, "Mensagem recebida do cliente: " + e.EnderecoRemetente, CategoriaLogAplicacao.DEBUG);
                }

                if (!tabelaProtocolo.ContainsKey(e.HandleRemetente))
                {
                    ConexoesTCP conexao = new ConexoesTCP();
                    // The sending server is stored so that each handle is linked to the listener
                    // it arrived on.
                    conexao.TcpServer = sender as TCPServerAlnolor;
                    conexao.ProtocoloEnvio = InstanciaPTOL(CONSTANTES.CHAVE_CRIPTO);
                    conexao.ProtocoloRecebimento = InstanciaPTOL(CONSTANTES.CHAVE_CRIPTO);

                    conexao.IpRemetente = e.EnderecoRemetente;
                    conexao.TempoInatividade = new Stopwatch();
                    conexao.TempoInatividade.Start();

                    // The result of TryAdd is ignored. If another event added the same handle
                    // first, the lines below work on whichever entry is stored.
                    tabelaProtocolo.TryAdd(e.HandleRemetente, conexao);

                }
                else
                    tabelaProtocolo[e.HandleRemetente].TempoInatividade.Restart();

                // The handle is stamped on the receive protocol on every call, so the frames it
                // emits carry the handle that the consumer and the replies look up.
                tabelaProtocolo[e.HandleRemetente].ProtocoloRecebimento.HandleRemetente = e.HandleRemetente;

                tabelaProtocolo[e.HandleRemetente].ProtocoloRecebimento.TrataDados(e.Dado, e.EnderecoRemetente);
            }
            catch (Exception exc)
            {
                // Logged with the raw data and store argument 0, because no store has been
                // resolved at this point.
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().Name, string.Format("{0} - DADOS {1}", exc.Message, e.Dado), CategoriaLogAplicacao.ERRO, 0);
            }
        }

        /// <summary>
        /// Copies the frame's original and decoded bytes into new lists and then nulls the event's
        /// arrays, so the queued item does not reference the protocol's buffers. The queue lock is
        /// held only for the Enqueue.
        /// </summary>
        private void protocoloAlnolor_OnMensagemPTOLValida(object sender, DadosProntosPTOLEventArgs e)
        {
            DadosProtocoloTO dadosProto = new DadosProtocoloTO() { DadoOriginal = new List<byte>(e.DadoOriginal), DadoPronto = new List<byte>(e.DadoPronto), EnderecoRemetente = e.EnderecoRemetente, HandleRemetente = e.HandleRemetente, Opcode = e.Opcode, QtdBytes = e.QtdBytes };
            e.DadoOriginal = null;
            e.DadoPronto = null;
            lock (FilaMsgRecebidas)
            {
                FilaMsgRecebidas.Enqueue(dadosProto);
            }
        }

        /// <summary>
        /// Reads the server's error text only when debug logging is on. A failed read, for example
        /// when the sender is not a server, is caught and its message is logged in place of the
        /// error text.
        /// </summary>
        private void tcpServer_OnErroServer(object sender, EventArgs e)
        {
            if (MgvIni.GW_GeraLogDebug)
            {
                string erro = string.Empty;
                try
                {
                    erro = Metodos.NullAsString((sender as TCPServerAlnolor).ErroServer);
                }
                catch (Exception exc)
                {
                    erro = "Erro ao capturar erro no TCP Server. Erro: " + exc.Message;
                }
                LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, this.GetType().Name, "Erro do servidor: " + erro, CategoriaLogAplicacao.ERRO);
            }
        }

        /// <summary>
        /// Casts the sender to the base protocol type to log its remote address.
        /// </summary>
        private void protocoloAlnolor_OnErroTratamentoProtocolo(object sender, EventArgs e)
        {
            LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().Name, "Erro de protocolo: " + Metodos.NullAsString((sender as Protocolo).Remetente), CategoriaLogAplicacao.ERRO, 0);
        }

        private void protocoloAlnolor_OnErroCheckSum(object sender, ErroCheckSumEventArgs e)
        {
            LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().Name, "Erro de checksum: " + Metodos.NullAsString((sender as Protocolo).Remetente), CategoriaLogAplicacao.ERRO, 0);
        }

        /// <summary>
        /// Body of the control thread. On each pass it reloads the contingency file every fifth
        /// pass, refreshes the INI and NAT settings, reconciles stores and servers, and drops idle
        /// handles. It also sends status requests every 15 s when enabled, and once a minute runs a
        /// collection and the memory rule.
        /// </summary>
        private void ControleThread()
        {
            try
            {
                LoggerApp.GeraLogTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), "Serviço Iniciado - GerenciadorWeb", CategoriaLogAplicacao.TXT);
                if (MgvIni.Controle_TipoCargaAutomaticaRepetida != 0)
                    LoggerApp.GeraLogTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), "GerenciadorWeb - TipoCargaAutomaticaRepetida configurado para: " + MgvIni.Controle_TipoCargaAutomaticaRepetida.ToString(), CategoriaLogAplicacao.TXT);

                ultimaAtualizacaoArquivoLojas = DateTime.MinValue;

                // Alternates between 0 and 1, so each status round probes every other handle and
                // two rounds cover them all.
                int flipFlopStatus = 0;
                int contaConfigContingencia = 0;
                Stopwatch swControle = new Stopwatch();
                Stopwatch swStatus = new Stopwatch();
                swStatus.Start();
                Stopwatch swMinuto = new Stopwatch();
                swMinuto.Restart();

                swControle.Restart();

                while (threadAtiva)
                {
                    try
                    {
                        // At about five seconds per pass, reloading on every fifth pass means
                        // roughly every 25 seconds, plus the time spent in the passes themselves.
                        contaConfigContingencia++;
                        if (contaConfigContingencia >= 5)
                        {
                            //Para não ficar chamando toda hora
                            CarregaCfgContingencia();
                            contaConfigContingencia = 0;
                        }

                        MgvIni.VerificaSePrecisaRecarregar();

                        VerificaSeUtilizaCFGServidorNAT();

                        VerificaLojas();
                       
                        VerificaHandlesInativos();

                        if (MgvIni.GW_SolicitaStatusConexoesTCP)
                        {
                            if (swStatus.ElapsedMilliseconds > 15000)
                            {
                                SolicitaStatusConexoesTCP(flipFlopStatus);
                                swStatus.Restart();
                                // 1 minus the value toggles it: 0 becomes 1 and 1 becomes 0.
                                flipFlopStatus = 1- flipFlopStatus;
                            }
                        }

                        if (swMinuto.Elapsed.TotalMinutes >= 1)
                        {
                            swMinuto.Restart();
                            System.GC.Collect();

                            // When the rule fires, the loop flag is cleared and the process exits
                            // with code 0. Encerra is not called on this path, so no shutdown
                            // notices are registered.
                            if (VerificaRestart(out long memoriaEmUsoEmMB))
                            {
                                LoggerApp.GeraLogTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), $"Restart - {memoriaEmUsoEmMB} mb", CategoriaLogAplicacao.ERRO);
                                threadAtiva = false;
                                Environment.Exit(0);
                            }

                        }
                    }
                    catch (Exception exc) //Tratar os eventuais erros da thread de controle
                    {
                        // A failing pass is logged and the loop goes on with the normal wait, so
                        // one bad store or configuration read does not end the thread.
                        LoggerApp.GeraLogTXT(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), exc.ToString(), CategoriaLogAplicacao.ERRO);
                    }

                    swControle.Restart();

                    // Waits until five seconds have passed since the pass ended, checking the flag
                    // every 100 ms so that a shutdown is noticed quickly.
                    while ((swControle.ElapsedMilliseconds <= 5000) && threadAtiva)
                        Thread.Sleep(100);
                }

                // Cleared when the loop ends on its own, so EncerraThread finds nothing to abort.
                threadControle = null;
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogTXT(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), e.ToString(), CategoriaLogAplicacao.ERRO);
            }
        }

        /// <summary>
        /// Does nothing while the server is in contingency. GW_HorarioVerificarGW is read as HH:mm
        /// followed by '|' and a limit in MB, e.g. 03:30|800. The restart can happen only when the
        /// working set is at least 800 MB, the time is past 03:30 today and monitoring is active.
        /// Even then, VerificaSeDeveReiniciarGW makes the final decision for that time.
        /// </summary>
        private bool VerificaRestart(out long memoriaEmUsoEmMB)
        {
            bool reiniciar = false;
            memoriaEmUsoEmMB = default(long);

            if (!_Configuracao.ServidorEmContingencia())
            {
                
                Process processo = Process.GetCurrentProcess();

                processo.Refresh();
                // Converts bytes to megabytes with two integer divisions that truncate, e.g.
                // 838860800 bytes gives 800.
                memoriaEmUsoEmMB = processo.WorkingSet64 / 1024 / 1024;
                processo.Dispose();

                // At least five characters are needed for the hour and minute substrings. A value
                // without '|' fails at index 1 and ends in the catch, which returns false.
                if (!string.IsNullOrEmpty(MgvIni.GW_HorarioVerificarGW) && (MgvIni.GW_HorarioVerificarGW.Length >= 5))
                {
                    try
                    {
                        int maximoMemoria = Convert.ToInt32(MgvIni.GW_HorarioVerificarGW.Split(new char[] { '|' })[1]);


                        if (memoriaEmUsoEmMB >= maximoMemoria)
                        {
                            // Adds the hours from characters 0-1 and the minutes from characters
                            // 3-4 to today's midnight; character 2 is skipped as a separator.
                            DateTime horaverificar = DateTime.Now.Date.AddHours(Convert.ToInt16(MgvIni.GW_HorarioVerificarGW.Substring(0, 2))).AddMinutes(Convert.ToInt16(MgvIni.GW_HorarioVerificarGW.Substring(3, 2)));

                            if (DateTime.Now > horaverificar)
                            {
                                // The restart decision goes ahead only when the monitoring
                                // configuration loads and is marked active.
                                bool iotAtiva = false;
                                using (ConfiguracaoMonitorNegocio negIot = new ConfiguracaoMonitorNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                                {
                                    if (negIot.CarregaConfiguracaoAtualMonitor(false))
                                    {
                                        iotAtiva = negIot.Entidade.Ativo;
                                    }
                                }

                                if (iotAtiva)
                                    reiniciar = Funcoes.VerificaSeDeveReiniciarGW(horaverificar);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), exc.Message, CategoriaLogAplicacao.ERRO, 0);
                    }
                }
            }
            return reiniciar;
        }

        /// <summary>
        /// Collects the idle keys first and removes them in a second loop. A handle is idle once
        /// its stopwatch exceeds MAX_TEMPO_INATIVIDADE_HANDLE_MIN, e.g. one last heard 5 min 1 s
        /// ago. An entry without a stopwatch is never removed here.
        /// </summary>
        private void VerificaHandlesInativos()
        {
            List<int> remover = new List<int>();
            if (tabelaProtocolo != null)
            {
                foreach (KeyValuePair<int, ConexoesTCP> item in tabelaProtocolo)
                {
                    if ((item.Value.TempoInatividade != null) && (item.Value.TempoInatividade.Elapsed.TotalMinutes > MAX_TEMPO_INATIVIDADE_HANDLE_MIN))
                        remover.Add(item.Key);
                }

                foreach (int key in remover)
                {
                    try
                    {
                        ConexoesTCP conexao;
                        // TryRemove can fail when OnDesconexaoClient removed the same handle
                        // between the two loops.
                        if (tabelaProtocolo.TryRemove(key, out conexao))
                        {
                            EncerraProtocolos(conexao);
                        }
                        else
                        {
                            if (MgvIni.GW_GeraLogDebug)
                            {
                                LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), "Não foi possível remover a conexão da tabela de protocolo.", CategoriaLogAplicacao.DEBUG);
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Retorna o código da loja no caso da loja no caso de balanças modo local ou 0 se balanças do modo central
        /// </summary>
        /// <returns></returns>
        public int CodigoLojaOuGlobal() => LojaController.CodigoLojaOuGlobal();

        /// <summary>
        /// Instancia o protocolo alnolor e o configura
        /// </summary>
        /// <param name="chave"></param>
        /// <returns></returns>
        private PTOL InstanciaPTOL(string chave)
        {
            // Sets the key and opcode width, leaves encryption and binary payload off, and takes
            // the thread-ending behaviour from the INI file. The instance is returned already
            // wired to this class's handlers.
            PTOL protocolo = new PTOL();

            protocolo.Chave = chave;
            protocolo.ComCriptografia = false;
            protocolo.NumBytesOpCode = CONSTANTES.TAM_OPCODE;
            protocolo.PossuiDadosBinarios = false;
            protocolo.FinalizaThreadQuandoFilaZerar = MgvIni.GW_FinalizaThreadProtocoloQuandoFilaZerar;
            // Each handler is removed before it is added, so the instance never holds it twice.
            protocolo.OnMensagemPTOLValida -= protocoloAlnolor_OnMensagemPTOLValida;
            protocolo.OnMensagemPTOLValida += protocoloAlnolor_OnMensagemPTOLValida;
            protocolo.OnErroCheckSum -= protocoloAlnolor_OnErroCheckSum;
            protocolo.OnErroCheckSum += protocoloAlnolor_OnErroCheckSum;
            protocolo.OnErroTratamentoProtocolo -= protocoloAlnolor_OnErroTratamentoProtocolo;
            protocolo.OnErroTratamentoProtocolo += protocoloAlnolor_OnErroTratamentoProtocolo;

            return protocolo;
        }

        /// <summary>
        /// Faz a inicialização do servidor TCP na porta da loja (inclusive faz a abertura da porta)
        /// </summary>
        /// <param name="porta"></param>
        /// <param name="chave"></param>
        /// <returns></returns>
        private ConexoesTCP FazInicializacaoServerAlnolor(int porta, string chave)
        {
            // Opens the firewall port, configures a new server's timeouts and closed-connection
            // checks from constants and INI settings, wires this class's handlers and starts
            // listening. Any exception returns null, so VerificaSeInicializaServidorTCP adds
            // nothing and a later control pass tries the port again.
            try
            {
                ConexoesTCP conexao = new ConexoesTCP();
                conexao.Ativo = true;
                Funcoes.AdicionaPortaAoFirewall("Comunicação TCP MGV6", porta);

                conexao.TcpServer = new TCPServerAlnolor();
                conexao.TcpServer.UtilizaTimeoutCliente = true;   //Versao anterior foi false
                conexao.TcpServer.UtilizaVerificaoConexoesFechadas = false; // Removido por criar instabilidade no numero de Threads
                conexao.TcpServer.VerificaConexoesFechadasEmIntervalos = true;
                conexao.TcpServer.UtilizaDelayParaVerificarConexoesFechadas = false;
                conexao.TcpServer.MetodoDeEncerramentoClientTCP = 2;
                conexao.TcpServer.TimeOutEmMsParaVerificarConexoesFechadas = CONSTANTES.TIMEOUT_VERIFICAR_CX_FECHADAS;
                conexao.TcpServer.TimeOutParaDesconectarCliente = CONSTANTES.TIMEOUT_DESCONECTAR_BALANCAS;
                conexao.TcpServer.TimeoutCliente = CONSTANTES.TIMEOUT_DESCONECTAR_BALANCAS;
                conexao.TcpServer.AguardaClientesEncerrarem = false;
                conexao.TcpServer.EstabelecimentoDeClientsSincrono = MgvIni.GW_EstabelecimentoDeClientsSincrono;
                conexao.TcpServer.VerificarConexoesFechadasEmBackGround = MgvIni.GW_VerificarConexoesFechadasEmBackGround;
                conexao.TcpServer.RespeitaFlagServerTransmitindo = MgvIni.GW_RespeitaFlagServerTransmitindo;
                conexao.TcpServer.ForcaAbortNoEncerramentoDosClients = MgvIni.GW_UtilizaAbortParaFinalizarThreads;
                conexao.TcpServer.ForcaJoinNoEncerramentoDosClients = MgvIni.GW_UtilizaJoinParaFinalizarThreads; //Adicionado devido o V-Link
                // NAT mode forces repeated IPs to be allowed; otherwise the INI setting decides.
                // The flag is read only when a server is created, so an existing server keeps its
                // setting until it is recreated.
                if (utilizaCFGServidorNAT)
                    conexao.TcpServer.PermiteAdicionarIpRepetido = true;
                else
                    conexao.TcpServer.PermiteAdicionarIpRepetido = MgvIni.GW_PermiteIpsRepetidosNoServerTCP;
                conexao.TcpServer.OnChegadaDadosTCP -= tcpServer_OnChegadaDadosTCP;
                conexao.TcpServer.OnChegadaDadosTCP += tcpServer_OnChegadaDadosTCP;
                conexao.TcpServer.OnErroServer -= tcpServer_OnErroServer;
                conexao.TcpServer.OnErroServer += tcpServer_OnErroServer;
                conexao.TcpServer.OnDesconexaoClient -= OnDesconexaoClient;
                conexao.TcpServer.OnDesconexaoClient += OnDesconexaoClient;
                conexao.TcpServer.onServidorEmAtividade -= tcpServer_onServidorEmAtividade;
                conexao.TcpServer.onServidorEmAtividade += tcpServer_onServidorEmAtividade;
                conexao.TcpServer.UsePing = false;
                conexao.TcpServer.Inicializa(porta);

                if (MgvIni.GW_GeraLogDebug)
                {
                    LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, GetType().ToString(), "Servidor GerenciadorWeb iniciado com sucesso na porta " + porta.ToString(), CategoriaLogAplicacao.DEBUG);
                }

                return conexao;
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), e.Message, CategoriaLogAplicacao.ERRO, 0);
                return null;
            }
        }

        /// <summary>
        /// Debug trace of the server's activity event. Arg1 and Arg2 are written as the start time
        /// and the seconds, as the message labels them.
        /// </summary>
        private void tcpServer_onServidorEmAtividade(object sender, EventoPadrao e)
        {
            if (MgvIni.GW_GeraLogDebug)
            {
                LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, this.GetType().Name, "Servidor TCP em atividade desde: " + e.Arg1 + ". Tempo em segundos: " + e.Arg2, CategoriaLogAplicacao.DEBUG);
            }
        }

        /// <summary>
        /// Considerando loja central fecha todas as conexões TCP usadas pelas menores
        /// </summary>
        private void FecharTodasConexoesTCP()
        {
            // Stops every server, detaches its handlers and disposes it. Errors are swallowed per
            // server so one failure does not leave the rest open. Afterwards the list is cleared
            // and set to null, which is why Encerra calls this only after the threads that walk it
            // have been stopped.
            foreach (ConexoesTCP conexao in listaConexoesTCP)
            {
                try
                {
                    conexao.TcpServer.Para();
                    conexao.TcpServer.OnChegadaDadosTCP -= tcpServer_OnChegadaDadosTCP;
                    conexao.TcpServer.OnErroServer -= tcpServer_OnErroServer;
                    conexao.TcpServer.OnDesconexaoClient -= OnDesconexaoClient;
                    conexao.TcpServer.onServidorEmAtividade -= tcpServer_onServidorEmAtividade;
                    conexao.TcpServer.Dispose();
                }
                catch { }
            }

            listaConexoesTCP?.Clear();
            listaConexoesTCP = null;
        }

        /// <summary>
        /// Faz a inicialização de todos os Servidores TCP
        /// </summary>
        private void InicializaServidoresTCP()
        {
            // Mark-and-sweep: all servers are first marked inactive, each port still needed is
            // re-marked or opened, and the finally block stops whatever stayed inactive. For
            // example, with 9000 and 9001 open and stores now needing only 9001, 9000 is stopped.
            // After an exception, servers not yet re-marked are also stopped.
            MarcaConexoesTCPParaEncerrar();

            try
            {
                // Only an initial value; RetornaIPPortaServidor overwrites it for each store.
                int porta = 9000;

                //Se utiliza CFG Central inicializa com as configurações gerais do sistema
                if (CfgSistemaCached != null && CfgSistemaCached.UtilizaCfgServidoresCentralizada)
                {
                    // With centralized configuration, a single port serves all stores, so the
                    // store list is not walked.
                    VerificaSeInicializaServidorTCP(CfgSistemaCached.PortaGerenciadorWeb);

                }
                else
                {
                    //loop através da lista de lojas fazendo a inicialização dos servidores
                    //IP da Loja tem que existir na placa de rede do GerenciadorWeb
                    //Porta 9000 pode ser definida em lojas .ini PortaComBalEth =
                    List<LojaTO> copiaListaLojas = new List<LojaTO>(listaLojas);

                    // Walks a copy of the store list. Stores configured with the same port share
                    // one server, because VerificaSeInicializaServidorTCP reuses an existing
                    // server for that port.
                    foreach (LojaTO loja in copiaListaLojas)
                    {
                        // RetornaIPPortaServidor falls back to port 9000 when the store's
                        // configuration has no IP or cannot be read.
                        RetornaIPPortaServidor(loja.CodigoInt, out porta);
                        VerificaSeInicializaServidorTCP(porta);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), $"{e.Message}\r\nDetalhes: {e.StackTrace}", CategoriaLogAplicacao.ERRO, 0);

                // Pauses one second after a failure, before the sweep in finally runs.
                Thread.Sleep(1000);
            }
            finally
            {
                EncerraConexoesTCP();
            }
        }

        /// <summary>
        /// Verifica se já existe alguma conexão com a porta selecionada, se não existe é inicializado um 
        /// servidor TCP com a porta selecionada e adicionado na lista de conexões
        /// </summary>
        /// <param name="porta">Porta a ser verificada</param>
        private void VerificaSeInicializaServidorTCP(int porta)
        {
            // A server that already exists is only re-marked active so the sweep keeps it. A
            // failed start returns null and nothing is added.
            ConexoesTCP conexao = EncontraConexaoTCP(porta);

            if (conexao == null)
            {
                conexao = FazInicializacaoServerAlnolor(porta, string.Empty);
                if (conexao != null)
                    listaConexoesTCP.Add(conexao);
            }
            else
            {
                conexao.Ativo = true;
            }
        }

        /// <summary>
        /// Método que marca para encerramento todas as conexões TCP
        /// </summary>
        private void MarcaConexoesTCPParaEncerrar()
        {
            // Expects listaConexoesTCP to be set: it is null before Inicializa and after
            // FecharTodasConexoesTCP.
            foreach (ConexoesTCP conexao in listaConexoesTCP)
                conexao.Ativo = false;
        }

        /// <summary>
        /// Método que encerra apenas as conexões com o Ativo igual a false
        /// </summary>
        private void EncerraConexoesTCP()
        {
            // Stops only the servers left inactive. Handlers are not detached here, and their
            // handles stay in tabelaProtocolo until a disconnect or the idle sweep removes them.
            foreach (ConexoesTCP conexao in listaConexoesTCP)
            {
                if (conexao.Ativo == false)
                {
                    conexao.TcpServer.Para();
                }
            }
            // Stopped servers leave the list, so a later pass that needs the port listens on it again.
            listaConexoesTCP.RemoveAll(conexao => !conexao.Ativo);
        }

        /// <summary>
        /// Método que procura na lista de conexões existentes pela porta passada
        /// </summary>
        /// <param name="porta">Porta a ser procurada na lista de conexões</param>
        /// <returns></returns>
        private ConexoesTCP EncontraConexaoTCP(int porta)
        {
            // Linear search by port. The list holds one server per port, because
            // VerificaSeInicializaServidorTCP adds one only when none matches.
            foreach (ConexoesTCP conexao in listaConexoesTCP)
            {
                if (conexao.TcpServer.Porta == porta)
                {
                    return conexao;
                }
            }

            return null;
        }

        /// <summary>
        /// Envia solicitação de Status aos Clientes que,
        /// - Esgotaram seu Timeout.
        /// - Conexões que estejam no estado ESTABILISHED do TCP seguindo o pseudo padrão.
        /// </summary>
        /// <param name="vez"></param>
        private void SolicitaStatusConexoesTCP(int vez)
        {
            // Skipped in contingency or when no handles exist. The OS table of active TCP
            // connections is read once and a snapshot of the handle keys is walked. A handle is
            // probed only if it still exists, has resolved store data, sits at the chosen parity
            // position and its client is reported connected. With vez 1 the 1st and 3rd live
            // handles qualify; with vez 0 the 2nd and 4th.
            try
            {
                if (!_Configuracao.ServidorEmContingencia() && tabelaProtocolo.Count > 0)
                {
                    IPGlobalProperties iPGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                    List<TcpConnectionInformation> connections = new List<TcpConnectionInformation>(iPGlobalProperties.GetActiveTcpConnections());
                    // The copy fixes the key set for the loop while other threads add or remove
                    // handles; each key is checked again against the live table before use.
                    ConcurrentDictionary<int, ConexoesTCP> copiaTabela = new ConcurrentDictionary<int, ConexoesTCP>(tabelaProtocolo);
                    int contador = 1;
                    DadosLojaEBalanca dadosLojaBalanca = null;
                    foreach (int key in copiaTabela.Keys)
                    {
                        if (tabelaProtocolo.ContainsKey(key))
                        {
                            dadosLojaBalanca = tabelaProtocolo[key].DadosLoja;
                            if (((contador % 2) == vez) && (dadosLojaBalanca != null))
                            {
                                if (tabelaProtocolo[key].TcpServer.VerificaClienteConectado(key, connections))
                                {
                                    // The request uses sequence text "0" and an empty log payload,
                                    // and is addressed to the scale IP held in the handle's store
                                    // data.
                                    EnviaMensagemTCP("0", dadosLojaBalanca.balancaIP, key, OpcodeRespostaGerenciadorWebEnum.SOLICITA_STATUS, dadosLojaBalanca, string.Empty);
                                }
                            }

                            contador++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), e.Message, CategoriaLogAplicacao.ERRO, 0);
                Thread.Sleep(500);
            }
        }

        #region Verifica lojas do registry e da base de dados
        /// <summary>
        /// Salva o código da loja no painel de controle
        /// </summary>
        /// <param name="cfg"></param>
        private void SalvaCfgPainelControle(CfgPainelControleNegocioTO cfg, int codigoLoja)
        {
            // The current configuration is loaded first and then replaced with cfg, so Salva runs
            // on a business object that has already been loaded.
            using (CfgPainelControleNegocio cfgNegocio = new CfgPainelControleNegocio(codigoLoja))
            {
                cfgNegocio.CarregaConfiguracaoAtual();
                cfgNegocio.cfgPainelControleNegocioTO = cfg;

                cfgNegocio.Salva();
            }
        }

        /// <summary>
        /// Verifica a lista de lojas que estão configuradas no registry/arquivo de lojas
        /// este método também inicializa os servidores TCP
        /// </summary>
        private void VerificaLojas()
        {
            // In contingency it clears the stores, stops every server and shuts the IoT connector.
            // Otherwise it checks the database version hourly in central mode, decides whether
            // this machine sends IoT messages, and reloads the store file when it is newer. Each
            // store with a valid connection gets one-time startup work, joins listaLojas if its
            // server IP is local, and has pending checkout transactions queued.
            try
            {
                if (_Configuracao.ServidorEmContingencia())
                {
                    lojaCentral = null;
                    listaLojas.Clear();
                    // Marking every server inactive and then sweeping stops all listening servers.
                    MarcaConexoesTCPParaEncerrar();
                    EncerraConexoesTCP();
                    ConectorIoT.Objeto.Encerra();
                }
                else
                {
                    if (InformacoesMGV.LojaCentral != null && InformacoesMGV.ModoCentral)
                    {
                        // Runs at most once an hour. The time is saved only after the connection
                        // validates, so a failed validation is retried on the next pass.
                        if (DateTime.Now.Subtract(dataUltimoTesteDeVersao).TotalMinutes > 60)
                        {
                            if (Validador.ValidaConexao(false, InformacoesMGV.LojaCentral.StringConexaoSenhaDesmascarada))
                            {
                                dataUltimoTesteDeVersao = DateTime.Now;
                                string detectou = Funcoes.DetectaVersaoBancoDiferenteDaApp();
                                if (detectou != string.Empty)
                                    LoggerApp.GeraLogBD(string.Empty, string.Empty, detectou, CategoriaLogAplicacao.TXT, 0);
                            }
                        }
                    }

                    using (ConfiguracaoMonitorNegocio negIot = new ConfiguracaoMonitorNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                    {
                        bool responsavelIot = false;

                        if (negIot.CarregaConfiguracaoAtualMonitor(false))
                        {
                            if (!string.IsNullOrEmpty(negIot.Entidade.ComputadorResponsavelIoT))
                            {
                                // The responsible computer is compared, after trimming, with this
                                // machine's addresses. Only that machine starts the IoT connector;
                                // all others stop theirs.
                                responsavelIot = EnderecosIPCached.Contains(negIot.Entidade.ComputadorResponsavelIoT.Trim());
                            }
                        }

                        if (responsavelIot)
                        {
                            ConectorIoT.Objeto.ConfiguraUrls();
                            ConectorIoT.Objeto.ResponsavelPorEnviarMensagensIoT = true;
                            ConectorIoT.Objeto.Inicializa();
                        }
                        else
                        {
                            ConectorIoT.Objeto.ResponsavelPorEnviarMensagensIoT = false;
                            ConectorIoT.Objeto.Encerra();
                        }
                    }

                    DateTime arqLojas = LojaNegocio.DataHoraUltimaAtualizacaoArqLojas();

                    // CompareTo below zero means the file is newer than the last load, so MinValue
                    // set at startup or after a failure always triggers a reload.
                    if (ultimaAtualizacaoArquivoLojas.CompareTo(arqLojas) < 0)
                    {
                        // Clearing listaLojas lets the loop below rebuild it from the reloaded
                        // store list.
                        listaLojas.Clear();
                        ultimaAtualizacaoArquivoLojas = arqLojas;
                        lstLojas = LojaNegocio.RetornaListaSomenteLojas();
                        lojaCentral = LojaNegocio.RetornaDadosCentral();
                        LojaNegocio.ObtemLojasConfiguradas();
                    }
                    // The Windows language is saved at most once per pass, on the first store
                    // newly added to listaLojas.
                    bool idiomaWindowsSalvo = false;
                    foreach (LojaTO loja in lstLojas)
                    {
                        if (Validador.ValidaConexao(false,loja.StringConexaoSenhaDesmascarada))
                        {
                            // Refreshes the global sync flag once for each store whose connection
                            // validates; the flag only changes in store mode.
                            CarregaSincronizacaoGlobal();

                            // Runs on the first valid pass for a store: registers the startup
                            // notice, clears operator-scale links and fills an empty server IP
                            // with this machine's first address. The key added to htLojasLog stops
                            // this block from repeating and later drives the shutdown notice.
                            if (!htLojasLog.ContainsKey(loja.CodigoInt))
                            {
                                using (AutoManagerMessageNegocio neg = new AutoManagerMessageNegocio(loja.CodigoInt))
                                {
                                    neg.RegistraInformativaSoftware(InformativaEnum.AppAutoinicio, AppsMGV6Enum.GERENCIADORWEB, loja.CodigoInt, string.Empty);
                                }
                                htLojasLog.Add(loja.CodigoInt, true);

                                using (OperadorNegocio neg = new OperadorNegocio(loja.CodigoInt))
                                {
                                    neg.LimpaBalancasOperadores();
                                }

                                #region para versões más
                                using (CfgPainelControleNegocio cfgPainelNeg = new CfgPainelControleNegocio(loja.CodigoInt))
                                {
                                    CfgPainelControleNegocioTO cfgPainel = cfgPainelNeg.CarregaConfiguracaoAtual();
                                    // The server IP is filled only when it is empty after trimming
                                    // and at least one local address is known.
                                    if (string.IsNullOrEmpty(cfgPainel.EndIpComGerencWeb?.Trim()) && EnderecosIPCached.Count > 0)
                                    {
                                        cfgPainel.EndIpComGerencWeb = EnderecosIPCached[0];
                                        SalvaCfgPainelControle(cfgPainel, loja.CodigoInt);
                                    }
                                }
                                #endregion
                            }

                            int porta;
                            string enderecoIP_Tcpserver = RetornaIPPortaServidor(loja.CodigoInt, out porta);

                            // The store's server IP comes back upper-cased from
                            // RetornaIPPortaServidor and is compared exactly with the entries of
                            // the local address list.
                            bool ipServidorDestaMaquina = EnderecosIPCached.Contains(enderecoIP_Tcpserver);

                            // Prevents a duplicate entry when the list was not cleared because the
                            // file did not change.
                            bool jaEstaNaLista = listaLojas.Find(obj => obj.CodigoInt == loja.CodigoInt) != null;
                            if (ipServidorDestaMaquina && !jaEstaNaLista)
                            {
                                listaLojas.Add(loja);
                                if (!idiomaWindowsSalvo)
                                {
                                    using (ConfiguracaoSistemaNegocio negoCfgSist = new ConfiguracaoSistemaNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
                                    {
                                        negoCfgSist.CarregaConfiguracaoAtual();
                                        negoCfgSist.IdiomaWindows = CultureInfo.InstalledUICulture.Name;
                                        negoCfgSist.Salva();
                                        idiomaWindowsSalvo = true;
                                    }
                                }
                            }

                            // Runs for every store whose connection validates, whether or not its
                            // server IP belongs to this machine.
                            VerificaTransacoesPendentesCheckOutExpert(loja.CodigoInt);
                        }
                        else
                        {
                            // An unreachable store forces a full reload on the next pass and adds
                            // a one-second pause, so each unreachable store lengthens the pass.
                            ultimaAtualizacaoArquivoLojas = DateTime.MinValue;
                            Thread.Sleep(1000);
                        }
                    }
                    // Runs after the store list is updated, so the servers match the stores that
                    // were just added.
                    InicializaServidoresTCP();
                }
            }
            catch (Exception ex)
            {
                // Any failure forces the store file to be reloaded on the next pass.
                ultimaAtualizacaoArquivoLojas = DateTime.MinValue;

                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, 0);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Returns the upper-cased server IP and sets its port, taken from the central system
        /// configuration when that is enabled, otherwise from the store's panel configuration. If
        /// the panel configuration or its IP is missing, or the read throws, the result is an empty
        /// string and port 9000.
        /// </summary>
        private string RetornaIPPortaServidor(int codigoLoja, out int porta)
        {
            string retorno = string.Empty;
            porta = 9000;
            try
            {
                if (CfgSistemaCached != null && CfgSistemaCached.UtilizaCfgServidoresCentralizada)
                {
                    retorno = CfgSistemaCached.IPGerenciadorWeb.ToUpper();
                    porta = CfgSistemaCached.PortaGerenciadorWeb;
                }
                else
                {
                    using (CfgPainelControleNegocio cfgPainelNeg = new CfgPainelControleNegocio(codigoLoja))
                    {
                        CfgPainelControleNegocioTO cfgPainel = cfgPainelNeg.CarregaConfiguracaoAtual();
                        if (cfgPainel != null && cfgPainel.EndIpComGerencWeb != null)
                        {
                            retorno = cfgPainel.EndIpComGerencWeb.ToUpper();
                            porta = cfgPainel.PortaComBalEth;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, 0);
            }
            return retorno;
        }

        /// <summary>
        /// Essa cfg diz que o gw está atendendo as mensagens no modo NAT.
        /// </summary>
        private void VerificaSeUtilizaCFGServidorNAT()
        {
            // Only central mode refreshes the flag; in store mode it keeps its current value,
            // which starts as false. NAT mode holds when the policy's algorithm is the NAT AES key
            // type.
            if (InformacoesMGV.ModoCentral)
            {
                using (PoliticaSegurancaNegocio neg = new PoliticaSegurancaNegocio(-1))
                {
                    var cfg = neg.CarregaPoliticaSegurancaAtual();
                    utilizaCFGServidorNAT = cfg.AlgoritimoCriptografia == TipoCriptografiaEnum.Chave_Aes_Nat;
                }
            }
        }
        #endregion

        #region verifica Dados Balanca e Loja
        /// <summary>
        /// Retorna os dados da loja (código e nome) e da balança (código) através do IP do remetente (balança) de uma loja  modo central
        /// </summary>
        /// <param name="handleRemetente">Handle de comunicação TCP</param>
        /// <param name="ip">Ip da balança</param>
        /// <returns></returns>
        DadosLojaEBalanca EncontraLojaPorIP(int handleRemetente, string ip)
        {
            // Resolves a sender IP to store and scale data with a five-minute cache. A fresh hit
            // is returned, with its program load number refreshed unless global sync is on. A
            // missing or stale entry is looked up again under the hashtable lock. A null result is
            // not cached, so each message from an unknown IP repeats the lookup.
            try
            {
                if (htBalancasELojas == null)
                    htBalancasELojas = new Hashtable();

                // Example: an entry with vigencia 10:00 is reused until just before 10:05 and
                // looked up again from then on.
                if ((htBalancasELojas.ContainsKey(ip)) && (DateTime.Now.Subtract((htBalancasELojas[ip] as DadosLojaEBalanca).vigencia).TotalMinutes < 5))
                {
                    DadosLojaEBalanca dadosEmCache = htBalancasELojas[ip] as DadosLojaEBalanca;
                    if (!ModoSincronizacaoGlobalHabilitado)
                    {
                        using (BalancaNegocio neg = new BalancaNegocio(dadosEmCache.loja.CodigoInt))
                        {
                            dadosEmCache.numeroCargaPrograma = neg.SelecionaNumeroCargaProgramaPorBalanca(dadosEmCache.codigoBalanca);
                        }

                    }
                    return dadosEmCache;
                }
                else //Se balança fora do Hash
                {
                    lock (htBalancasELojas)
                    {
                        if (htBalancasELojas.ContainsKey(ip))
                            htBalancasELojas.Remove(ip);

                        DadosLojaEBalanca dados = GerenciadorWebNegocio.EncontraBalancaPorIP(ip, !ModoSincronizacaoGlobalHabilitado);
                        if (dados != null)
                        {
                            htBalancasELojas.Add(ip, dados);
                            return dados;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, 0);
            }

            return null;
        }

        /// <summary>
        /// Procura sevidor no tabela de protocolos, se não encontrar verifica o IP do servidor na tabela de lojas.
        /// </summary>
        /// <param name="handleRemetente"></param>
        /// <param name="ipServidor"></param>
        /// <param name="codigoBalanca"></param>
        /// <returns></returns>
        DadosLojaEBalanca EncontraLojaPorIPServidor(int handleRemetente, string ipServidor, int codigoBalanca)
        {
            // Fallback used when the sender IP gave no store. It first reuses store data already
            // attached to the handle. Otherwise it normalizes the server IP, finds the local store
            // with that IP, and accepts the scale only if its code parses above zero. A match is
            // attached to the handle; a miss is logged. A normalization error is logged and
            // rethrown.
            if (tabelaProtocolo.ContainsKey(handleRemetente) && tabelaProtocolo[handleRemetente].DadosLoja != null)
            {
                return tabelaProtocolo[handleRemetente].DadosLoja;
            }
            else
            {
                try
                {
                    ipServidor = Funcoes.CorrigeIP(ipServidor);
                }
                catch (Exception ex)
                {
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), "Ip servidor: " + ipServidor + " - " + ex.Message, CategoriaLogAplicacao.ERRO, 0);
                    throw;
                }

                DadosLojaEBalanca dLojaEBalanca = null;
                // Stores with a blank IP are skipped, and both sides go through CorrigeIP before
                // being compared.
                LojaTO loja = listaLojas.Find(obj => obj.EnderecoIP.Trim().Length > 0 && Funcoes.CorrigeIP(obj.EnderecoIP) == ipServidor);

                if (loja != null)
                {
                    using (BalancaNegocio neg = new BalancaNegocio(loja.CodigoInt))
                    {
                        BalancaTO balanca = neg.SelecionaPorCodigo(codigoBalanca, false);

                        // Convert.ToInt16 throws for a non-numeric code or one above 32767; a zero
                        // code counts as not found.
                        if ((balanca != null) && balanca.Codigo.Length != 0 && Convert.ToInt16(balanca.Codigo) > 0)
                        {
                            dLojaEBalanca = new DadosLojaEBalanca();
                            dLojaEBalanca.codigoBalanca = codigoBalanca;
                            dLojaEBalanca.loja = loja;
                            dLojaEBalanca.numeroCargaPrograma = balanca.NumeroCargaPrograma;
                            // Attaching the result to the handle means later messages on that
                            // handle return at the first check above without another database
                            // lookup.
                            dLojaEBalanca.vigencia = DateTime.Now; //Unico campo que armazena o horário que foi determinada a loja que a mensagem pertence.
                            dLojaEBalanca.CodigoTipoBalanca = balanca.CodTipoBalanca;

                            if (tabelaProtocolo.ContainsKey(handleRemetente))
                            {
                                tabelaProtocolo[handleRemetente].DadosLoja = dLojaEBalanca;
                            }
                        }
                    }
                }
                if (dLojaEBalanca == null)
                {
                    string strMsg = "Não foi possível determinar a loja da Balança de código: " + codigoBalanca + " - IP do servidor: " + ipServidor;
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().Name, strMsg, CategoriaLogAplicacao.ERRO, CodigoLojaOuGlobal());
                }
                return dLojaEBalanca;
            }
        }
        #endregion

        #region Inicialização, processar e encerramento
        /// <summary>
        /// Método chamado para inicialização do controller
        /// </summary>
        public void Inicializa()
        {
            // Must run before anything else: it creates the handle table, the server list and the
            // queue, and loads the contingency settings that the threads read at once. The control
            // thread is a foreground thread; the consumer and checkout threads are background
            // threads.
            try
            {
                InformacoesMGV.VerificaSeEModoCentral();
                LojaNegocio.ObtemLojasConfiguradas();

                listaConexoesTCP = new List<ConexoesTCP>();
                tabelaProtocolo = new ConcurrentDictionary<int, ConexoesTCP>();

                // The queue is replaced before the consumer thread starts locking on it.
                FilaMsgRecebidas = new Queue<DadosProtocoloTO>();
                CarregaCfgContingencia();

                threadAtiva = true;
                threadControle = new Thread(ControleThread);
                threadControle.Name = "threadGerenciadorWebController";
                threadControle.Start();

                threadRecebeMsgAtiva = true;
                threadRecebeMsg = new Thread(ProcessaMsgsRecebidas);
                threadRecebeMsg.Name = "threadGerenciadorWebProcessaMsgs";
                threadRecebeMsg.IsBackground = true;
                threadRecebeMsg.Start();

                // The checkout worker loops on threadAtiva, so it stops together with the control
                // loop.
                threadlogCheckoutExpert = new Thread(ProcessaFilaCheckoutExpert);
                threadlogCheckoutExpert.Name = "threadlogCheckoutExpert";
                threadlogCheckoutExpert.IsBackground = true;
                threadlogCheckoutExpert.Start();

            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, 0);
            }
        }

        /// <summary>
        /// Carrega o contingencia.cfg
        /// </summary>
        private void CarregaCfgContingencia()
        {
            // Builds a new settings object from the common data folder on each call; the control
            // loop calls this every fifth pass.
            string caminhoConfiguracao = InfoProduto.AreaSalvacaoDadosComum();
            _Configuracao = new ConfiguracaoContingencia(caminhoConfiguracao);
        }

        private void CarregaSincronizacaoGlobal()
        {
            // Sets the shared static flag that ModoSincronizacaoGlobalHabilitado reads; outside
            // store mode the flag is left unchanged.
            if (InformacoesMGV.ModoLoja)
            {
                LojaController.ModoSincronizacaoGlobalHabilitado = ConfiguracaoSistemaNegocio.SincronizacaoGlobalAtiva();
            }
        }

        /// <summary>
        /// Encerra todas as conexões e threads em execução
        /// </summary>
        public void Encerra()
        {
            // Order matters. The queue is emptied and the loop flags cleared so no new work
            // starts, then store controllers close. Every message controller is notified before
            // any protocol is disposed, and threads are aborted after a one-second grace. Servers
            // close and the singleton resets last, and the finally block registers the shutdown
            // notices.
            try
            {
                lock (FilaMsgRecebidas)
                {
                    FilaMsgRecebidas.Clear();
                }
                
                threadAtiva = false;
                threadRecebeMsgAtiva = false;

                try
                {
                    LojaController.EncerraTodas();


                    // Notification runs as its own loop, so every controller hears of the shutdown
                    // before any protocol is torn down.
                    foreach (KeyValuePair<int, ConexoesTCP> item in tabelaProtocolo)
                    {
                        try
                        {
                            if (item.Value.MsgController != null)
                                item.Value.MsgController.NotificaEncerramento();
                        }
                        catch (Exception ex)
                        {
                            LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, 0);
                        }
                    }


                    foreach (KeyValuePair<int, ConexoesTCP> item in tabelaProtocolo)
                    {
                        try
                        {
                            EncerraProtocolos(item.Value);
                        }
                        catch (Exception ex)
                        {
                            LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, 0);
                        }
                    }
                    tabelaProtocolo.Clear();
                }
                catch (Exception ex)
                {
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, 0);
                }
                // The loops sleep briefly between checks, so this second gives them time to see
                // their cleared flags and exit before Abort is tried.
                Thread.Sleep(1000);
                EncerraThread(threadControle);
                EncerraThread(threadRecebeMsg);
                EncerraThread(threadlogCheckoutExpert);
                ConectorIoT.Objeto.Encerra();

                FecharTodasConexoesTCP();

                threadControle = null;
                threadRecebeMsg = null;
                threadlogCheckoutExpert = null;
                // The next read of Instancia builds a new controller.
                _Instancia = null;
                GC.Collect();
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), e.Message, CategoriaLogAplicacao.ERRO, 0);
            }
            finally
            {
                try
                {
                    EnviaLogEncerramento();
                }
                catch { }
            }
        }

        private void EncerraThread(Thread thread)
        {
            // Aborts only a thread that is still referenced. Loops that ended on their own have
            // already set their field to null and are skipped here. Errors from Abort are ignored.
            try
            {
                if (thread != null)
                    thread.Abort();
            }
            catch { }
        }

        private void EnviaLogEncerramento()
        {
            // Registers the shutdown notice for each store in htLojasLog and then clears it, so a
            // second call sends nothing. An exception ends the loop before Clear, and Encerra
            // swallows it.
            foreach (int lojaId in htLojasLog.Keys)
            {
                using (AutoManagerMessageNegocio neg = new AutoManagerMessageNegocio(lojaId))
                {
                    neg.RegistraInformativaSoftware(InformativaEnum.AppDesligado, AppsMGV6Enum.GERENCIADORWEB, lojaId, string.Empty);
                }
            }
            htLojasLog.Clear();
        }

        /// <summary>
        /// Método da thread que realiza o tratamento das mensagens na fila
        /// </summary>
        private void ProcessaMsgsRecebidas()
        {
            // Consumer loop, taking one message per iteration. Unless NAT mode is on, it resolves
            // store data from the sender IP, attaches it to the handle if the handle has none, and
            // drops the message with a throttled log when nothing resolves. Resolved messages are
            // logged when enabled and routed by opcode. It sleeps 1 ms after a message and 5 ms
            // when the queue is empty.
            bool encontrouLoja = false;
            while (threadRecebeMsgAtiva)
            {
                try
                {
                    encontrouLoja = false;

                    if (FilaMsgRecebidas.Count > 0)
                    {
                        LogaFilaGrande();

                        DadosProtocoloTO msgCompleta;
                        DadosLojaEBalanca dados = null;

                        lock (FilaMsgRecebidas)
                        {
                            msgCompleta = FilaMsgRecebidas.Dequeue();
                        }

                        // In NAT mode messages go on with null store data. The Trata methods that
                        // parse a scale code then find the store by scale code and server IP
                        // instead.
                        if (!utilizaCFGServidorNAT)
                        {
                            dados = EncontraLojaPorIP(msgCompleta.HandleRemetente, msgCompleta.EnderecoRemetente);

                            // Fills only an empty slot, so data already attached by
                            // EncontraLojaPorIPServidor is kept.
                            if (tabelaProtocolo.ContainsKey(msgCompleta.HandleRemetente) && (tabelaProtocolo[msgCompleta.HandleRemetente].DadosLoja == null))
                                tabelaProtocolo[msgCompleta.HandleRemetente].DadosLoja = dados;

                            encontrouLoja = dados != null;

                            if (!encontrouLoja)
                            {
                                GeraLogBalancaNaoLocalizada(msgCompleta.EnderecoRemetente);
                            }
                        }
                        else
                            encontrouLoja = true;

                        if (encontrouLoja)
                        {
                            // The opcode is converted to an int and cast; values not listed in the
                            // switch are dropped without any log.
                            OpcodeGerenciadorWebEnum opCode = (OpcodeGerenciadorWebEnum)Convert.ToInt32(msgCompleta.Opcode);

                            string dado = msgCompleta.DadoProntoAsString;

                            // GeraLogTCP dereferences the store data only when NAT mode is off,
                            // which is exactly when dados has been checked to be non-null here.
                            GeraLogTCP(msgCompleta, dados);

                            switch (opCode)
                            {
                                case OpcodeGerenciadorWebEnum.BALANCA_NUMERO_CARGA:
                                    Trata_NumeroDeCarga(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.BALANCA_PESAGEM:
                                case OpcodeGerenciadorWebEnum.BALANCA_ENVIA_LOTE_TRANSACOES:
                                    Trata_Transacao(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.OPERADOR_LOGIN:
                                    Trata_PedidoLogin(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.OPERADOR_LOGOFF:
                                    Trata_PedidoLogoff(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.BALANCA_PESAGEM_COM_ITEM_LOTE:
                                    Trata_PesagemRealizada(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.BALANCA_ESTADO_CARGA_PESAGEM:
                                    Trata_EstadoBalanca(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.TESTE_CONEXAO:
                                    Trata_TesteConexao(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.SOLICITACAO_COMANDA:
                                    Trata_SolicitaComanda(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.SOLICITACAO_FECHAMENTO_COMANDA:
                                    Trata_FechaComanda(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.CANCELAMENTO_COMANDA:
                                    Trata_CancelaComanda(msgCompleta, dado, dados);
                                    break;
                                case OpcodeGerenciadorWebEnum.IOT_ENVIAR_MENSAGEM:
                                    Trata_MensagemIoT(msgCompleta, dado, dados);
                                    break;
                            }
                        }

                        Thread.Sleep(1);
                    }
                    else
                        Thread.Sleep(5);
                }
                catch (Exception e)
                {
                    // An error from any Trata method, such as a payload that fails to parse, is
                    // logged here and the loop continues with the next message.
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), e.ToString(), CategoriaLogAplicacao.ERRO, CodigoLojaOuGlobal());
                    Thread.Sleep(1);
                }
            }
            threadRecebeMsg = null;
        }

        private void GeraLogBalancaNaoLocalizada(string enderecoRemetente)
        {
            // Throttles per formatted message, which means per IP: it logs once, then again only
            // after 30 minutes. For example, messages from one IP at 10:00, 10:10 and 10:31 are
            // logged at 10:00 and 10:31.
            string msgLogNaoLocalizado = string.Format(TraducaoAlnolor.TraduzTagCache(114621), enderecoRemetente);
            bool gerarLog = true;

            if (LogsControlados.ContainsKey(msgLogNaoLocalizado))
                gerarLog = DateTime.Now.Subtract(LogsControlados[msgLogNaoLocalizado]).TotalMinutes >= 30;

            if (gerarLog)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), msgLogNaoLocalizado, CategoriaLogAplicacao.TXT, CodigoLojaOuGlobal());
                LogsControlados[msgLogNaoLocalizado] = DateTime.Now;
                LimitaTamanhoLogControlado();
            }
        }

        private void GeraLogTCP(DadosProtocoloTO e, DadosLojaEBalanca dadosLojaBalanca)
        {
            // Saves the received message in the store's database when TCP logging is on and NAT
            // mode is off. A failure is logged and does not affect dispatch.
            if (MgvIni.GW_GeraLogMsgTCP && !utilizaCFGServidorNAT)
            {
                try
                {
                    using (MetodosBD metodosBD = new MetodosBD(dadosLojaBalanca.loja.CodigoInt))
                    {
                        metodosBD.SalvaMensagemTCPRecebida(e, dadosLojaBalanca.codigoBalanca, Logger.NomeAplicacao);
                    }
                }
                catch (Exception ex)
                {
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, CodigoLojaOuGlobal());
                }
            }
        }

        private void LogaFilaGrande()
        {
            // Writes the backlog size only during even-numbered seconds of the clock and only when
            // more than one message waits. The message about to be dequeued is included in the
            // count.
            if (MgvIni.GW_GeraLogDebug && DateTime.Now.Second % 2 == 0 && FilaMsgRecebidas.Count > 1)
            {
                LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, this.GetType().Name, string.Format("Tamanho da fila de mensagens: {0} ", FilaMsgRecebidas.Count), CategoriaLogAplicacao.DEBUG);
            }
        }

        /// <summary>
        /// Trata mensagem IoT
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_MensagemIoT(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            // When the IoT feature is off, it returns without replying. Otherwise the text is
            // split into a 5-character size, a 4-character sequence and the payload, which is
            // decrypted and decompressed into JSON. The JSON is queued to the IoT connector with
            // the scale's device id and key. The scale gets an acknowledgement, or a not-found
            // reply when it is missing from the store's database.
            try
            {
                if (!FuncionalidadesSistemaNegocio.FuncionalidadeAtiva(FuncionalidadesSistemaEnum.IoT))
                {
                    if (MgvIni.GW_GeraLogIoT)
                    {
                        string logMensagemSkipada = string.Format("Recebendo msg IoT, mas integração IoT está desligada!  IP: {0} - Loja: {1}", e.EnderecoRemetente, dadosLojaBalanca.loja.CodigoInt);
                        LoggerApp.GeraLogIoT(MethodBase.GetCurrentMethod().Name, GetType().Name, logMensagemSkipada, CategoriaLogAplicacao.DEBUG);
                    }
                    return;
                }

                int posDados = 0;
                // Example: text starting 001200007 gives size 00120 and sequence 0007, and the
                // rest is the payload. Text shorter than nine characters throws here, and the
                // catch below logs it.
                string tamanhoStringPayload = dado.Substring(posDados, 5);
                posDados += 5;
                string sequenciaPayload = dado.Substring(posDados, 4);
                posDados += 4;
                string payloadString = dado.Substring(posDados);

                byte[] payload = new byte[4096];
                int codigoBalanca = dadosLojaBalanca.codigoBalanca;
               
                byte[] payloadSemCriptografiaBytes = CriptografiaMGV6.RetiraCriptografiaOperadorByteArray(payloadString);
                Msc descompactador = new Msc();
                // The decompressor reads the compressed bytes and returns the unpacked length, which
                // has to fit in the fixed 4096-byte output buffer.
                ulong tamanhoDescompactado = descompactador.UCMP2408(payloadSemCriptografiaBytes, (ulong)payloadSemCriptografiaBytes.Length, payload);
                // Only the returned length is taken from the 4096-byte buffer, so the unused
                // trailing bytes are not part of the JSON.
                string json = Metodos.ConvertByteListToString(payload.Take((int)tamanhoDescompactado).ToArray());

                if (MgvIni.GW_GeraLogIoT)
                {
                    string logMensagemJson = $"Balança: {codigoBalanca} - IP: {e.EnderecoRemetente} - Loja: {dadosLojaBalanca.loja.CodigoInt} - Seq.mensagem: {sequenciaPayload} - Msg: {json}";
                    LoggerApp.GeraLogIoT(MethodBase.GetCurrentMethod().Name, GetType().Name, logMensagemJson, CategoriaLogAplicacao.DEBUG);
                }

                using (BalancaNegocio balNeg = new BalancaNegocio(dadosLojaBalanca.loja.CodigoInt))
                {
                    if (balNeg.BalancaExisteNaBaseOficial(dadosLojaBalanca.codigoBalanca))
                    {
                        var bal = balNeg.SelecionaPorCodigo(dadosLojaBalanca.codigoBalanca);

                        // Without a device id the message is not queued, but the scale still gets
                        // the normal acknowledgement below.
                        if (string.IsNullOrEmpty(bal.DeviceId))
                        {
                            string logMensagemComMensagem = $"Balança: {codigoBalanca} - IP: {e.EnderecoRemetente} - Loja: {dadosLojaBalanca.loja.CodigoInt}  - Balança está sem número de série no cadastro do MGV, mas está tentando enviar mensagem de IoT";
                            LoggerApp.GeraLogIoT(MethodBase.GetCurrentMethod().Name, GetType().Name, logMensagemComMensagem, CategoriaLogAplicacao.DEBUG);
                        }
                        else
                            ConectorIoT.Objeto.AdicionaNaFila(new IoTTO { DeviceId = bal.DeviceId, SharedKey = bal.SharedKey, MensagemJson = json }, dadosLojaBalanca.loja.CodigoInt, Int32.Parse(sequenciaPayload), codigoBalanca);

                        // The reply echoes the 9 header characters, e.g. 00120 and 0007 become
                        // 001200007, so the scale can match the acknowledgement to its message.
                        var sequencia = tamanhoStringPayload + sequenciaPayload;

                        EnviaMensagemTCP(sequencia, e.EnderecoRemetente, e.HandleRemetente, OpcodeRespostaGerenciadorWebEnum.IOT_ENVIAR_MENSAGEM_RESP, dadosLojaBalanca, string.Empty);
                    }
                    else
                    {
                        var sequencia = tamanhoStringPayload + sequenciaPayload;
                        EnviaMensagemTCP(sequencia, e.EnderecoRemetente, e.HandleRemetente, OpcodeRespostaGerenciadorWebEnum.IOT_BALANCA_NAO_ENCONTRADA_RESP, dadosLojaBalanca, string.Empty);

                        if (MgvIni.GW_GeraLogIoT)
                        {
                            string logMensagemCompleta = $"Balança: {codigoBalanca} - IP: {e.EnderecoRemetente} - Loja: {dadosLojaBalanca.loja.CodigoInt}  - Balança não localizada na base de dados da loja -  Msg: {json}";
                            LoggerApp.GeraLogIoT(MethodBase.GetCurrentMethod().Name, GetType().Name, logMensagemCompleta, CategoriaLogAplicacao.DEBUG);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), exc.Message + Environment.NewLine + exc.StackTrace, CategoriaLogAplicacao.ERRO, CodigoLojaOuGlobal());
            }
        }

        /// <summary>
        /// Trata mensagem de teste de conexão
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_TesteConexao(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            // Passes connection tests on only when store data is known; a missing store is logged
            // only when NAT mode is off.
            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
            if (!utilizaCFGServidorNAT)
                LogaLojaNaoEncontrada(e);
        }

        /// <summary>
        /// Trata mensagem de Pedido LOGIN
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_PedidoLogin(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            // When the IP gave no store, the scale number is read from the decrypted login
            // structure and the store is found by server IP. A parse or lookup error propagates to
            // ProcessaMsgsRecebidas, which logs it.
            if (dadosLojaBalanca == null)
            {
                string Dados = CriptografiaMGV6.RetiraCriptografiaOperador(dado);
                byte[] array = Metodos.ConvertStringToByteList(Dados);
                EstruturasGW.InfoLogin Info = new EstruturasGW.InfoLogin();
                object infoEstrutura = Info;
                Metodos.ByteArrayToStructure(array, ref infoEstrutura);
                Info = (EstruturasGW.InfoLogin)infoEstrutura;
                int codigoBalanca = Convert.ToInt32(Metodos.ConvertByteListToString(Info.Balanca));
                dadosLojaBalanca = EncontraLojaPorIPServidor(e.HandleRemetente, e.EnderecoRemetente, codigoBalanca);
            }

            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
                LogaLojaNaoEncontrada(e);
        }

        private void LogaLojaNaoEncontrada(DadosProtocoloTO e)
        {
            // Not throttled: one entry is written for each unresolved message, unlike
            // GeraLogBalancaNaoLocalizada.
            string mensagemDeLog = String.Format("Não foi possível determinar a loja da Balança. Ip recebido: {0}. Handle: {1}", e.EnderecoRemetente, e.HandleRemetente);
            LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().Name, mensagemDeLog, CategoriaLogAplicacao.ERRO, CodigoLojaOuGlobal());
        }

        /// <summary>
        /// Trata mensagem de Pedido LOGOFF
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_PedidoLogoff(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            if (dadosLojaBalanca == null)
            {
                // After decryption, the logoff payload is just the scale number; the NULO
                // characters are removed and the text is trimmed before Convert.ToInt32, which
                // throws on non-numeric text.
                string Dados = CriptografiaMGV6.RetiraCriptografiaOperador(dado).Replace(CONSTANTES.NULO, string.Empty).Trim();
                int codigoBalanca = Convert.ToInt32(Dados);
                dadosLojaBalanca = EncontraLojaPorIPServidor(e.HandleRemetente, e.EnderecoRemetente, codigoBalanca);
            }

            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
                LogaLojaNaoEncontrada(e);
        }

        /// <summary>
        /// Trata mensagem de Transação
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dados"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_Transacao(DadosProtocoloTO e, string dados, DadosLojaEBalanca dadosLojaBalanca)
        {
            if (dadosLojaBalanca == null)
            {
                // Transaction and batch messages both arrive here and share one structure parser
                // for reading the scale field.
                EstruturasGW.InfoTransacao transacao = GerenciadorWebNegocio.MontaEstruturaTransacao<EstruturasGW.InfoTransacao>(dados);
                int codigoBalanca = Convert.ToInt32(Metodos.ConvertByteListToString(transacao.Balanca));
                dadosLojaBalanca = EncontraLojaPorIPServidor(e.HandleRemetente, e.EnderecoRemetente, codigoBalanca);
            }

            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
            {
                LogaLojaNaoEncontrada(e);
            }
        }

        /// <summary>
        /// Trata mensagem de aviso de Pesagem Realizada
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_PesagemRealizada(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            if (dadosLojaBalanca == null)
            {
                //primeiro carrega do dado criptografado para depois descriptografar tudo
                EstruturasGW.InfoPesagemBalancaVersao201501 pesagem = GerenciadorWebNegocio.MontaEstruturaTransacao<EstruturasGW.InfoPesagemBalancaVersao201501>(dado);
                // The scale number sits three levels deep inside the versioned weighing structure.
                int codigoBalanca = Convert.ToInt32(Metodos.ConvertByteListToString(pesagem.InfoPesagemBalancaComLote.InfoPesagemBalanca.InfoTransacao.Balanca));
                dadosLojaBalanca = EncontraLojaPorIPServidor(e.HandleRemetente, e.EnderecoRemetente, codigoBalanca);
            }

            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
                LogaLojaNaoEncontrada(e);
        }

        /// <summary>
        /// Trata mensagem de aviso de Número de Carga
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_NumeroDeCarga(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            if (dadosLojaBalanca == null)
            {
                // For this opcode, the first TAM_NBAL characters of the raw text are the scale
                // number, and no decryption is applied.
                int codigoBalanca = Convert.ToInt32(dado.Substring(0, CONSTANTES.TAM_NBAL));
                dadosLojaBalanca = EncontraLojaPorIPServidor(e.HandleRemetente, e.EnderecoRemetente, codigoBalanca);
            }

            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
                LogaLojaNaoEncontrada(e);
        }

        /// <summary>
        /// Trata mensagem de Estado da Balança
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_EstadoBalanca(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            if (dadosLojaBalanca == null)
            {
                // Follows the same steps as login: decrypt, convert to bytes, map onto the state
                // structure and parse its scale field. int.Parse throws on non-numeric text.
                string mensagem = CriptografiaMGV6.RetiraCriptografiaOperador(dado);
                byte[] array = Metodos.ConvertStringToByteList(mensagem);
                EstruturasGW.InfoEstadoBal estadoBalanca = new EstruturasGW.InfoEstadoBal();
                object estadoEstrutura = estadoBalanca;
                Metodos.ByteArrayToStructure(array, ref estadoEstrutura);
                estadoBalanca = (EstruturasGW.InfoEstadoBal)estadoEstrutura;
                int codigoBalanca = int.Parse(Metodos.ConvertByteListToString(estadoBalanca.Balanca));
                dadosLojaBalanca = EncontraLojaPorIPServidor(e.HandleRemetente, e.EnderecoRemetente, codigoBalanca);
            }

            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
                LogaLojaNaoEncontrada(e);
        }

        /// <summary>
        /// Trata mensagem de pedido de comanda
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_SolicitaComanda(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            // Order messages (request, close, cancel) have no scale-code fallback: without store
            // data from the IP, they are only logged.
            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
                LogaLojaNaoEncontrada(e);
        }

        /// <summary>
        /// Trata mensagem de pedido fechamento de comanda
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_FechaComanda(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
                LogaLojaNaoEncontrada(e);
        }

        /// <summary>
        /// Trata mensagem de pedido de cancelamento de comanda
        /// </summary>
        /// <param name="e"></param>
        /// <param name="dado"></param>
        /// <param name="dadosLojaBalanca"></param>
        private void Trata_CancelaComanda(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            if (dadosLojaBalanca != null)
                LojaController.AdicionaMsgFila(e, dadosLojaBalanca);
            else
                LogaLojaNaoEncontrada(e);
        }

        /// <summary>
        /// Método de processamento da fila das transições de Pesagens para Checkout Expert em uma thread
        /// separada.
        /// </summary>
        private void ProcessaFilaCheckoutExpert()
        {
            // Dequeues at most one transaction per 200 ms pass, so 50 queued transactions take at
            // least about 10 s. An error adds a one-second pause. When threadAtiva clears, the
            // loop exits and the finally block nulls the field, so EncerraThread skips this
            // thread.
            try
            {
                while (threadAtiva)
                {
                    try
                    {
                        if (FilaTransacoesCheckoutExpert.Count > 0)
                        {
                            TransacaoBalancaTO transacao;
                            if (FilaTransacoesCheckoutExpert.TryDequeue(out transacao))
                            {
                                // The export method catches its own errors, so a failed
                                // transaction is dropped rather than queued again.
                                RealizaExportacaoChechoutExpert(transacao);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, CodigoLojaOuGlobal());
                        Thread.Sleep(1000);
                    }
                    Thread.Sleep(200);
                }
            }
            finally
            {
                threadlogCheckoutExpert = null;
            }
        }

        /// <summary>
        /// Verifica se existe alguma transação para ser exportado para o Checkout Expert. Se existir adiciona esta Transacação
        /// na fila alimentada pela TheadProcessaFilaCheckoutExpert.
        /// </summary>
        /// <param name="lojaId"></param>
        private void VerificaTransacoesPendentesCheckOutExpert(int lojaId)
        {
            // Runs for each store on every control pass where the integration feature is enabled.
            // Each selected transaction gets the store code as text, is marked sent and then
            // queued. Because marking comes first, the next pass does not select it again, even
            // while it still waits in the queue or after its export fails.
            try
            {
                bool IntegracaoCheckoutExpert = false;
                using (FuncionalidadesSistemaNegocio neg = new FuncionalidadesSistemaNegocio(lojaId))
                {
                    IntegracaoCheckoutExpert = neg.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.IntegracaoCheckoutExpert);
                }

                if (IntegracaoCheckoutExpert)
                {
                    using (TransacaoBalancaNegocio neg = new TransacaoBalancaNegocio(lojaId))
                    {
                        var transacoes = neg.SelecionaTransacoesParaCheckOutExpert();
                        foreach (var transacao in transacoes)
                        {
                            transacao.LojaID = lojaId.ToString();
                            // An exception while converting the code or marking the transaction
                            // ends the loop; transactions already queued stay in the queue.
                            neg.MarcaTransacaoEnviadaCheckOutExpert(Convert.ToInt32(transacao.Codigo));
                            FilaTransacoesCheckoutExpert.Enqueue(transacao);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.ERRO, CodigoLojaOuGlobal());
            }
        }
        #endregion

        #region Comunicação de envio de mensagens

        /// <summary>
        /// Método que envia uma mensagem para as balanças utilizando todo o tratamento de fragmentação das mensagens,
        /// logs de mensagens (se solicitado), e comunicação com o banco de dados.
        /// </summary>
        /// <param name="msg">Mensagem a ser enviada</param>
        /// <param name="IP">IP de destino, utilizado para log</param>
        /// <param name="handleRemetente">Handle de comunicação TCP</param>
        /// <param name="opCode">Opcode da mensagem a ser enviada</param>
        /// <param name="dadosLojaBalanca">Dados da loja e balança, utilizados para os log de mensagens</param>
        /// <param name="dadosParaLog">Dados que representam a mensagem no banco de dados para log</param>
        internal void EnviaMensagemTCP(string msg, string IP, int handleRemetente, OpcodeRespostaGerenciadorWebEnum opCode, DadosLojaEBalanca dadosLojaBalanca, string dadosParaLog = "")
        {
            // Sends a reply through the handle's message controller, created on first use with the
            // store and scale codes from dadosLojaBalanca. Later calls reuse that controller even
            // when they pass different store data. If the handle is gone, for example after a
            // disconnect or the idle sweep, the reply is dropped and logged.
            try
            {
                if (tabelaProtocolo.ContainsKey(handleRemetente))
                {
                    ConexoesTCP conexaoBalanca = tabelaProtocolo[handleRemetente];

                    if (conexaoBalanca.MsgController == null)
                    {
                        conexaoBalanca.MsgController = new MessageController(dadosLojaBalanca.loja.CodigoInt, dadosLojaBalanca.codigoBalanca);
                    }

                    conexaoBalanca.MsgController.EnviaMsg(msg, IP, handleRemetente, opCode, dadosLojaBalanca, conexaoBalanca, dadosParaLog);
                }
                else
                {
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), "Handle não consta mais na tabela de protocolos", CategoriaLogAplicacao.ERRO, CodigoLojaOuGlobal());
                }
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.ToString(), CategoriaLogAplicacao.ERRO, CodigoLojaOuGlobal());
            }
        }
        #endregion
    }
}
