/*
 * Runs the background supervision of every configured store. It keeps one LojaController per store
 * code in a synchronized Hashtable and builds, restarts or stops them as the store list file
 * changes or contingency mode starts and ends. Inicializa starts five threads that share the
 * threadsAtivas flag. Encerra clears that flag, joins the main control thread and shuts down every
 * store worker. The main loop runs about every two seconds to reconcile stores, monitor services,
 * clean tables and log process data. The validity, e-mail, state-check and backup threads each
 * poll on their own interval and act only on running stores served by this machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;
using System.ServiceProcess;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Comunicacao;
using Alnolor.Componentes.Logger;
using Alnolor.Componentes;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Alnolor.Componentes.Mail;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using System.Windows.Forms;
using Alnolor.MGV6.Negocio;

namespace Controle.Controller
{
    /// <summary>
    /// Armazena e gerencia todas as threads de comunicacao com as balancas conectadas
    /// </summary>
    class LojasController
    {
        #region Atributos

        private Thread threadControle;
        private Thread threadBackup;
        private Thread threadControlaValidade;
        private Thread threadControleEmails;
        private Thread threadVerificacaoEstado;

        /// <summary>
        /// Shared stop flag for every loop in this class. Inicializa sets it to true before any
        /// thread starts, and Encerra clears it. It is also passed by reference to Funcoes.Wait and
        /// to the service-monitoring calls.
        /// </summary>
        private bool threadsAtivas = false;
        /// <summary>
        /// Both SQL flags end the service check in VerificaInstanciaSQLMGV once either one becomes
        /// true. The first records that the service was found running; the second records that this
        /// process started it.
        /// </summary>
        private bool sqlLocalIniciado = false;
        private bool sqlLocalFoiIniciadoPeloMgv = false;
        /// <summary>
        /// Pass counter for VerificaLojas. It climbs from 0 to 5 and then resets, so
        /// LojaNegocio.VerificaSePrecisaAtualizarArquivoLojas runs on every sixth pass.
        /// </summary>
        private int totalVerificacoesLojas = 0;
        /// <summary>
        /// Maps a store code string to its LojaController. Single operations go through the
        /// synchronized wrapper, while the polling threads copy the whole table under SyncRoot
        /// before they iterate it.
        /// </summary>
        private Hashtable tabelaLojas = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Timestamp of the store file that the current workers were built from. Setting it to
        /// DateTime.MinValue forces the next VerificaLojas pass to reconcile all stores again.
        /// </summary>
        private DateTime ultimaAtualizacaoArquivoLojas = DateTime.MinValue;
        private List<LojaTO> lstLojas = new List<LojaTO>();

        /// <summary>
        /// Contingency settings that every loop reads through ServidorEmContingencia().
        /// CarregaCfgContingencia replaces the object, and Inicializa loads it before any thread
        /// that reads it starts.
        /// </summary>
        private ConfiguracaoContingencia _Configuracao;

        /// <summary>
        /// Starts 15 minutes in the past against a 180-minute interval, so the first table cleanup
        /// runs about 165 minutes after the instance is created.
        /// </summary>
        private DateTime FLastManutencaoLog = DateTime.Now.Subtract(new TimeSpan(0, 15, 0));
        
        /// <summary>
        /// Starts at DateTime.MinValue so the first central-mode version check runs on the first
        /// pass.
        /// </summary>
        private DateTime dataUltimoTesteDeVersao = DateTime.MinValue;

        /// <summary>
        /// This stopwatch is not running at first, so RegistraInfoProcess logs on its first call
        /// and then hourly.
        /// </summary>
        private Stopwatch swRegistraInfoProcess = new Stopwatch();

        private Stopwatch swVerificaSeLojaPossuiDevicesCriados = new Stopwatch();
        private Stopwatch swSolicitaEGravaDadosIoT = new Stopwatch();
        /// <summary>
        /// Restarted when ControleLojas begins. VerificaInstanciaSQLMGV reads it to wait 90 seconds
        /// before checking the SQL service.
        /// </summary>
        private Stopwatch swInicializacaoSistema = new Stopwatch();
        
        private static LojasController _Instancia;
        /// <summary>
        /// Lazily created single instance, built on first access.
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

        private DateTime ultimoRegistroIoTHub = DateTime.MinValue;

        private List<string> _enderecos = new List<string>();
        private Stopwatch swEnderecosIP = new Stopwatch();
        /// <summary>
        /// Local address list, reloaded when it is empty, when the stopwatch has not started, or
        /// when more than a minute has passed. Callers compare upper-cased IP strings against it
        /// with Contains.
        /// </summary>
        private List<string> EnderecosIPCached
        {
            get
            {
                if (!(_enderecos.Count > 0 && swEnderecosIP.IsRunning) || swEnderecosIP.Elapsed.TotalMinutes > 1)
                {
                    swEnderecosIP.Restart();
                    _enderecos = Funcoes.RetornaEnderecosComputador(true);
                }
                return _enderecos;
            }
        }

        private ConfiguracaoSistemaNegocio _cfgSistema = null;
        private Stopwatch swCfgSistema = new Stopwatch();
        private object LockerCfgSistemaCached = new object();
        /// <summary>
        /// System configuration reloaded at most every 20 seconds through
        /// VerificaControleCentralizado, which receives the field by reference. Callers check it
        /// for null before they read IPControle.
        /// </summary>
        private ConfiguracaoSistemaNegocio CfgSistemaCached
        {
            get
            {
                if (!(_cfgSistema != null && swCfgSistema.IsRunning) || swCfgSistema.Elapsed.TotalSeconds > 20)
                {
                    lock (LockerCfgSistemaCached)
                    {
                        swCfgSistema.Restart();
                        ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref _cfgSistema);
                    }
                }
                return _cfgSistema;
            }
        }

        public string InfoVerso { get; private set; }

        /// <summary>
        /// The first three values are in milliseconds and the last two numeric values are in
        /// seconds. NOME_SERVICO_SQL_MGV6 follows the Windows service naming for a named SQL Server
        /// instance.
        /// </summary>
        private struct CONSTANTES
        {
            public const int TEMPO_VERIF_ESTADO_EM_MS = 13000;
            public const int TEMPO_VERIF_EMAIL = 10000;
            public const int TEMPO_VERIF_VALIDADE = 11000;
            public const int TEMPO_VERIF_IOT_EM_SEG = 60;
            public const int TEMPO_AGUARDAR_SERVICO_SQL_SUBIR_EM_SEG = 90;
            public const string NOME_SERVICO_SQL_MGV6 = "MSSQL$SQL_MGV6";
        }
        #endregion

        #region metodos Privados

        /// <summary>
        /// Body of the foreground control thread. It loops until threadsAtivas is cleared and
        /// pauses two seconds per pass. Exceptions inside a step are logged and the loop continues,
        /// while an exception outside the inner try blocks ends the thread.
        /// </summary>
        private void ControleLojas()
        {
            try
            {
                // Begins the grace period after which VerificaInstanciaSQLMGV may start the SQL
                // service.
                swInicializacaoSistema.Restart();

                MonitorServicoNegocio serv = null;

                LojaNegocio.ObtemLojasConfiguradas();

                // When communication is limited, both the maximum and the minimum worker and I/O
                // thread counts of the pool are set to the same configured value.
                if (MgvIni.Controle_LimitarComunicacao)
                {
                    System.Threading.ThreadPool.SetMaxThreads(MgvIni.Controle_MaxThreadsComunicacao, MgvIni.Controle_MaxThreadsComunicacao);
                    System.Threading.ThreadPool.SetMinThreads(MgvIni.Controle_MaxThreadsComunicacao, MgvIni.Controle_MaxThreadsComunicacao);
                    LoggerApp.GeraLog("Comunicação:  " + MgvIni.Controle_MaxThreadsComunicacao.ToString() + " conexões simultâneas com balanças.", CategoriaLogAplicacao.Geral);
                }

                if(MgvIni.Controle_MantemCargaAlterados)
                {
                    LoggerApp.GeraLog("Comunicação: A opção para manter a carga de alterados foi ligada.", CategoriaLogAplicacao.Geral);
                }

                Stopwatch swManutencaoEspecial = new Stopwatch();
                Stopwatch swMonitoraServicos = new Stopwatch();

                swManutencaoEspecial.Start();

                ConfiguracaoMonitorTO cfgTO = null;

                // Counter that makes the monitor configuration reload on the first pass and then
                // every eleventh pass. It is set to 10 and decremented once per pass until it
                // reaches 0.
                int cont = 0;
                while (threadsAtivas)
                {
                    if (cont <= 0)
                    {
                        cont = 10;
                        try
                        {
                            GC.Collect();

                            CarregaCfgContingencia();

                            // A value of -1 selects the central and a positive value selects the
                            // first listed store. A value of 0 means no store is known yet, so the
                            // monitor configuration and the service monitor are skipped this time.
                            int cdLoja = 0;

                            if (InformacoesMGV.ModoCentral)
                                cdLoja = -1;
                            else
                                if (lstLojas != null && lstLojas.Count > 0)
                                cdLoja = lstLojas[0].CodigoInt;

                            if (cdLoja != 0)
                            {
                                // Copies the current monitor settings into cfgTO, which later
                                // decides whether special service maintenance runs.
                                using (ConfiguracaoMonitorNegocio cfgMonBD = new ConfiguracaoMonitorNegocio(cdLoja))
                                {
                                    cfgMonBD.CarregaConfiguracaoAtualMonitor();
                                    cfgTO = cfgMonBD.Entidade;
                                }

                                Alnolor.MGV6.Negocio.IoT.ConectorIoT.Objeto.ConfiguraUrls();

                                // The service monitor is created once, with the first usable store
                                // code, and kept for the thread's lifetime.
                                if (serv == null)
                                    serv = new MonitorServicoNegocio(cdLoja);
                            }
                        }
                        catch (Exception err)
                        {
                            LoggerApp.GeraLogCRTXT(System.Reflection.MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), err.Message, CategoriaLogAplicacao.Erro);
                        }
                    }
                    else
                        cont--;
                        
                    try
                    {
                        if (serv != null)
                        {
                            // Service monitoring runs at most once every 10 seconds, even though
                            // the loop itself turns every two seconds.
                            if (!swMonitoraServicos.IsRunning || swMonitoraServicos.Elapsed.TotalSeconds >= 10)
                            {
                                swMonitoraServicos.Restart();
                                serv.MonitoraTodosOsServicos(ref threadsAtivas);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        LoggerApp.GeraLogCRTXT(System.Reflection.MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), err.Message, CategoriaLogAplicacao.Erro);
                    }
                    
                    MgvIni.VerificaSePrecisaRecarregar();
                    
                    VerificaLojas();
                    
                    LimpezaAutomaticaDeTabelas();
                    
                    // Special maintenance runs only outside the global client version and outside
                    // contingency. The monitor configuration must be loaded and active, and
                    // TempoAlertaServicos minutes must have passed since the last run.
                    if (!InformacoesMGV.VersaoMGVGlobalClient && !_Configuracao.ServidorEmContingencia()
                        && cfgTO != null && cfgTO.Ativo && swManutencaoEspecial.Elapsed.TotalMinutes >= cfgTO.TempoAlertaServicos)
                    {
                        swManutencaoEspecial.Restart();
                        Funcoes.MonitoraServicosMGV6(ref threadsAtivas, cfgTO.TempoAlertaServicos);
                    }
                    
                    RegistraInfoProcess();
                    
                    Thread.Sleep(2000);
                }
            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        private void RegistraInfoProcess()
        {
            // Runs on the first call and then at most once an hour.
            if (!swRegistraInfoProcess.IsRunning || swRegistraInfoProcess.Elapsed.TotalMinutes >= 60)
            {
                swRegistraInfoProcess.Restart();
                // Only the first match of each name is logged.
                Process[] psCargaRemota = Funcoes.RetornaProcessos("CARGAREMOTA.EXE");
                Process[] psControle = Funcoes.RetornaProcessos("CONTROLE.EXE");
                Process[] psGerenciadorWeb = Funcoes.RetornaProcessos("GERENCIADORWEB.EXE");
                Process[] psGerenciadorContingencia = Funcoes.RetornaProcessos("CONTINGENCIA.EXE");
                Process[] psMonitor = Funcoes.RetornaProcessos("MGV6MONITOR.EXE");


                if (psCargaRemota.Length > 0)
                    GeraLogProcess(psCargaRemota[0]);

                if (psControle.Length > 0)
                    GeraLogProcess(psControle[0]);

                if (psGerenciadorWeb.Length > 0)
                    GeraLogProcess(psGerenciadorWeb[0]);

                if (psMonitor.Length > 0)
                    GeraLogProcess(psMonitor[0]);

                if (psGerenciadorContingencia.Length > 0)
                    GeraLogProcess(psGerenciadorContingencia[0]);

                // Every Process object returned is disposed, including those that were not logged.
                foreach (Process p in psCargaRemota.Concat(psControle).Concat(psGerenciadorWeb).Concat(psMonitor).Concat(psGerenciadorContingencia))
                    p.Dispose();
            }
        }
        private void GeraLogProcess(Process p)
        {
            // Process details are built and written only when the INI option for thread and handle
            // logging is enabled.
            if (MgvIni.GeraLogThreadsEHandles)
            {
                //monta texto
                string texto = Funcoes.MontaLogProcesso(p);

                LoggerApp.GeraLog(texto, CategoriaLogAplicacao.ProcessoWindows, null, p.ProcessName, null, true, true);
            }
        }

        /// <summary>
        /// Returns true on a station, and in central mode without centralized server configuration.
        /// With centralized configuration, it returns true only when this machine's address list
        /// contains the configured IPControle, upper-cased; an empty IPControle gives false.
        /// </summary>
        private bool VerificaSeComputadorResponsavelPelaLimpeza()
        {
            List<string> enderecosIPs = EnderecosIPCached;

            bool executaLimpeza = false;
            // caso esteja usando o central de serviços e o arquivo de configuração do servidor esteja configurado, apenas o 
            // computador que tiver o IP igual ao do controle irá fazer algumas rotinas do controle.
            if (InformacoesMGV.ModoCentral && CfgSistemaCached != null && CfgSistemaCached.UtilizaCfgServidoresCentralizada)
            {
                string ip = CfgSistemaCached.IPControle.ToUpper();
                if (ip != string.Empty && enderecosIPs.Contains(ip))
                    executaLimpeza = true;
            }
            else
            {
                //Estação
                executaLimpeza = true;
            }

            return executaLimpeza;
        }

        /// <summary>
        /// Periodic purge of old rows in each reachable store database and in the central one. It
        /// is skipped under contingency and on machines that are not responsible, and runs at most
        /// every 180 minutes.
        /// </summary>
        private void LimpezaAutomaticaDeTabelas()
        {
            try
            {
                if (_Configuracao.ServidorEmContingencia())
                {
                    return;
                }

                if (!VerificaSeComputadorResponsavelPelaLimpeza())
                {
                    return;
                }

                //Roda a limpeza somente a cada 3 horas, por conta dos grandes deletes de tabelas
                if (DateTime.Now.Subtract(FLastManutencaoLog).TotalMinutes >= 180)
                {
                    // The timestamp moves before the loop, so a pass that fails halfway still
                    // waits three hours before the next attempt.
                    FLastManutencaoLog = DateTime.Now;
                    List<LojaTO> lstLojaTO = LojaNegocio.RetornaListaLojas();

                    foreach (LojaTO lojaTO in lstLojaTO)
                    {
                        // Stops between stores when shutdown is requested, leaving the remaining
                        // stores for the next cycle.
                        if (!threadsAtivas)
                        {
                            break;
                        }

                        // A store whose connection fails is skipped until the next three-hour
                        // cycle.
                        if (Validador.ValidaConexao(false, lojaTO.StringConexaoSenhaDesmascarada))
                        {
                            #region ApagaConfiguracoesMonitorDuplicadas

                            // When a store has more than one monitor configuration row, ApagaCfgs
                            // is called on them.
                            using (ConfiguracaoMonitorNegocio cfgMonBD = new ConfiguracaoMonitorNegocio(lojaTO.CodigoInt))
                                if (cfgMonBD.QuantidadeRegistros() > 1)
                                {
                                    cfgMonBD.ApagaCfgs();
                                }

                            #endregion

                            // Positive codes are stores and -1 is the central. Each gets its own
                            // set of cleanups, and any other code gets only the log purge below.
                            if (lojaTO.CodigoInt > 0)
                            {
                                #region Limpeza de Logs - Só na loja

                                using (AutoManagerMessageNegocio amm = new AutoManagerMessageNegocio(lojaTO.CodigoInt))
                                {
                                    amm.ApagaMensagensVelhas(TipoMsgLogEnum.LogTefTransacaoPdv);
                                    amm.ApagaMensagensVelhas(TipoMsgLogEnum.LogPdv);
                                }
                                #endregion

                                using (EstadoImportacaoNegocio estImpBD = new EstadoImportacaoNegocio(lojaTO.CodigoInt))
                                {
                                    estImpBD.LimpaRegistros();
                                }

                                using (ConfiguracaoComunicacaoNegocio cfgComBD = new ConfiguracaoComunicacaoNegocio(lojaTO.CodigoInt))
                                {
                                    cfgComBD.LimpaRegistros();
                                }

                                using (MetodosBD metBD = new MetodosBD(lojaTO.CodigoInt))
                                {
                                    metBD.LimpaFilaEmail();
                                    metBD.LimpaLogMsgTCP();
                                }

                                using (TransacaoBalancaNegocio transBD = new TransacaoBalancaNegocio(lojaTO.CodigoInt))
                                {
                                    transBD.LimpaTransacoesBalancaFTP();
                                }

                                using (LogCargaRemotaTCPNegocio cargaRemTCPNegocio = new LogCargaRemotaTCPNegocio(lojaTO.CodigoInt))
                                {
                                    cargaRemTCPNegocio.FazExclusaoInicial();
                                }

                                using (TransacoesBalRawNegocio rawNegocio = new TransacoesBalRawNegocio(lojaTO.CodigoInt))
                                {
                                    rawNegocio.LimpaTransacaoesBalancaRaw();
                                }


                                using (FilaMsgIoTNegocio fila = new FilaMsgIoTNegocio(lojaTO.CodigoInt))
                                {
                                    fila.LimpaMensagensVelhas();
                                }

                                using (CancelaCargaNegocio cancelaCarga = new CancelaCargaNegocio(lojaTO.CodigoInt))
                                {
                                    cancelaCarga.Limpa();
                                }

                                using (TransacaoBalancaNegocio transBD = new TransacaoBalancaNegocio(lojaTO.CodigoInt))
                                {
                                    transBD.FazLimpezaPeriodica(lojaTO.CodigoInt);
                                }
                            }
                            else if (lojaTO.CodigoInt == -1)
                            {
                                using (PedidoSincronizacaoNegocio pedidoSincronizacaoNegocio = new PedidoSincronizacaoNegocio(lojaTO.CodigoInt))
                                {
                                    pedidoSincronizacaoNegocio.Limpa();
                                }

                                using (FilaMsgIoTNegocio fila = new FilaMsgIoTNegocio(-1))
                                {
                                    fila.LimpaMensagensVelhas();
                                }
                            }

                            //Limpeza de Logs
                            Logger.ApagaLogs(lojaTO.StringConexaoSenhaDesmascarada, MgvIni.QtdeMaximaLogsParaManter);

                            // Short pause between stores after each store's cleanup.
                            Thread.Sleep(200);
                        }

                    }
                }

            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
                // Pauses after an error before the caller's loop continues.
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Reconciles tabelaLojas with the store file on each main-loop pass, after first giving
        /// the local SQL service a chance to start.
        /// </summary>
        private void VerificaLojas()
        {
            try
            {
                VerificaInstanciaSQLMGV();

                // On a contingency server every store worker is marked and then stopped, so no
                // store communicates while contingency is active; the workers are built again
                // once it ends.
                if (_Configuracao.ServidorEmContingencia())
                {
                    SinalizaLojasParaEncerrar();
                    EncerraLojasQueNaoForamSinalizadas();
                    ultimaAtualizacaoArquivoLojas = DateTime.MinValue;
                }
                else
                {
                    // Trace: the counter goes 0 to 5 over five passes, and the sixth pass sees 5,
                    // resets it and asks LojaNegocio to refresh the store file.
                    if (totalVerificacoesLojas >= 5)
                    {
                        totalVerificacoesLojas = 0;
                        LojaNegocio.VerificaSePrecisaAtualizarArquivoLojas();
                    }
                    else
                    {
                        totalVerificacoesLojas++;
                    }

                    if (InformacoesMGV.LojaCentral != null && InformacoesMGV.ModoCentral)
                    {
                        // The version check is attempted only in central mode with a known central
                        // store. The timestamp advances only after a successful connection, so a
                        // failed connection is retried on the next pass.
                        if (DateTime.Now.Subtract(dataUltimoTesteDeVersao).TotalMinutes > 60)
                        {
                            //só faz o teste de conexao a cada 60 minutos
                            if (Validador.ValidaConexao(false, InformacoesMGV.LojaCentral.StringConexaoSenhaDesmascarada))
                            {
                                dataUltimoTesteDeVersao = DateTime.Now;

                                string msgErrVersao = Funcoes.DetectaVersaoBancoDiferenteDaApp();
                                // An empty message means the database and application versions
                                // match. Any other text is logged as a manager alert.
                                if (msgErrVersao != string.Empty)
                                    LoggerApp.GeraLog(msgErrVersao, CategoriaLogAplicacao.AlertaGerenciador, true, true);
                            }
                        }
                    }

                    DateTime dataUltimaAlteracao = LojaNegocio.DataHoraUltimaAtualizacaoArqLojas();

                    // Rebuilds only when the store file is newer than the one the workers were
                    // built from.
                    if (ultimaAtualizacaoArquivoLojas.CompareTo(dataUltimaAlteracao) < 0)
                    {
                        ultimaAtualizacaoArquivoLojas = dataUltimaAlteracao;
                        lstLojas = LojaNegocio.RetornaListaSomenteLojas();

                        LojaNegocio.ObtemLojasConfiguradas();

                        LojaTO lojaCentral = LojaNegocio.RetornaDadosCentral();

                        // Mark-and-sweep: every worker is marked, the loop clears the mark of each
                        // store still listed, and the finally block stops the rest. Example: a
                        // table holding 1 and 2 and a list with 2 and 3 keeps 2 (restarting it if
                        // its connection changed), adds 3 if it is reachable, and stops and
                        // removes 1.
                        SinalizaLojasParaEncerrar();

                        try
                        {
                            foreach (LojaTO loja in lstLojas)
                            {
                                // Each worker gets the central connection when one exists, and
                                // otherwise its own connection as the central string.
                                string stringConexaoCentral = loja.StringConexaoSenhaDesmascarada;
                                if (lojaCentral != null)
                                    stringConexaoCentral = lojaCentral.StringConexaoSenhaDesmascarada;

                                if (tabelaLojas.Contains(loja.Codigo))
                                {
                                    ((LojaController)tabelaLojas[loja.Codigo]).DeveEncerrar = false;

                                    // A changed connection string restarts the existing worker in
                                    // place with the new parameters.
                                    if (((LojaController)tabelaLojas[loja.Codigo]).ConexaoMudou(loja.StringConexaoSenhaDesmascarada))
                                    {
                                        ((LojaController)tabelaLojas[loja.Codigo]).Encerra();
                                        ((LojaController)tabelaLojas[loja.Codigo]).Inicializa(loja.Codigo, loja.StringConexaoSenhaDesmascarada, lstLojas.Count, stringConexaoCentral);
                                    }
                                }
                                else
                                {
                                    // A new worker is created and stored only after a successful
                                    // connection test.
                                    if (Validador.ValidaConexao(false, loja.StringConexaoSenhaDesmascarada))
                                    {
                                        //você apenas deve criar se realmente ela puder se conectar.
                                        LojaController objLojaController = new LojaController();
                                        objLojaController.Inicializa(loja.Codigo, loja.StringConexaoSenhaDesmascarada, lstLojas.Count, stringConexaoCentral);
                                        objLojaController.DeveEncerrar = false;
                                        tabelaLojas.Add(loja.Codigo, objLojaController);
                                    }
                                    else
                                    {
                                        // caso a criação da loja de errada, deve forçar a verificação pois a central pode ser alterada a qualquer momento.
                                        ultimaAtualizacaoArquivoLojas = DateTime.MinValue;
                                    }
                                }
                            }

                            // Linked servers are checked after the workers are rebuilt, using the
                            // refreshed lstLojas.
                            VerificaLinkedServers();
                        }
                        finally
                        {
                            // Runs even if the loop throws, so marked workers are never left
                            // running.
                            EncerraLojasQueNaoForamSinalizadas();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// In central mode, asks LojaNegocio to check linked servers for the current store list. It
        /// uses the same IP responsibility rule as the cleanup, so with centralized configuration
        /// only the machine at IPControle does it.
        /// </summary>
        private void VerificaLinkedServers()
        {
            if (InformacoesMGV.ModoCentral)
            {
                List<string> enderecosIPs = EnderecosIPCached;

                bool executaVerificacao = false;
                if (CfgSistemaCached != null && CfgSistemaCached.UtilizaCfgServidoresCentralizada)
                {
                    string ip = CfgSistemaCached.IPControle.ToUpper();
                    if (ip != string.Empty && enderecosIPs.Contains(ip))
                        executaVerificacao = true;
                }
                else
                {
                    //Estação
                    executaVerificacao = true;
                }



                if (executaVerificacao)
                {
                    using (LojaNegocio lojaBD = new LojaNegocio())
                    {
                        lojaBD.VerificaLinkedServers(lstLojas);
                    }
                }
            }

        }

        /// <summary>
        /// After the 90-second grace period, looks for the local MGV SQL instance service. A
        /// running service ends further checks. A stopped service with automatic start is started
        /// once and flagged so it is never started again. A missing service or another status leads
        /// to a retry on later passes.
        /// </summary>
        private void VerificaInstanciaSQLMGV()
        {
            if (swInicializacaoSistema.Elapsed.TotalSeconds >= CONSTANTES.TEMPO_AGUARDAR_SERVICO_SQL_SUBIR_EM_SEG && !sqlLocalIniciado && !sqlLocalFoiIniciadoPeloMgv)
            {
                ServiceController serviceSQL = Metodos.EncontraServico(CONSTANTES.NOME_SERVICO_SQL_MGV6);

                if (serviceSQL != null)
                {
                    if (serviceSQL.Status == ServiceControllerStatus.Running)
                    {
                        //já iniciou on usuario iniciou.
                        sqlLocalIniciado = true;
                    }
                    else if (serviceSQL.Status == ServiceControllerStatus.Stopped && Metodos.TipoInicializacao(serviceSQL) == ServiceStartMode.Automatic)
                    {
                        LoggerApp.GeraLog("SQL Server Iniciado pelo MGV 6", CategoriaLogAplicacao.Geral, true, false);
                        //devemos dar o start pois o usuario pode ter deixado ele parado, mas ele tem tipo de inicialização automatico.
                        serviceSQL.Start();
                        sqlLocalFoiIniciadoPeloMgv = true;
                    }
                }
            }
        }

        /// <summary>
        /// Stops every worker still marked DeveEncerrar and removes it from the table. The codes
        /// are collected first so the table is not changed while its Values are being enumerated.
        /// </summary>
        private void EncerraLojasQueNaoForamSinalizadas()
        {
            try
            {
                List<string> lstRemove = new List<string>();

                foreach (LojaController loja in tabelaLojas.Values)
                {
                    if (loja.DeveEncerrar)
                    {
                        loja.Encerra();
                        lstRemove.Add(loja.CodigoLoja);
                    }
                }

                foreach (string codLoja in lstRemove)
                    tabelaLojas.Remove(codLoja);
            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Marks every current worker for shutdown. VerificaLojas clears the mark for stores that
        /// remain, and EncerraLojasQueNaoForamSinalizadas stops the others.
        /// </summary>
        private void SinalizaLojasParaEncerrar()
        {
            try
            {
                foreach (LojaController loja in tabelaLojas.Values)
                    loja.DeveEncerrar = true;
            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion

        #region Métodos Públicos



        /// <summary>
        /// Startup sequence: detect central mode, add firewall rules, load contingency settings,
        /// then start the threads. threadsAtivas must be true before the threads start, or their
        /// loops exit at once. The control thread is the only one not marked as background.
        /// </summary>
        public void Inicializa()
        {
            try
            {
                InformacoesMGV.VerificaSeEModoCentral();
                Funcoes.AdicionaPortaAoFirewall("MGV6 - Comunicação FTP", 21);
                Funcoes.AdicionaProgramaAoFirewall("MGV6 - Controle", Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), "CONTROLE.EXE"));
                Funcoes.AdicionaSQLBrowserAoFirewall();

                CarregaCfgContingencia();

                // Forces the first VerificaLojas pass to build all store workers.
                ultimaAtualizacaoArquivoLojas = DateTime.MinValue;
                Alnolor.MGV6.Negocio.IoT.ConectorIoT.Objeto.ResponsavelPorEnviarMensagensIoT = false;
               
                threadsAtivas = true;
                threadControle = new Thread(new ThreadStart(ControleLojas));
                threadControle.Name = "threadControleLojas";
                threadControle.Start();

                threadControlaValidade = new Thread(new ThreadStart(ControleValidade));
                threadControlaValidade.Name = String.Format("threadControleValidade");
                threadControlaValidade.IsBackground = true;
                threadControlaValidade.Start();

                threadControleEmails = new Thread(new ThreadStart(ControleEmails));
                threadControleEmails.Name = String.Format("threadControleEnvioEmails");
                threadControleEmails.IsBackground = true;
                threadControleEmails.Priority = ThreadPriority.BelowNormal;
                threadControleEmails.Start();

                threadBackup = new Thread(new ThreadStart(GerenciamentoBackup));
                threadBackup.Name = "threadGerenciamentoBackup";
                threadBackup.IsBackground = true;
                threadBackup.Priority = ThreadPriority.BelowNormal;
                threadBackup.Start();

                threadVerificacaoEstado = new Thread(new ThreadStart(ControleVerificacaoEstado));
                threadVerificacaoEstado.Name = "threadVerificacaoEstado";
                threadVerificacaoEstado.IsBackground = true;
                threadVerificacaoEstado.Priority = System.Threading.ThreadPriority.BelowNormal;
                threadVerificacaoEstado.Start();
            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Builds a new contingency settings object from the common data area and replaces the
        /// reference that every loop reads.
        /// </summary>
        private void CarregaCfgContingencia()
        {
            _Configuracao = new ConfiguracaoContingencia(InfoProduto.AreaSalvacaoDadosComum());

        }

        /// <summary>
        /// Clears the stop flag and waits for the control thread to finish, logging any failure.
        /// The finally block then notifies every worker, stops each one and empties the table,
        /// ignoring errors. All stores receive the notification before the first one is stopped.
        /// </summary>
        public void Encerra()
        {
            try
            {
                threadsAtivas = false;
                System.Threading.Thread.Sleep(200);

                try
                {
                    if (threadControle != null)
                        threadControle.Join();
                    threadControle = null;
                }
                catch (Exception err)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
                }
            }
            finally
            {
                try
                {
                    foreach (string lojaDoArray in tabelaLojas.Keys)
                        ((LojaController)tabelaLojas[lojaDoArray]).NotificaEncerramento();

                    foreach (string lojaDoArray in tabelaLojas.Keys)
                        ((LojaController)tabelaLojas[lojaDoArray]).Encerra();
                    tabelaLojas.Clear();
                }
                catch
                {
                }
            }


        }

        /// <summary>
        /// Opens a connection with the management store's monitor configuration and logs success,
        /// or the full exception text on failure. The connection is always closed in the finally
        /// block.
        /// </summary>
        public void TesteConexaoBD()
        {
            using (ConfiguracaoMonitorNegocio cfgMonBD = new ConfiguracaoMonitorNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
            {
                try
                {
                    cfgMonBD.AbreConexao();
                    LoggerApp.GeraLog(string.Format("{0}{0}TESTE DE CONEXÃO COM BD: Conexão com o banco de dados feita com sucesso!{0}{0}", "\r\n"), CategoriaLogAplicacao.Geral, false, false);
                }
                catch (Exception ex)
                {
                    LoggerApp.GeraLog(string.Format("{0}{0}TESTE DE CONEXÃO COM BD: *NÃO* foi possível abrir a conexão com o banco de dados! Erro: {1}{0}{0}",
                    "\r\n", ex.ToString()), CategoriaLogAplicacao.Geral, false, false);
                }
                finally
                {
                    cfgMonBD.FechaConexao();
                }
            }
        }

        #endregion
        #region Métodos

        /// <summary>
        /// Backup thread. Outside a debugger it first calls Funcoes.Wait with 60 seconds. Then it
        /// checks for a due backup about every 10 seconds, skipping under contingency, and sleeps
        /// one second per turn so the stop flag is seen quickly.
        /// </summary>
        private void GerenciamentoBackup()
        {
            try
            {
               
                Stopwatch objTimer = new Stopwatch();

                if (!Debugger.IsAttached)
                {
                    Funcoes.Wait(60000, ref threadsAtivas);
                }

                objTimer.Restart();

                while (threadsAtivas)
                {

                    try
                    {
                        if (objTimer.ElapsedMilliseconds > 10000)
                        {
                            if (!_Configuracao.ServidorEmContingencia())
                            {
                                VerificaInicioBackup();
                            }

                            objTimer.Restart();
                        }
                    }
                    catch (Exception err)
                    {
                        LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
                    }

                    Thread.Sleep(1000);
                }

                objTimer.Stop();
            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Runs the daily backup when this machine is the responsible one. The configuration is
        /// read from the central (-1) in central mode and from the logged store otherwise.
        /// </summary>
        private void VerificaInicioBackup()
        {
            if (LojaNegocio.RetornaListaLojas().Count > 0)
            {
                List<string> enderecosIPs = EnderecosIPCached;
                int codigoLojaBackup = -1;
                if (!InformacoesMGV.ModoCentral)
                    codigoLojaBackup = InformacoesMGV.LojaLogada.CodigoInt;

                using (CfgBackupNegocio cfgBkpBD = new CfgBackupNegocio(codigoLojaBackup))
                {
                    if (cfgBkpBD.ValidaConexao())
                    {
                        cfgBkpBD.Primeiro();

                        // When no responsible computer is set, the first local address is saved as
                        // responsible, and the record is read again.
                        if (cfgBkpBD.FCfgBackupTO.ComputadorResponsavelBackup.Trim().Length == 0)
                        {
                            cfgBkpBD.FCfgBackupTO.ComputadorResponsavelBackup = enderecosIPs[0];
                            cfgBkpBD.Salva();
                            cfgBkpBD.Primeiro();
                        }

                        // No backup configuration row means there is nothing to do.
                        if (cfgBkpBD.ContaRegistros() == 0)
                            return;

                        // Only the machine whose address list contains the responsible computer,
                        // upper-cased, continues.
                        if (!enderecosIPs.Contains(cfgBkpBD.FCfgBackupTO.ComputadorResponsavelBackup.ToUpper()))
                            return;

                        bool executaBackup = false;
                        string formatVerificaData = "dd/MM/yyyy";


                        // Runs only when the backup is active and the last backup date, compared
                        // as day/month/year text, is not today. So at most one automatic backup
                        // runs per day.
                        if (cfgBkpBD.FCfgBackupTO.Ativo && cfgBkpBD.FCfgBackupTO.DataUltimoBkp.ToString(formatVerificaData).Equals(DateTime.Now.ToString(formatVerificaData)).Equals(false))
                        {
                            // Example: with HorarioBackup at 02:30, a last backup yesterday and
                            // the time now 09:00, the target is today at 02:30 and the backup
                            // runs. If the last backup is dated today, it does not run.
                            DateTime horarioDeExecucaoDesejada = DateTime.Now.Date.Add(cfgBkpBD.FCfgBackupTO.HorarioBackup.TimeOfDay);

                            if (DateTime.Now > horarioDeExecucaoDesejada)
                            {
                                executaBackup = true;
                            }
                        }

                        if (executaBackup)
                        {
                            cfgBkpBD.EfetuaBackup(cfgBkpBD.FCfgBackupTO, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validity thread. Each pass copies the table under SyncRoot, then calls ControleValidade
        /// on every running store that this machine's IP serves. It waits 11 seconds between passes
        /// and skips the work under contingency.
        /// </summary>
        private void ControleValidade()
        {
            while (threadsAtivas)
            {
                try
                {
                    if (tabelaLojas.Count > 0 && !_Configuracao.ServidorEmContingencia())
                    {
                        Hashtable tb;
                        lock (tabelaLojas.SyncRoot)
                            tb = new Hashtable(tabelaLojas);
                        
                        foreach (LojaController objLojaController in tb.Values)
                        {
                            if (threadsAtivas && (objLojaController.LojaRodando 
                                && objLojaController.LojaAtendidaPeloIPServidor(CfgSistemaCached, EnderecosIPCached)))
                                objLojaController.ControleValidade();
                        }

                        tb = null;
                    }
                }
                catch (Exception err)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
                }

                Funcoes.Wait(CONSTANTES.TEMPO_VERIF_VALIDADE, ref threadsAtivas);
            }
        }

        /// <summary>
        /// E-mail thread. It builds a new MailController with HTML body and an error handler for
        /// each pass, then processes e-mail requests for every running store served by this
        /// machine. Store codes are converted to int, and a code that fails to convert ends the
        /// pass through the outer catch.
        /// </summary>
        private void ControleEmails()
        {
            while (threadsAtivas)
            {
                try
                {
                    if (tabelaLojas.Count > 0 && !_Configuracao.ServidorEmContingencia())
                    {
                        Hashtable tb;
                        lock (tabelaLojas.SyncRoot)
                            tb = new Hashtable(tabelaLojas);
                        MailController mc = new MailController();
                        mc.IsBodyHtml = true;
                        mc.onErro += new EventHandler<Alnolor.Componentes.Eventos.EventoException>(mailController_onErro);
                        foreach (LojaController objLojaController in tb.Values)
                        {
                            if (threadsAtivas && (objLojaController.LojaRodando
                                && objLojaController.LojaAtendidaPeloIPServidor(CfgSistemaCached, EnderecosIPCached)))
                            {
                                mc.AvaliaPedidosEMail(Convert.ToInt32(objLojaController.CodigoLoja));
                            }
                        }

                        mc = null;
                        tb = null;
                    }
                }
                catch (Exception err)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
                }

                Funcoes.Wait(CONSTANTES.TEMPO_VERIF_EMAIL, ref threadsAtivas);
            }
        }

        /// <summary>
        /// Logs mail errors raised by MailController and asks for a message box.
        /// </summary>
        private void mailController_onErro(object sender, Alnolor.Componentes.Eventos.EventoException e)
        {
            LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, e.Valor, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, showMessageBox:true);
        }

        /// <summary>
        /// State-check thread. A store whose VerificaEstadoBalancas returns true is followed by a
        /// 13-second wait before the next store. One second separates the passes.
        /// </summary>
        private void ControleVerificacaoEstado()
        {
            while (threadsAtivas)
            {
                try
                {
                    if (tabelaLojas.Count > 0 && !_Configuracao.ServidorEmContingencia())
                    {
                        Hashtable tb;
                        lock (tabelaLojas.SyncRoot)
                            tb = new Hashtable(tabelaLojas);
                        foreach (LojaController objLojaController in tb.Values)
                        {
                            if (threadsAtivas && (objLojaController.LojaRodando
                                && objLojaController.LojaAtendidaPeloIPServidor(CfgSistemaCached, EnderecosIPCached)))
                            {
                                if (objLojaController.VerificaEstadoBalancas())
                                {
                                    Funcoes.Wait(CONSTANTES.TEMPO_VERIF_ESTADO_EM_MS, ref threadsAtivas);
                                }
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
                }

                Funcoes.Wait(1000, ref threadsAtivas);//Tempo mínimo para testar ser encerrado
            }
        }

        #endregion
    }
}
