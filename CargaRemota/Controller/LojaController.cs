/*
 * Runs a background loop for one store that, on each pass, reloads the configuration when needed.
 * When this machine's address matches the configured remote-load IP, the loop then imports
 * remote-load and key files, exports and imports validity transactions, applies today's future
 * prices, probes the global web service and sends raw scale transactions to it.
 * CarregaConfiguracao fills CfgAtual and the feature flags, and ControleLoja reads them to decide
 * which steps run. Inicializa must come first because it sets Loja, which almost every method
 * uses, and then starts the loop; Encerra clears threadAtiva and joins that thread. Tariff import
 * runs on its own thread, which waits for a synchronization order to finish before importing.
 * ControleAutoManager and ControleLoggerAlnolor are public entry points that the loop does not
 * call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Controller;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.Exceptions;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Controller;
using Alnolor.MGV6.Negocio.Exportacao;
using Alnolor.MGV6.Negocio.Importacao;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.WebService.Negocio.MGVService;
using Alnolor.MGV6.WebService.Negocio;

namespace CargaRemota.Controller
{
    /// <summary>
    /// Each business object is created per call from Loja.CodigoInt and released at the end of its
    /// using block. Between passes the controller keeps only _CfgSistema, the flags and the two
    /// threads.
    /// </summary>
    public class LojaController
    {
        /// <summary>
        /// Timeouts for RealizaImportacaoTarifas. The order status is queried every 10000 ms, and
        /// the wait gives up after 5 hours in total.
        /// </summary>
        private struct CONSTANTES
        {
            public const int TIMEOUT_FIM_SINCRONIZACAO_EM_MS = 10000;
            public const int TIMEOUT_ESPELHAMENTO_EM_HR = 5;
        }

        /// <summary>
        /// This is the only stop signal for ControleLoja and for the polling loop in
        /// RealizaImportacaoTarifas. It is passed by ref to Funcoes.Wait at the end of each pass.
        /// </summary>
        private bool threadAtiva = false; // Flag ativa a thread
        // Thread da verificação da loja
        private Thread threadLoja;
        /// <summary>
        /// Replaced on every RealizaImportacaoTarifasAsync call. Encerra joins only threadLoja, and
        /// this is a background thread, so the process can end while it is still polling.
        /// </summary>
        private Thread threadImportacaoIntegracao; // Thread para importação de tarifas
        // Loja
        private LojaTO _Loja;
        public LojaTO Loja
        {
            get { return _Loja; }
        }
        /// <summary>
        /// Used only as the third argument to Funcoes.Sleep when ControleLoja computes its pause
        /// between passes.
        /// </summary>
        private int _QuantidadeLojas;
        public int QuantidadeLojas
        {
            get { return _QuantidadeLojas; }
        }
        private bool _DeveEncerrar;
        public bool DeveEncerrar
        {
            get { return _DeveEncerrar; }
            set { _DeveEncerrar = value; }
        }
        /// <summary>
        /// Refreshed on every successful configuration load. It gates only the file and key imports
        /// in ControleLoja; the exports and the web service probe depend only on the IP match.
        /// </summary>
        private bool _cargaRemotaAtiva = true; // Determia se a carga remota estah ativa (Opção no cadastro das permissões)
        /// <summary>
        /// Read from the feature table at each load. When true, ControleLoja calls
        /// VerificaPrecoFuturo at most once per calendar day.
        /// </summary>
        private bool _precoFuturoAtivo = false; // Determia se o preço futuro estah ativo para da loja em questão
        /// <summary>
        /// Configurações da loja atual
        /// </summary>
        private ConfiguracaoAplicacaoTO _CfgAtual;
        public ConfiguracaoAplicacaoTO CfgAtual
        {
            get { return _CfgAtual; }
            set { _CfgAtual = value; }
        }

        /// <summary>
        /// True only when the traceability feature is on and the configuration sets
        /// ExportarValidades. It is reset to false at the start of each load, so a load with the
        /// feature off always disables it.
        /// </summary>
        private bool _ExportaTransacoes = false;
        /// <summary>
        /// Also gates VerificaImportacaoTransacao, together with a non-empty integration folder
        /// that passes Validador.ValidaPasta.
        /// </summary>
        private bool _RastreabilidadeProdVencidoAtiva = false; //Define se a rastreabilidade da data de validade
        // está ativa no cadastro das permissões.
        public Stopwatch swCfgSistema = new Stopwatch();
        private ConfiguracaoSistemaNegocio _CfgSistema = null;
        /// <summary>
        /// Reloads the system configuration at most once a minute and reuses the same object.
        /// Example: the first read finds _CfgSistema null, creates it and loads it; a read 30 s
        /// later sees 30000 &lt; 60000 and returns it unchanged; a read at 61 s restarts the watch
        /// and reloads. Several reads inside one method can straddle the 60 s mark, so values read
        /// one after another may come from two loads.
        /// </summary>
        public ConfiguracaoSistemaNegocio CfgSistemaCache
        {
            get
            {
                if((_CfgSistema == null || !swCfgSistema.IsRunning) || swCfgSistema.ElapsedMilliseconds >= 60000)
                {
                    swCfgSistema.Restart();
                    if (_CfgSistema == null)
                        _CfgSistema = new ConfiguracaoSistemaNegocio(Loja.CodigoInt);
                    _CfgSistema.CarregaConfiguracaoAtual();
                }
                return _CfgSistema;
            }
        }

        /// <summary>
        /// timeCheckWSGlobal starts at 0, so the first VerificaConexaoWSGlobal call probes at once.
        /// After that it is 50000, which limits probes to one every 50 s of loop time.
        /// </summary>
        private Stopwatch swVerificaWSGlobal = new Stopwatch();
        private int timeCheckWSGlobal = 0;
        /// <summary>
        /// Set true by Inicializa and false by NotificaEncerramento.
        /// </summary>
        public bool LojaRodando { get; set; }
        /// <summary>
        /// Tests this store's database through the unmasked connection string. Loja must already be
        /// set by Inicializa.
        /// </summary>
        public bool VerificaConexaoBD()
        {
            return Validador.ValidaConexao(false, Loja.StringConexaoSenhaDesmascarada);
        }
        /// <summary>
        /// Carrega as configurações de acordo com a loja
        /// </summary>
        /// <returns></returns>
        private bool CarregaConfiguracao()
        {
            // The new configuration is read into cfg and set in CfgAtual at the end, so the import
            // threads never read it null mid-load. Any failure below leaves it null. The control loop
            // reads a null CfgAtual as "retry the load on the next pass" and skips all store work
            // until then.
            ConfiguracaoAplicacaoTO cfg = null;
            List<AbstractTO> configuracoes = null;
            try
            {
                // A failed connection test is not an exception, yet it still ends with cfg null.
                // In that case the four feature flags keep whatever values the previous load gave
                // them.
                if (Validador.ValidaConexao(false, Loja.StringConexaoSenhaDesmascarada))
                {
                    using (ConfiguracaoAplicacaoNegocio ConfigController = new ConfiguracaoAplicacaoNegocio(Loja.CodigoInt))
                    {
                        configuracoes = ConfigController.SelecionaTOs();
                        // The feature flags come from the management-tables store code, not from
                        // this store's CodigoInt. ControleAutoManager and ControleLoggerAlnolor
                        // instead read their flags with Loja.CodigoInt.
                        using (FuncionalidadesSistemaNegocio cFuncionalidadeNegocio = new FuncionalidadesSistemaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                        {
                            if (cFuncionalidadeNegocio.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.CargaRemota))
                                _cargaRemotaAtiva = true;
                            else
                                _cargaRemotaAtiva = false;
                            _precoFuturoAtivo = cFuncionalidadeNegocio.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.PrecoFuturo);
                            _RastreabilidadeProdVencidoAtiva = cFuncionalidadeNegocio.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.RastreabilidadeProdutoVencido);
                        }
                        // Cleared before the row is examined, so an empty configuration table also
                        // leaves transaction export off.
                        _ExportaTransacoes = false;
                        if (configuracoes.Count > 0)
                        {
                            // Only the first configuration row is used; any further rows are
                            // ignored.
                            cfg = configuracoes[0] as ConfiguracaoAplicacaoTO;
                            if(_RastreabilidadeProdVencidoAtiva) _ExportaTransacoes = cfg.ExportarValidades; // Indica se a exportação de produtos é manual ou automática, se o produto não estiver permissionado essa opção é desativada
                            // The first local address becomes the default remote-load IP when the
                            // stored configuration has none. That is what lets a freshly
                            // configured store pass the IP check in ControleLoja.
                            List<string> ips = Funcoes.RetornaEnderecosComputador(true);
                            // Verifica se o endereço ip nas config. de carga remota estah vazio, caso esteja deve atualizar o campo com o ip da máquina local.
                            if (cfg != null && string.IsNullOrEmpty(cfg.EndIpCargaRemota) && ips.Count > 0)
                            {
                                //Carrega a configuração para edição
                                ConfigController.CarregaConfiguracaoAtual();
                                // Atualiza o CfgAtual e a propriedade da entidade do cadastro
                                cfg.EndIpCargaRemota = ips[0];
                                // The same address goes into the in-memory cfg and into the entity
                                // loaded for editing. CfgAtual therefore matches what Salva writes
                                // without reading the table again.
                                ConfigController.FConfiguracaoAplicacaoTO.EndIpCargaRemota = ips[0];
                                ConfigController.Salva();
                            }
                        }
                    }
                }
            }
            catch
            {
                cfg = null;
            }
            CfgAtual = cfg;
            // True only when a configuration row was found and nothing threw. A false result makes
            // ControleLoja call this method again on the next pass.
            return CfgAtual != null;
        }
        /// <summary>
        /// Thread que controla Start/Stop/Restart das lojas
        /// </summary>
        private void ControleLoja()
        {
            // Counts passes; reaching 30 forces a configuration reload. A successful reload resets
            // it to 1, so one happens every 29 passes, which is 29 to 290 seconds of pauses given
            // the 1–10 s clamp below, plus work time. A failed reload leaves CfgAtual null, and
            // that triggers a retry on every pass.
            byte vez = 0;
            // Local machine addresses. They are compared with the configured remote-load IP to
            // decide whether this computer does the store's work, and are re-read after every
            // successful reload.
            List<string> ips = Funcoes.RetornaEnderecosComputador(true);
            // MinValue makes the first comparison with TempoEntreExportacoesValidades pass at
            // once, because Now minus MinValue is thousands of years of minutes.
            DateTime LastMarcacao = DateTime.MinValue;   // razão de controle da ultima exportação de validades
            // The MinValue date is earlier than today, so future prices are applied on the first
            // pass with the feature on and then once per calendar day.
            DateTime LastCheck = DateTime.MinValue;      // razão de controle da ultima verificação do preço futuro
            // Bounds handed to Funcoes.Sleep. Whatever it returns is clamped again to 1000–10000
            // ms below.
            int sleepInicial = MgvIni.CR_SleepInicial;
            int sleepFinal = MgvIni.CR_SleepFinal;
            // Filled by VerificaControleCentralizado on each successful reload. When it reports
            // centralized server configuration, its IPCargaRemota replaces the store's
            // EndIpCargaRemota in the IP check.
            ConfiguracaoSistemaNegocio _CfgSistemaLocal = null;
            // Started here so that elapsed time exceeds the initial 0 threshold in
            // VerificaConexaoWSGlobal.
            swVerificaWSGlobal.Start();
            // Left stopped, so the first pass sends raw transactions immediately. Afterwards sends
            // are at least 10000 ms apart.
            Stopwatch swCheckExpGW = new Stopwatch();
            while (this.threadAtiva)   // enquando a flag da thread estiver TRUE esse loop será executado
            {
                try
                {
                    vez++;
                    // Usuário pode ter feito alterações nas configurações de carga remota ou de tabelas gerenciamento, tem que carregar novamente as configurações.
                    if (vez == 30 || CfgAtual == null)
                    {
                        // Runs at the 30th pass or whenever the previous load left CfgAtual null.
                        // The address list and centralized settings are refreshed only when the
                        // load succeeds.
                        if (CarregaConfiguracao())
                        {
                            //Carrega config Sistema
                            ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref _CfgSistemaLocal);
                            ips = Funcoes.RetornaEnderecosComputador(true);
                            vez = 1;
                        }
                    }

                    if (CfgAtual != null)
                    {
                        string enderecoVerificacaoCargaRemota = null;
                        if (_CfgSistemaLocal != null && _CfgSistemaLocal.UtilizaCfgServidoresCentralizada) enderecoVerificacaoCargaRemota = _CfgSistemaLocal.IPCargaRemota.ToUpper();
                        else enderecoVerificacaoCargaRemota = CfgAtual.EndIpCargaRemota.ToUpper();
                        bool PermiteVerificacao = ips.Contains(enderecoVerificacaoCargaRemota);  // Permissão para aceder a pasta de carga remota
                        // Only the imports need the remote-load feature. The export, price and
                        // probe steps below need only PermiteVerificacao.
                        if (PermiteVerificacao && _cargaRemotaAtiva)
                        {
                            // Efetua a Importação de arquivos de carga remota.
                            VerificaLoja(CfgAtual.PastaImportacaoArquivos, true, false, true, TipoDadoEnum.Arquivos);
                            // Deve importar chaves de segurança se criptografia MGV5 for definia
                            using (PoliticaSegurancaNegocio PSNegocio = new PoliticaSegurancaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                            {
                                PoliticaSegurancaTO PoliticaAtual = PSNegocio.CarregaPoliticaSegurancaAtual();
                                // Key and update files are imported only under the Encrypt5
                                // policy. The three key calls pass padraoExitoArquivoSinalizacao,
                                // so the signal file is looked for in the key folder itself. The
                                // update-folder call passes false for both flags, which skips the
                                // signal and time-window checks entirely.
                                if (PoliticaAtual.AlgoritimoCriptografia == TipoCriptografiaEnum.Encrypt5)
                                {
                                    VerificaLoja(PoliticaAtual.LocalChaveCriptografia, false, true, true, TipoDadoEnum.PadraoArquivoCRPrivate);
                                    VerificaLoja(PoliticaAtual.LocalChaveCriptografia, false, true, true, TipoDadoEnum.PadraoArquivoCRPublic);
                                    VerificaLoja(PoliticaAtual.LocalChaveCriptografia, false, true, true, TipoDadoEnum.PadraoArquivoCRSSL);
                                    VerificaLoja(PoliticaAtual.LocalArquivoAtualizacao, false, false, false, TipoDadoEnum.PadraoArquivoECr);
                                }
                            }
                        }
                        if (_ExportaTransacoes && PermiteVerificacao)
                        {
                            // TempoEntreExportacoesValidades is in minutes. With 15, an export
                            // started at 10:00 blocks the next one until the first pass at or
                            // after 10:15. LastMarcacao is set before exporting, so the interval
                            // counts from the start of each attempt even when it fails.
                            TimeSpan timeSpan = DateTime.Now.Subtract(LastMarcacao);
                            if (timeSpan.TotalMinutes >= CfgAtual.TempoEntreExportacoesValidades)
                            {
                                LastMarcacao = DateTime.Now;
                                // Efetua a exportação de transações rastreáveis 
                                VerificaExportacaoTransacao();
                            }
                        }
                        if (_precoFuturoAtivo && PermiteVerificacao)
                        {
                            // Only dates are compared, so the first pass after midnight applies
                            // that day's prices.
                            if (DateTime.Today > LastCheck.Date)
                            {
                                LastCheck = DateTime.Today;
                                // Verifica lista de preço futuro nos itens e atualiza
                                VerificaPrecoFuturo();
                            }
                        }
                        //Efetua a importação de itens de integracao e Verifica se o WS Global estah online
                        if (PermiteVerificacao)
                        {
                            // Called on every pass because it limits itself to one probe every 50
                            // s and does nothing outside store mode.
                            VerificaConexaoWSGlobal();
                            // Importing traceable transactions needs the traceability feature and
                            // an integration folder that is set and validated.
                            if ((_RastreabilidadeProdVencidoAtiva && !string.IsNullOrEmpty(CfgAtual.PastaIntegracaoValidade) && Validador.ValidaPasta(CfgAtual.PastaIntegracaoValidade)) && PermiteVerificacao)
                            {
                                // Efetua a Importação de itens de integração de produtos vencidos.
                                VerificaImportacaoTransacao();
                            }

                        }
                        //Efetua a exportação de transações modo loja
                        if (!swCheckExpGW.IsRunning || swCheckExpGW.ElapsedMilliseconds >= 10000)
                        {
                            if (PermiteVerificacao)
                            {
                                try
                                {
                                    VerificaExportacaoTransacaoGW();
                                }
                                finally
                                {
                                    swCheckExpGW.Restart();
                                }                                
                            }
                        }
                    }

                    // Funcoes.Sleep's result is clamped to 1000–10000 ms: 500 becomes 1000, 25000
                    // becomes 10000, and 4000 is kept.
                    int tempo = Funcoes.Sleep(sleepInicial, sleepFinal, QuantidadeLojas);
                    tempo = tempo < 1000 ? 1000 : tempo > 10000 ? 10000 : tempo;
                    Funcoes.Wait(tempo, ref this.threadAtiva);
                }
                catch (Exception e)
                {
                    // Guarda erro no log
                    LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name, GetType().ToString(), e.Message +
                        Environment.NewLine + "Detalhes: " + Environment.NewLine + Metodos.NullAsString(e.InnerException) +
                        Environment.NewLine + Metodos.NullAsString(e.StackTrace), CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
                    // After an error the pass is abandoned, but CfgAtual, vez and the timers keep
                    // their values for the next pass.
                    Thread.Sleep(1000); // Cria uma espera para não guardar system.exception no log
                }
            }
        }

        /// <summary>
        /// Atualiza o preço dos itens que e para a data atual
        /// </summary>
        private void VerificaPrecoFuturo()
        {
            try
            {
                using (PrecoFuturoNegocio PFNegocio = new PrecoFuturoNegocio(Loja.CodigoInt))
                {
                    // Old entries are removed with today as the cutoff before today's list is
                    // read.
                    PFNegocio.ExcluiPrecoAntigos(DateTime.Today);
                    List<AbstractTO> listaPreco = PFNegocio.SelecionaPrecoPorData(DateTime.Today);
                    if (listaPreco.Count > 0)
                    {
                        IDictionary<string, AbstractTO> ListaItens;
                        using (ItemNegocio itemNegocio = new ItemNegocio(Loja.CodigoInt))
                        {
                            // Items are loaded once into a dictionary keyed by item code as text,
                            // and each price entry looks up its item there. An entry whose item is
                            // not in the dictionary is neither applied nor deleted.
                            ListaItens = itemNegocio.SelecionaDicionarioTOs(true);
                            String chave;
                            foreach (PrecoFuturoTO precoFuturoTO in listaPreco)
                            {
                                chave = precoFuturoTO.CodigoItem.ToString();
                                if (ListaItens.ContainsKey(chave))
                                {
                                    ItemTO itemTO = (ItemTO)ListaItens[chave];
                                    itemTO.Preco = precoFuturoTO.Preco;
                                    // Each item is saved and its price entry deleted one at a
                                    // time. If something throws partway, the earlier items stay
                                    // updated and their entries gone, while the rest remain and
                                    // the catch below only logs.
                                    itemNegocio.AtualizaDados(itemTO);
                                    itemNegocio.Salva();
                                    PFNegocio.Entidade = precoFuturoTO;
                                    PFNegocio.Exclui();
                                }
                            }
                        } // Fim using itemNegocio
                        using (ConfiguracaoComunicacaoNegocio ConfigComController = new ConfiguracaoComunicacaoNegocio(Loja.CodigoInt))
                        {
                            // A load request is saved whenever today's list had entries, even if
                            // none of them matched an item.
                            ConfigComController.SalvaPedidoCarga("CARGA REMOTA", false);
                        }
                    }
                } // Fim using PFNegocio
            }
            catch (Exception e)
            {
                // Guarda erro no log
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name, GetType().ToString(), e.Message +
                    Environment.NewLine + "Detalhes: " + Environment.NewLine + Metodos.NullAsString(e.InnerException) +
                    Environment.NewLine + Metodos.NullAsString(e.StackTrace), CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }

        /// <summary>
        /// Waits for synchronization order numeroPedido before importing tariffs and running the
        /// load again. The wait ends when the order reports a finalized status, reaches 100%, a
        /// status query throws, threadAtiva is cleared, or 5 hours pass. Only reaching 100% leads
        /// to the import: an order finalized at 80% stops the wait and imports nothing.
        /// </summary>
        private void RealizaImportacaoTarifas(List<AbstractTO> lstTarifas, List<AbstractTO> lstTarifasVigencia, int numeroPedido = 0)
        {
            try
            {
                using (var cPedidoSincronizacaoDetalheNegocio = new PedidoSincronizacaoDetalheNegocio(this.Loja.CodigoInt))
                {
                    Boolean pedidoFinalizadoComSucesso = false;
                    Boolean acaoTimeOut = true;
                    var tempoTimeout = new Stopwatch();
                    tempoTimeout.Start();
                    var haTempoLimite = new Stopwatch();
                    haTempoLimite.Start();

                    do
                    {
                        // tempoTimeout starts at zero, so the first status query happens only
                        // after 10 s of 200 ms sleeps.
                        if (tempoTimeout.ElapsedMilliseconds >= CONSTANTES.TIMEOUT_FIM_SINCRONIZACAO_EM_MS)
                        {
                            tempoTimeout.Stop();

                            try
                            {
                                var detalhePedido = cPedidoSincronizacaoDetalheNegocio.ConsultaDetalhePorPedidoELoja(Loja.CodigoInt, numeroPedido);
                                // Both finalized states end the wait, but they do not by
                                // themselves allow the import below.
                                if (detalhePedido.StatusPedidoMonitor == StatusPedidoSincronizacaoEnum.Finalizado || detalhePedido.StatusPedidoMonitor == StatusPedidoSincronizacaoEnum.FinalizadoComInconsistencias)
                                {
                                    acaoTimeOut = false;
                                }

                                if (detalhePedido.Percentual >= 100)
                                {
                                    pedidoFinalizadoComSucesso = true;
                                    acaoTimeOut = false;
                                }
                            }
                            catch (Exception e)
                            {
                                // A failing query ends the wait without importing, rather than
                                // retrying until the 5 hour limit.
                                acaoTimeOut = false;
                                GeraLog(e);
                            }
                            finally
                            {
                                // The restart in finally schedules the next query 10 s later,
                                // whether this one succeeded or not.
                                tempoTimeout.Restart();
                            }
                        }

                        // The loop only sleeps between queries, so a cleared threadAtiva is
                        // noticed within about 200 ms.
                        Thread.Sleep(200);
                    } while (this.threadAtiva && acaoTimeOut && haTempoLimite.Elapsed.TotalHours < CONSTANTES.TIMEOUT_ESPELHAMENTO_EM_HR);

                    // After importing, EfetuaCarga runs on this worker thread with
                    // importouReqAcumulados false and uses the CfgAtual current at that moment.
                    if (pedidoFinalizadoComSucesso)
                    {
                        using (var cIntegracaoDiaSupermercadoNegocio = new IntegracaoDiaSupermercadoNegocio(Loja.CodigoInt))
                        {
                            LoggerApp.GeraLog(string.Format("Inicailizando Importação de Tarifas MERCADO EXEMPLO - Loja {0}", Loja.CodigoInt), CategoriaLogAplicacao.LogIntegracaoProdutos, true, true);
                            cIntegracaoDiaSupermercadoNegocio.ImportaTarifas(lstTarifas, lstTarifasVigencia);
                            LoggerApp.GeraLog(string.Format("Finalizando Importação de Tarifas MERCADO EXEMPLO - Loja {0}", Loja.CodigoInt), CategoriaLogAplicacao.LogIntegracaoProdutos, true, true);
                        }

                        // A carga deve ser feita novamente para atualizar os campos atualmente setados em banco.
                        this.EfetuaCarga(false);
                    }
                }
            }
            catch (Exception erro)
            {
                GeraLog(erro);
            }
        }

        /// <summary>
        /// Because GetCurrentMethod runs here, the log always names GeraLog as the method, not its
        /// caller.
        /// </summary>
        private void GeraLog(Exception erro)
        {
            LoggerApp.GeraLogCRBD(this.Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
              GetType().ToString(), erro.Message + Environment.NewLine + "Detalhes: " + Environment.NewLine
                   + Metodos.NullAsString(erro.InnerException) + Environment.NewLine + Metodos.NullAsString(erro.StackTrace),
                   CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
        }

        /// <summary>
        /// Imports items only for a store marked as principal, and a null flag counts as not
        /// principal. Errors are logged and not rethrown.
        /// </summary>
        internal void RealizaImportacaoItem(List<AbstractTO> lstItens)
        {
            try
            {
                var marcadaComoPrincipal = Loja.EstaMarcadaComoPrincipal.HasValue &&
                                           Loja.EstaMarcadaComoPrincipal.Value;

                using (var cIntegracaoDiaSupermercadoNegocio = new IntegracaoDiaSupermercadoNegocio(Loja.CodigoInt))
                {
                    if (marcadaComoPrincipal)
                    {
                        cIntegracaoDiaSupermercadoNegocio.ImportaItens(lstItens);
                    }
                }
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                        GetType().ToString(), erro.Message + Environment.NewLine + "Detalhes: " + Environment.NewLine
                        + Metodos.NullAsString(erro.InnerException) + Environment.NewLine + Metodos.NullAsString(erro.StackTrace),
                        CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }

        /// <summary>
        /// Chamado para gerar o pedido após a carga remota
        /// Metodo criado SOMENTE para verificar os códigos numericos dos pedidos e que a importação ocorreu com sucesso
        /// </summary>
        /// <returns></returns>
        public int GeraPedidoDeEspelhoDeLoja()
        {
            // Stays 0 when the store is not principal, and that 0 is what callers receive.
            int numeroPedido = 0;

            // Fazer pedido sincronização dos dados
            var marcadaComoPrincipal = Loja.EstaMarcadaComoPrincipal.HasValue &&
                                       Loja.EstaMarcadaComoPrincipal.Value;

            if (marcadaComoPrincipal)
            {
                using (PedidoDeSincronizacaoController cPedidoDeSincronizacaoController = new PedidoDeSincronizacaoController())
                {
                    cPedidoDeSincronizacaoController.FazPedidoDeSincronizacaoAposCargaRemota(Loja, ref numeroPedido);
                }
            }

            return numeroPedido;
        }

        /// <summary>
        /// Starts RealizaImportacaoTarifas on a new background thread and returns at once. The
        /// thread name carries the store code padded to four digits: store 7 gives
        /// threadImportacaoIntegracao0007. Only a failure to create or start the thread is logged
        /// here; errors during the import are logged by the worker itself.
        /// </summary>
        internal void RealizaImportacaoTarifasAsync(List<AbstractTO> lstTarifas, List<AbstractTO> lstTarifasVigencia, int numeroPedido)
        {
            try
            {
                this.threadImportacaoIntegracao = new Thread(() =>
                    this.RealizaImportacaoTarifas(lstTarifas, lstTarifasVigencia, numeroPedido));

                this.threadImportacaoIntegracao.IsBackground = true;
                this.threadImportacaoIntegracao.Name = string.Format("threadImportacaoIntegracao{0:0000}", Loja.CodigoInt);
                this.threadImportacaoIntegracao.Start();
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                        GetType().ToString(), erro.Message + Environment.NewLine + "Detalhes: " + Environment.NewLine
                        + Metodos.NullAsString(erro.InnerException) + Environment.NewLine + Metodos.NullAsString(erro.StackTrace),
                        CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }

        /// <summary>
        /// Acts only in store mode with global synchronization on. Pending raw scale transactions
        /// are turned into byte arrays and sent in one session: start, send everything, finish.
        /// They are marked sent only after FinalizaImportacao returns, so a failure before that
        /// leaves them pending for the next 10 s slot.
        /// </summary>
        private void VerificaExportacaoTransacaoGW()
        {
            if (InformacoesMGV.ModoLoja)
            {
                if (CfgSistemaCache.SincronizacaoGlobalHabilitada)
                {
                    using (TransacoesBalRawNegocio priralixNegocio = new TransacoesBalRawNegocio(Loja.CodigoInt))
                    {
                        List<TransacaoBalancaRawTO> listaTransacoes = priralixNegocio.SelecionaTransacaosPendentesDeEnvio();
                        if (listaTransacoes.Count > 0)
                        {
                            List<byte[]> listaAEnviar = new List<byte[]>();
                            foreach (TransacaoBalancaRawTO priralixTO in listaTransacoes)
                                listaAEnviar.Add(Metodos.ConvertStringToByteList(priralixTO.DadoOriginal));

                            MGVServiceClient ws = null;
                            string local = string.Empty;

                            // Protocol, address, port and keyword all come from the contingency
                            // and global settings of the cached system configuration.
                            var protocolo = CfgSistemaCache.TipoProtocoloContingencia;
                            var enderecoGlobal = CfgSistemaCache.EnderecoWSGlobal;
                            var portaGlobal = CfgSistemaCache.PortaContingencia;
                            var chaveGlobal = CfgSistemaCache.PalavraChaveContingencia;

                            // When InicialServico returns false nothing is sent, nothing is logged
                            // here, and the transactions stay pending.
                            if (WSClientHelper.InicialServico(protocolo, enderecoGlobal, portaGlobal, "Global", out ws, out local))
                            {
                                try
                                {
                                    // ret.Codigo identifies the session that the send and finish
                                    // calls below refer to.
                                    ERetornoImp ret = ws.IniciaImportacao(Loja.CodigoInt, chaveGlobal, (int)TipoImportacaoImp.W, (int)EntidadeImportacaoEnum.TransacoesBalancaRaw);
                                    if (ret.Importado == true)
                                    {
                                        ws.ImportaTransacoesLoja(ret.Codigo, listaAEnviar.ToArray());
                                        ws.FinalizaImportacao(ret.Codigo);
                                        priralixNegocio.MarcaTransacoesComoEnviadas(listaTransacoes);
                                    }
                                    else
                                    {
                                        // A refused session is written only to the debug log and
                                        // does not throw. ControleLoja therefore still waits its
                                        // normal 10 s before trying again.
                                        string msg = string.Format("Mensagem:{0} Método: {1}", ret.Msg, MethodBase.GetCurrentMethod().Name);
                                        LoggerApp.GeraLog(msg, CategoriaLogAplicacao.LogArquivoDebug, false, true);
                                    }
                                }
                                finally
                                {
                                    // Each attempt closes its client, so no channel is left open.
                                    if (ws.State == CommunicationState.Opened)
                                        ws.Close();
                                    else
                                        ws.Abort();
                                }
                            }
                        }
                    }
                }
            }
        }

        #region AutoManager
        /// <summary>
        /// Verifica a configuração se permite gerar os arquivos de AutoManager
        /// </summary>
        public void ControleAutoManager()
        {
            try
            {
                // Read with this store's own code, unlike CarregaConfiguracao, which uses the
                // management-tables store code.
                Boolean funcLoggerAutomanager = false;
                using (FuncionalidadesSistemaNegocio cFuncionalidadeNegocio = new FuncionalidadesSistemaNegocio(this.Loja.CodigoInt))
                {
                    if (cFuncionalidadeNegocio.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.LoggerAutoManager))
                        funcLoggerAutomanager = true;
                    else
                        funcLoggerAutomanager = false;
                }

                if (funcLoggerAutomanager)
                {
                    ConfiguracaoSistemaNegocio _CfgSistemaLocal = null;
                    Boolean podeVerificar = false;
                    ConfiguracaoAplicacaoTO cfgAutoManagerAtual = null;
                    using (ConfiguracaoAplicacaoNegocio cfgNegocio = new ConfiguracaoAplicacaoNegocio(this.Loja.CodigoInt))
                    {
                        // Uses the configuration returned by CarregaDadosAutoManager rather than
                        // CfgAtual, so it does not depend on the loop's last load.
                        cfgAutoManagerAtual = cfgNegocio.CarregaDadosAutoManager(null);
                        ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref _CfgSistemaLocal);
                    }

                    podeVerificar = this.TestaConfiguracoesEIp(cfgAutoManagerAtual, _CfgSistemaLocal);

                    // Created by VerificaControleCentralizado outside any using block, so it is
                    // released here by hand. An exception before this point skips the Dispose.
                    if (_CfgSistemaLocal != null)
                        _CfgSistemaLocal.Dispose();

                    if (podeVerificar)
                        this.VerificaDadosAutoManager(cfgAutoManagerAtual);
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                                 GetType().ToString(),   e.Message +
                                                                     Environment.NewLine + "Detalhes: " + Environment.NewLine +
                                                                     Metodos.NullAsString(e.InnerException) + Environment.NewLine +
                                                                     Metodos.NullAsString(e.StackTrace),
                                                                     CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
                Thread.Sleep(1000); // Cria uma espera para não guardar system.exception no log
            }            
        }

        /// <summary>
        /// Applies the same rule as ControleLoja: the centralized IPCargaRemota when enabled,
        /// otherwise the application's EndIpCargaRemota. The chosen address is upper-cased and must
        /// match one of the local addresses, which are read fresh on each call.
        /// </summary>
        private Boolean TestaConfiguracoesEIp(ConfiguracaoAplicacaoTO cfgApp, ConfiguracaoSistemaNegocio cfgSistema)
        {
            List<string> ips = Funcoes.RetornaEnderecosComputador(true);

            string enderecoVerificacao = null;
            if (cfgSistema != null && cfgSistema.UtilizaCfgServidoresCentralizada)
                enderecoVerificacao = cfgSistema.IPCargaRemota.ToUpper();
            else
                enderecoVerificacao = cfgApp.EndIpCargaRemota.ToUpper();
            return ips.Contains(enderecoVerificacao);  // Permissão para aceder a pasta de carga remota
        }
        #endregion

        #region LogAlnolor
        /// <summary>
        /// Verifica a configuração se permite gerar os arquivos de LogAlnolor
        /// </summary>
        public void ControleLoggerAlnolor()
        {
            try
            {
                // Same structure as ControleAutoManager: feature flag, separate configuration, IP
                // check, then export.
                Boolean funcLoggerAlnolor = false;
                using (FuncionalidadesSistemaNegocio cFuncionalidadeNegocio = new FuncionalidadesSistemaNegocio(this.Loja.CodigoInt))
                {
                    if (cFuncionalidadeNegocio.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.LoggerAlnolor))
                        funcLoggerAlnolor = true;
                    else
                        funcLoggerAlnolor = false;
                }

                if (funcLoggerAlnolor)
                {
                    ConfiguracaoSistemaNegocio _CfgSistemaLocal = null;
                    Boolean podeVerificar = false;
                    ConfiguracaoAplicacaoTO cfgLogAlnolorAtual = null;
                    using (ConfiguracaoAplicacaoNegocio cfgNegocio = new ConfiguracaoAplicacaoNegocio(this.Loja.CodigoInt))
                    {
                        cfgLogAlnolorAtual = cfgNegocio.CarregaDadosLogAlnolor(null);
                        ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref _CfgSistemaLocal);
                    }

                    // The local system configuration is released after the check and before any
                    // file work, so it is not held during the export.
                    podeVerificar = this.TestaConfiguracoesEIp(cfgLogAlnolorAtual, _CfgSistemaLocal);
                    if (_CfgSistemaLocal != null)
                        _CfgSistemaLocal.Dispose();

                    // Se as duas opção forem verdadeiras, iremos fazer a verificação, isso para ter uma segurança a mais.
                    if (podeVerificar)
                        this.VerificaGeracaoLogAlnolor(cfgLogAlnolorAtual);
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                                 GetType().ToString(), e.Message +
                                                                     Environment.NewLine + "Detalhes: " + Environment.NewLine +
                                                                     Metodos.NullAsString(e.InnerException) + Environment.NewLine +
                                                                     Metodos.NullAsString(e.StackTrace),
                                                                     CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
                Thread.Sleep(1000); // Cria uma espera para não guardar system.exception no log
            }
        }

        /// <summary>
        /// Appends unexported log messages to the configured file, or to a default file name in the
        /// common data area when none is set. Before appending, the current file is compressed into
        /// a zip beside it named like name_ddMMyyyy_HHmmss.zip. Messages are marked exported only
        /// after the append succeeds; any failure is swallowed and they stay pending for the next
        /// call.
        /// </summary>
        private void VerificaGeracaoLogAlnolor(ConfiguracaoAplicacaoTO cfgApp)
        {
            using (LogAlnolorMessageNegocio LogNegocio = new LogAlnolorMessageNegocio(this.Loja.CodigoInt))
            {
                List<DadosParaExportarTO> listaMsgsLog = LogNegocio.Consulta_Nao_Exportadas(TipoMsgLogEnum.LogAlnolor);
                // With no pending messages, nothing is zipped or written.
                if (listaMsgsLog.Count > 0)
                {
                    String pastaArqGerado = cfgApp.PastaLogAlnolor;
                    // Trata o log do Alnolor
                    if (string.IsNullOrEmpty(pastaArqGerado))
                    {
                        pastaArqGerado = InfoProduto.AreaSalvacaoDadosComum().CompositeFullPath(@"LGMGV6.LOG");
                    }
                    try
                    {
                        // Backup
                        String pastaBak = Path.GetDirectoryName(pastaArqGerado).CompositeFullPath(Path.GetFileNameWithoutExtension(pastaArqGerado) + "_" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".zip");
                        Metodos.CompactaArquivo(pastaArqGerado, pastaBak, true, 10000);

                        // Gera Arquivo Log
                        StringBuilder sb = new StringBuilder();
                        foreach (DadosParaExportarTO resulTO in listaMsgsLog)
                        {
                            sb.AppendLine(resulTO.Mensagem);
                        }

                        File.AppendAllText(pastaArqGerado, sb.ToString(), cfgApp.EncodingAlnolor);
                        // Marking comes after the write, so a crash between the two can write the
                        // same messages twice but cannot lose them.
                        LogNegocio.MarcarComoExportada(listaMsgsLog);
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region Automanager

        /// <summary>
        /// Trata o arquivo de Lock de acordo com a configuração
        /// </summary>
        /// <param name="arqLock">Caminho do arquivo</param>
        /// <param name="cf">Configuração da Loja</param>
        /// <returns>true para pode gerar os arquivos</returns>
        private Boolean TrataArquivoLockAutomanager(String arqLock, ConfiguracaoAplicacaoTO cf)
        {
            // Defaults to true, so with UsaArquivoLockAutomanager off generation goes ahead
            // without touching any lock file.
            Boolean podeGerar = true;
            try
            {
                if (cf.UsaArquivoLockAutomanager)
                {
                    if (File.Exists(arqLock))
                    {
                        FileInfo fi = new FileInfo(arqLock);
                        // Para evitar excessão no AM, espera até 10 minutos para liberar o lock
                        if (DateTime.Now.Subtract(fi.LastWriteTime).TotalMinutes <= 10)
                        {
                            podeGerar = false;
                        }
                        else
                        {
                            File.Delete(arqLock);
                            File.WriteAllText(arqLock, "MGV 6");
                        }
                    }
                    else
                    {
                        // Writing the lock before generating is what makes other readers of the
                        // same folder see the file as busy.
                        File.WriteAllText(arqLock, "MGV 6");
                    }

                }
            }
            catch (Exception e)
            {
                // Any file error blocks generation for this call, and it is tried again next time.
                podeGerar = false;
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                        GetType().ToString(), e.Message +
                                                    Environment.NewLine + "Detalhes: " + Environment.NewLine +
                                                    Metodos.NullAsString(e.InnerException) + Environment.NewLine +
                                                    Metodos.NullAsString(e.StackTrace),
                                                    CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }

            return podeGerar;
        }

        /// <summary>
        /// Exports pending messages only when a target file is configured. The lock file sits in
        /// the target's directory under NomeArqLockAutomanager. The block of messages is framed by
        /// a blank line before and after, then appended with the configured encoding.
        /// </summary>
        private void VerificaDadosAutoManager(ConfiguracaoAplicacaoTO cf)
        {
            using (AutoManagerMessageNegocio LogNegocio = new AutoManagerMessageNegocio(Loja.CodigoInt))
            {
                List<DadosParaExportarTO> listaMsgsLog = LogNegocio.Consulta_Nao_Exportadas(TipoMsgLogEnum.AutoManager);
                if (listaMsgsLog.Count > 0 && !String.IsNullOrEmpty(cf.ArquivoAutoManager))
                {
                    Boolean podeGerar = true;
                    String arqLock = Path.GetDirectoryName(cf.ArquivoAutoManager).CompositeFullPath(cf.NomeArqLockAutomanager);
                    // With the lock file option enabled, this also creates or refreshes the lock,
                    // which the finally block below removes.
                    podeGerar = this.TrataArquivoLockAutomanager(arqLock, cf);

                    if (podeGerar)
                    {
                        try
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine(string.Empty);
                            foreach (DadosParaExportarTO resulTO in listaMsgsLog)
                            {
                                sb.AppendLine(resulTO.Mensagem);
                            }
                            sb.AppendLine(string.Empty);

                            int posBarra; string nomeDir;
                            // The directory is taken up to the last backslash. A path without one
                            // makes LastIndexOf return -1 and Substring throw; the empty catch
                            // absorbs that and the messages remain unexported.
                            posBarra = cf.ArquivoAutoManager.LastIndexOf("\\");
                            nomeDir = cf.ArquivoAutoManager.Substring(0, posBarra);
                            if (!Directory.Exists(nomeDir)) Directory.CreateDirectory(nomeDir);
                            if (!File.Exists(cf.ArquivoAutoManager)) File.Create(cf.ArquivoAutoManager).Dispose();
                            File.AppendAllText(cf.ArquivoAutoManager, sb.ToString(), cf.EncodingAlnolor);
                            // Messages are marked only after the append, so a failed write keeps
                            // them for the next call.
                            LogNegocio.MarcarComoExportada(listaMsgsLog);
                        }
                        catch { }
                        finally
                        {
                            try
                            {
                                // The lock is removed whether or not the write succeeded, so the
                                // next call is not blocked for 10 minutes.
                                File.Delete(arqLock);
                            }
                            catch { }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Writes validity data of sold products into PastaIntegracaoValidade. The entity's
        /// description text is used as a format string with the current time as its argument, so
        /// the file name is stamped with the export time.
        /// </summary>
        private void VerificaExportacaoTransacao()
        {
            try
            {
                ExportacaoArquivo exportacao = new ExportacaoArquivo();
                ExportaArquivoTO exporta = new ExportaArquivoTO();

                // Exporta os dados de validade dos produtos vendidos
                exporta.EntidadeExportacao = EntidadeExportacaoEnum.DadosValidadeProdutosVendidos;
                // IncluiBarra ensures a separator between the folder and the generated file name.
                exporta.CaminhoArquivo = CfgAtual.PastaIntegracaoValidade.IncluiBarra() + string.Format(EntidadeExportacaoEnum.DadosValidadeProdutosVendidos.RecuperaDescricao(), DateTime.Now);
                exportacao.SeparadorEscolhido = String.Empty;
                exportacao.NumeroUnidadeNegocio = this.Loja.CodigoInt;
                exportacao.RealizaExportacao(exporta, this.Loja.CodigoInt);
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                    GetType().ToString(), e.Message +
                                                         Environment.NewLine + "Detalhes: " + Environment.NewLine +
                                                         Metodos.NullAsString(e.InnerException) + Environment.NewLine +
                                                         Metodos.NullAsString(e.StackTrace),
                                                         CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }

        /// <summary>
        /// Imports each PDV_VALIDADE_*.TXT file in the validity integration folder. All of them are
        /// first copied to history and their count is announced to the import state. Each file is
        /// then imported as traceable transactions and deleted on success, or moved to
        /// ARQUIVOS_COM_ERROS on failure.
        /// </summary>
        private void VerificaImportacaoTransacao()
        {
            try
            {
                string pasta = Metodos.NullAsString(CfgAtual.PastaIntegracaoValidade);
                pasta = pasta.IncluiBarra();
                ImportarArquivo impFiles = new ImportarArquivo();
                impFiles.NumeroUnidadeNegocio = Loja.CodigoInt;

                string[] arquivos = Directory.GetFiles(pasta, "PDV_VALIDADE_*.TXT");
                if (arquivos.Length > 0)
                {
                    impFiles.SalvaArqHist(arquivos, Loja.CodigoInt);
                    // One state object covers the whole batch: MarcaInicioImportacao gets the file
                    // count, and the finally below calls FimArquivo once per file whatever the
                    // outcome.
                    EstadoImportacaoNegocio EstadoNegocio = new EstadoImportacaoNegocio(Loja.CodigoInt);
                    EstadoNegocio.MarcaInicioImportacao(arquivos.Length);

                    foreach (string arquivo in arquivos)
                    {
                        try
                        {
                            // A file that imports cleanly is deleted, so it is not picked up again
                            // on the next pass.
                            impFiles.RealizaImportacao(EntidadeImportacaoEnum.TransacoesRastreaveis, arquivo, 0, EstadoNegocio, true);
                            // Após Importação o arquivo agora será deletado
                            if (File.Exists(arquivo))
                                File.Delete(arquivo);
                        }
                        catch (LogArquivoException e)
                        {
                            // Guarda erro no log
                            String msg = e.Message;
                            try
                            {
                                // The exception message may hold a numeric translation tag. For
                                // example, a message of 123 is translated and the log path is put
                                // in place of {0}. A non-numeric message makes Convert throw, and
                                // the fallback becomes message plus path.
                                msg = TraducaoAlnolor.ObtemInstancia().TraduzTag(Convert.ToInt32(e.Message));
                                msg = string.Format(msg, e.CaminhoArquivoLog);
                            }
                            catch
                            {
                                msg = e.Message + " - " + e.CaminhoArquivoLog;
                            }
                            LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                                GetType().ToString(), msg +
                                                Environment.NewLine + "Ref." + arquivo,
                                                CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
                            // Moving the file away keeps a broken file from being retried on every
                            // pass.
                            this.SalvaArquivosErrados(arquivo);
                        }
                        catch (Exception e)
                        {
                            // Guarda erro no log
                            LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                            GetType().ToString(), e.Message +
                                            Environment.NewLine + "Detalhes: " + Environment.NewLine + Metodos.NullAsString(e.InnerException) +
                                            Environment.NewLine + Metodos.NullAsString(e.StackTrace) +
                                            Environment.NewLine + "Ref." + arquivo, CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
                            this.SalvaArquivosErrados(arquivo);
                        }
                        finally
                        {
                            EstadoNegocio.FimArquivo(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Guarda erro no log
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                GetType().ToString(), e.Message +
                                                          Environment.NewLine + "Detalhes: " + Environment.NewLine + Metodos.NullAsString(e.InnerException) +
                                                          Environment.NewLine + Metodos.NullAsString(e.StackTrace), CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }

        /// <summary>
        /// Moves a file into an ARQUIVOS_COM_ERROS folder next to it, replacing any file of the
        /// same name there, so repeated failures under one name keep only the latest copy. Example:
        /// C:\IMP\PDV_VALIDADE_1.TXT goes to C:\IMP\ARQUIVOS_COM_ERROS\PDV_VALIDADE_1.TXT. If the
        /// move fails, it is only logged and the file stays where it was.
        /// </summary>
        private void SalvaArquivosErrados(string arquivo)
        {
            try
            {
                string pastaErros = Metodos.IncluiBarra(Path.GetDirectoryName(arquivo)) + @"ARQUIVOS_COM_ERROS\";
                if (!Directory.Exists(pastaErros))
                    Directory.CreateDirectory(pastaErros);
                string arquivoDestino = pastaErros + Path.GetFileName(arquivo);
                if (File.Exists(arquivoDestino)) File.Delete(arquivoDestino);
                File.Move(arquivo, arquivoDestino);
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                GetType().ToString(), "Erro ao mover arquivo: " + arquivo + Environment.NewLine + "Erro: " + e.Message,
                CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }

        /// <summary>
        /// Imports every file in the folder through ImportarArquivo. If anything was imported, it
        /// runs the load with the accumulated-requirements result. Outside store mode, for a
        /// principal store, it also raises a synchronization order whose number is not used
        /// further.
        /// </summary>
        private void EfetuaImportacao(string pastaImportacao, bool efetuaCopiaArqHist, TipoDadoEnum tipoPasta = TipoDadoEnum.Arquivos)
        {
            try
            {
                int codigoPedido = 0;
                string pasta = pastaImportacao.IncluiBarra();

                ImportarArquivo impFiles = new ImportarArquivo();
                impFiles.NumeroUnidadeNegocio = Loja.CodigoInt;

                bool importouReqAcumulados;
                // The out flag reports whether accumulated requirement data was among the imported
                // files; EfetuaCarga receives it unchanged.
                bool importou = impFiles.RealizaImportacaoDeArquivos(pasta, efetuaCopiaArqHist, Loja, true, false, out importouReqAcumulados, tipoPasta);
                if (importou)
                {
                    EfetuaCarga(importouReqAcumulados);
                    if (!InformacoesMGV.ModoLoja)
                    {
                        using (PedidoDeSincronizacaoController cPedidoDeSincronizacaoController = new PedidoDeSincronizacaoController())
                        {
                            bool marcadaComoPrincipal = Loja.EstaMarcadaComoPrincipal.HasValue &&
                                                        Loja.EstaMarcadaComoPrincipal.Value;

                            if (marcadaComoPrincipal)
                                cPedidoDeSincronizacaoController.FazPedidoDeSincronizacaoAposCargaRemota(Loja, ref codigoPedido);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Guarda erro no log
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                GetType().ToString(), e.Message +
                                                          Environment.NewLine + "Detalhes: " + Environment.NewLine + Metodos.NullAsString(e.InnerException) +
                                                          Environment.NewLine + Metodos.NullAsString(e.StackTrace), CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }

        /// <summary>
        /// Runs the communication load with CfgAtual at call time. It is used after file imports on
        /// the loop thread and after tariff imports on the worker thread, which passes false.
        /// Errors are logged, not rethrown.
        /// </summary>
        private void EfetuaCarga(bool importouReqAcumulados)
        {
            try
            {
                using (ConfiguracaoComunicacaoNegocio ConfigComController = new ConfiguracaoComunicacaoNegocio(Loja.CodigoInt))
                {
                    ConfigComController.EfetuaCarga(importouReqAcumulados, CfgAtual);
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                GetType().ToString(), e.Message +
                                                          Environment.NewLine + "Detalhes: " + Environment.NewLine + Metodos.NullAsString(e.InnerException) +
                                                          Environment.NewLine + Metodos.NullAsString(e.StackTrace), CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }


        /// <summary>
        /// Faz as verificações da loja, arquivos, sinalizações, backup, etc...
        /// </summary>
        /// <param name="pastaArquivos">Endereço da pasta de importação</param>
        /// <param name="efetuaCopiaArqHist">Indica realiza cópia do arquivo</param>
        /// <param name="padraoExitoArquivoSinalizacao">Indica se deve ser usado o padrão da carga remota para sinalizaçao</param>
        private void VerificaLoja(string pastaArquivos, bool efetuaCopiaArqHist, bool padraoExitoArquivoSinalizacao = false, bool respeitaSinalizacaoHorario = true, TipoDadoEnum tipoPasta = TipoDadoEnum.Arquivos)
        {
            // The same ImportarArquivo instance checks the signal file before importing and
            // renames it afterwards.
            ImportarArquivo impFiles = new ImportarArquivo();
            impFiles.NumeroUnidadeNegocio = Loja.CodigoInt;

            bool faz = false;
            try
            {
                // Verifica se existe o arquivo de sinalizaçao, este representa que na pasta existe algum arquivo de carga remota
                // e pode ser consumido (sendo que algum outro sistema jah sinalizou se o arquivo estah pronto para importaçao)
                if (CfgAtual != null)
                {
                    // With respeitaSinalizacaoHorario false, or with the signal option off in the
                    // configuration, the signal check is skipped and faz starts as true.
                    if (respeitaSinalizacaoHorario && CfgAtual.CargaRemotaArqSinalizacao)
                    {
                        if (padraoExitoArquivoSinalizacao)
                            faz = impFiles.VerificaArquivoSinalizacao(pastaArquivos, padraoExitoArquivoSinalizacao);
                        else
                        {
                            // Without padraoExitoArquivoSinalizacao, the caller's folder is
                            // replaced by PastaImportacaoArquivos. The signal is checked there,
                            // and that folder is what gets imported.
                            pastaArquivos = CfgAtual.PastaImportacaoArquivos.NullAsString();
                            faz = impFiles.VerificaArquivoSinalizacao(pastaArquivos, padraoExitoArquivoSinalizacao);
                        }
                    }
                    else
                    {
                        faz = true;
                    }

                    // An empty folder path cancels the import even after a signal was found.
                    if (faz)
                        faz = !string.IsNullOrEmpty(pastaArquivos);
                }

                // Verifica a hora da loja, se ela estah na HoraInical e HoraFinal para efetuar importaçao
                if (faz && respeitaSinalizacaoHorario && CfgAtual.ListaHorariosCargaRemota.Count > 0)
                {
                    faz = false;
                    foreach (var horario in CfgAtual.ListaHorariosCargaRemota)
                    {
                        if (Metodos.ComparaHora(DateTime.Now, horario.HoraInicio) >= 0 && Metodos.ComparaHora(DateTime.Now, horario.HoraTermino) <= 0)
                        {
                            faz = true;
                            break;
                        }
                    }
                }

                // Caso a sincronização global no modo loja esteja ativada, a importação não é feita.
                if (faz && !this.SincronizacaoGlobalHabilitadaNoModoLoja())
                {
                    EfetuaImportacao(pastaArquivos, efetuaCopiaArqHist, tipoPasta);
                    // EfetuaImportacao logs its own errors, so the signal file is renamed even
                    // when that import failed.
                    if (pastaArquivos != string.Empty)
                        impFiles.RenomeiaArquivoSinalizacao(pastaArquivos, padraoExitoArquivoSinalizacao);
                }
            }            
            catch (Exception e)
            {
                // Guarda erro no log
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                GetType().ToString(), e.Message +
                                                          Environment.NewLine + "Detalhes: " + Environment.NewLine + Metodos.NullAsString(e.InnerException) +
                                                          Environment.NewLine + Metodos.NullAsString(e.StackTrace), CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }

        /// <summary>
        /// Global synchronization can block imports only in store mode; outside it this always
        /// returns false.
        /// </summary>
        private bool SincronizacaoGlobalHabilitadaNoModoLoja()
        {
            bool result = false;
            if (InformacoesMGV.ModoLoja)
            {
                result = ConfiguracaoSistemaNegocio.SincronizacaoGlobalAtiva();
            }
            return result;
        }

        /// <summary>
        /// Verifica o endereco em CfgSistemaCache e tenta se conectar com o EnderecoWSGlobal
        /// em caso de sucesso atualiza o campo DataUltimaVerificaoWSGlobal.
        /// Para não travar as threads que o consomem, a tentativa de conexão
        /// é feita no máximo uma vez a cada 50 segundos.
        /// </summary>
        private void VerificaConexaoWSGlobal()
        {
            if (InformacoesMGV.ModoLoja)
            {
                // Compares loop time against 0 on the first call and 50000 afterwards.
                if (swVerificaWSGlobal.ElapsedMilliseconds > timeCheckWSGlobal)
                {
                    timeCheckWSGlobal = 50000;
                    try
                    {
                        // The watch is stopped during the probe, so connection time does not count
                        // toward the next 50 s. The finally restarts it even when the probe
                        // throws.
                        swVerificaWSGlobal.Stop();
                        if (CfgSistemaCache.SincronizacaoGlobalHabilitada)
                        {
                            // The probe uses the same contingency address, port and protocol that
                            // VerificaExportacaoTransacaoGW sends to.
                            var result = WebServiceController.VerificaConexao(CfgSistemaCache.EnderecoWSGlobal, CfgSistemaCache.PortaContingencia, CfgSistemaCache.TipoProtocoloContingencia, false);

                            if (result)
                            {
                                CfgSistemaCache.CarregaConfiguracaoAtual(); // Salva grava o registro todo: sem recarregar, desfaria o que mudou nele desde a última leitura
                                CfgSistemaCache.DataUltimaVerificaoWSGlobal = DateTime.Now;                                
                                // The timestamp is saved only after a successful connection, so it
                                // records the last time the global service answered.
                                CfgSistemaCache.Salva();
                            }
                        }
                    }
                    finally
                    {
                        swVerificaWSGlobal.Restart();
                    }
                }
            }
        }

        /// <summary>
        /// Inicializa as variáveis e a thread que controla o Start/Stop/Restart da loja
        /// </summary>
        /// <param name="loja">Loja que serah controlada</param>
        /// <param name="qtdLojas">Quantidade de lojas no sistema</param>
        public void Inicializa(LojaTO loja, int qtdLojas)
        {
            try
            {
                _Loja = loja;
                _QuantidadeLojas = qtdLojas;
                this.LojaRodando = true; // Indica que teve a inicialização
                this.threadAtiva = true;
                // Cria e inicia a thread de controle de start/stop/restart da loja
                this.threadLoja = new Thread(this.ControleLoja);
                this.threadLoja.IsBackground = true;
                this.threadLoja.Name = string.Format("threadLoja_{0:0000}", loja.CodigoInt);
                this.threadLoja.Start();
                // Registra entrada da carga remota
                using (AutoManagerMessageNegocio Sinalizador = new AutoManagerMessageNegocio(loja.CodigoInt))
                {
                    Sinalizador.RegistraInformativaSoftware(InformativaEnum.InicioCargaRemota, AppsMGV6Enum.CargaRemota,loja.CodigoInt,String.Empty);
                }

            }
            catch (Exception e)
            {
                // Guarda erro no log
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                                GetType().ToString(), e.Message +
                                                                          Environment.NewLine + "Detalhes: " + Environment.NewLine + Metodos.NullAsString(e.InnerException) +
                                                                          Environment.NewLine + Metodos.NullAsString(e.StackTrace), CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }

        }

        /// <summary>
        /// Verifica se houve alteração na conexão (utilizado para evitar efetuar uma nova instância do LojaController)
        /// </summary>
        /// <param name="novaStringConexao">Nova string de conexão para comparação</param>
        /// <returns>true se mudou, false caso contrário</returns>
        public bool ConexaoMudou(string novaStringConexao)
        {
            // A plain string comparison of the unmasked connection strings, so any textual
            // difference counts as a change.
            return _Loja.StringConexaoSenhaDesmascarada != novaStringConexao;
        }

        /// <summary>
        /// Aguarda as threads morrerem
        /// </summary>
        public void Encerra()
        {
            // Flags are cleared first and the end message is registered, with a 300 ms pause when
            // registration succeeds. The call then blocks until ControleLoja returns, which can
            // take as long as the current pass's work plus its pause. The tariff worker thread is
            // not waited for.
            try
            {
                this.NotificaEncerramento();
                // Guarda Sinalização
                using (AutoManagerMessageNegocio Sinalizador = new AutoManagerMessageNegocio(Loja.CodigoInt))
                {
                    if (Sinalizador.RegistraInformativaSoftware(InformativaEnum.FimCargaRemota, AppsMGV6Enum.CargaRemota, Loja.CodigoInt, string.Empty))
                        Thread.Sleep(300);
                }

                if (this.threadLoja != null)
                    this.threadLoja.Join();
                // Nulling the field lets a second Encerra skip the join.
                this.threadLoja = null;
            }
            catch (Exception e)
            {
                // Guarda erro no log
                LoggerApp.GeraLogCRBD(Loja.CodigoInt, MethodBase.GetCurrentMethod().Name,
                                GetType().ToString(), e.Message +
                                                          Environment.NewLine + "Detalhes: " + Environment.NewLine + Metodos.NullAsString(e.InnerException) +
                                                          Environment.NewLine + Metodos.NullAsString(e.StackTrace), CategoriaLogAplicacao.LogErroAplicacaoBancoDados);
            }
        }
        /// <summary>
        /// Envia o aviso que o loop da thread devem encerrar, porém não aguarda elas morrerem
        /// </summary>
        public void NotificaEncerramento()
        {
            // Loops see the flag at their next check: ControleLoja at the top of its loop, and
            // Funcoes.Wait through its ref argument. The tariff wait sees it within one 200 ms
            // sleep.
            this.LojaRodando = false;
            this.threadAtiva = false;
        }
    }
}
