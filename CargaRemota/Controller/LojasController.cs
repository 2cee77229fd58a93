/*
 * Runs the remote-load supervisor for this machine. Inicializa starts a control thread that keeps
 * one LojaController per running store in tabelaLojas, keyed by store code, and rereads the stores
 * list when it changes. It also starts a background thread that runs each running store's
 * auto-manager and logger checks every 10 seconds. Each control pass also reloads contingency and
 * monitor settings on a countdown, starts or stops the web service, runs the central file
 * integration, exports scheduled accumulated reports and, in central mode, logs stores sharing an
 * import folder. Both threads share threadAtiva and tabelaLojas; Encerra clears the flag and joins
 * the control thread, which closes every store before it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Formularios.Comuns;
using Alnolor.MGV6.Negocio.Persistencia;


namespace CargaRemota.Controller
{
    /// <summary>
    /// Instancia returns one lazily created shared object, but the public constructor also allows
    /// separate instances, each with its own threads and store table.
    /// </summary>
    public class LojasController
    {
        /// <summary>
        /// Runs ControleThread; Encerra joins it and then drops the reference.
        /// </summary>
        private Thread threadControle;
        /// <summary>
        /// Background thread running ControleAutoManagerELoggerAlnolor; Encerra does not join it.
        /// </summary>
        private Thread threadAutoManagerELogger;
        /// <summary>
        /// Null until CarregaCfgContingencia succeeds, and set back to null when it fails;
        /// VerificaLojas, VerificaServico and the service-monitor check all read it.
        /// </summary>
        private ConfiguracaoContingencia _Configuracao;
        private static LojasController _Instancia;
        /// <summary>
        /// Loop flag for both threads, also passed by ref to Funcoes.Wait and
        /// Funcoes.MonitoraServicosMGV6; Inicializa sets it true and Encerra sets it false.
        /// </summary>
        bool threadAtiva = false;
        /// <summary>
        /// Maps store code (CodigoInt) to its LojaController; only the control thread adds or
        /// removes entries, and the background thread reads a copy.
        /// </summary>
        Hashtable tabelaLojas = new Hashtable();
        /// <summary>
        /// Timestamp of the stores file last applied; setting it to MinValue makes the next
        /// VerificaLojas reload the stores, which several paths use to force a retry.
        /// </summary>
        DateTime ultimaAtualizacaoArquivoLojas = DateTime.MinValue;
        /// <summary>
        /// Stores read on the last reload; outside central mode ObtemCodigoDaLoja takes the first
        /// one as this machine's store. VerificaIntegracao uses its own local list of the same
        /// name.
        /// </summary>
        List<LojaTO> lstLojas = new List<LojaTO>();
        /// <summary>
        /// MinValue makes the first central-mode version check run at once.
        /// </summary>
        DateTime dataUltimoTesteDeVersao = DateTime.MinValue;
        public LojasController()
        {
        }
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
        /// Body of the control thread: repeats one pass while threadAtiva holds, waiting 3000 ms
        /// between passes, then shuts every store down. An exception escaping a pass reaches the
        /// outer catch, which logs it and leaves the loop.
        /// </summary>
        private void ControleThread()
        {
            try
            {
                LojaNegocio.ObtemLojasConfiguradas("");
                // Reset so the first VerificaLojas always reloads the store table.
                ultimaAtualizacaoArquivoLojas = DateTime.MinValue;

                // Countdown for reloading contingency and monitor settings: 0 loads on the first
                // pass, then it is set to 10 and drops by one per pass, so a reload happens every
                // 11th pass, about every 33 seconds plus the time each pass's own work takes.
                int contTempoParaAtualizaCFGContingencia = 0;
                // Stays null, which skips the service monitor, until a reload finds a nonzero
                // store code.
                ConfiguracaoMonitorTO cfgMonitor = null;
                // Measures the time since the monitor last ran; it starts with the thread, so the
                // first run comes only after TempoAlertaServicos minutes.
                var swVerificaAlertaServicos = new Stopwatch();
                swVerificaAlertaServicos.Start();
                while (threadAtiva)
                {
                    #region Verifica Configurações de Contingência

                    if (contTempoParaAtualizaCFGContingencia <= 0)
                    {
                        try
                        {
                            CarregaCfgContingencia();
                            // Outside central mode this runs before VerificaLojas has filled
                            // lstLojas, so on the first pass the code is 0 and the monitor
                            // settings wait for the next reload, 11 passes later.
                            int codigoLoja = ObtemCodigoDaLoja();
                            if (codigoLoja != 0)
                            {
                                using (ConfiguracaoMonitorNegocio cf = new ConfiguracaoMonitorNegocio(codigoLoja))
                                {
                                    cf.CarregaConfiguracaoAtualMonitor(false);
                                    cfgMonitor = cf.Entidade;
                                }
                            }
                        }
                        catch (Exception ex2)
                        {
                            LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex2.Message, CategoriaLogAplicacao.Critical);
                        }
                        finally
                        {
                            // Set in finally so a failed reload still waits the full countdown
                            // instead of retrying on every pass.
                            contTempoParaAtualizaCFGContingencia = 10;
                        }
                    }
                    else
                        contTempoParaAtualizaCFGContingencia--;
                    #endregion
                    // Order matters: VerificaServico and VerificaIntegracao read tabelaLojas and
                    // lstLojas, which VerificaLojas fills on this same pass.
                    MgvIni.VerificaSePrecisaRecarregar();
                    InicializaSincronizacaoGlobal();
                    VerificaLojas();
                    VerificaServico();
                    VerificaIntegracao();
                    VerificaExportacaoRelatoriosAcumulados();
                    if (InformacoesMGV.ModoCentral)
                        VerificaPastasIguaisImportacao();

                    // Example: with TempoAlertaServicos at 15, the monitor first runs about 15
                    // minutes after the thread starts and then about 15 minutes after each run,
                    // since Restart zeroes the stopwatch.
                    if (!InformacoesMGV.VersaoMGVGlobalClient &&
                        _Configuracao != null &&
                        !_Configuracao.ServidorEmContingencia() &&
                        cfgMonitor != null &&
                        cfgMonitor.Ativo &&
                        swVerificaAlertaServicos.Elapsed.TotalMinutes >= cfgMonitor.TempoAlertaServicos)
                    {
                        Funcoes.MonitoraServicosMGV6(ref threadAtiva, cfgMonitor.TempoAlertaServicos);
                        swVerificaAlertaServicos.Restart();
                    }

                    // The flag goes by ref, so Wait reads its current value rather than a copy
                    // taken at the call.
                    Funcoes.Wait(3000, ref threadAtiva);
                }


                // Every store is notified before any store is closed, and the table is emptied
                // only after both loops.
                foreach (int codigoLoja in tabelaLojas.Keys)
                    ((LojaController)tabelaLojas[codigoLoja]).NotificaEncerramento();

                foreach (int codigoLoja in tabelaLojas.Keys)
                    ((LojaController)tabelaLojas[codigoLoja]).Encerra();

                tabelaLojas.Clear();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.Message, CategoriaLogAplicacao.Critical);
            }
        }

        /// <summary>
        /// Not running until the first call, so that first call runs the check at once.
        /// </summary>
        private Stopwatch swVerificaPastasIguaisImportacao = new Stopwatch();
        private void VerificaPastasIguaisImportacao()
        {
            try
            {
                // After the first run, the check repeats at most once every 30 minutes.
                if (!swVerificaPastasIguaisImportacao.IsRunning || swVerificaPastasIguaisImportacao.Elapsed.TotalMinutes >= 30)
                {
                    swVerificaPastasIguaisImportacao.Restart();

                    bool executaControle = true;
                    ConfiguracaoSistemaNegocio config = null;
                    // If config comes back null or not centralized, executaControle stays true and
                    // this machine runs the check; otherwise it runs only on the machine whose
                    // addresses include IPCargaRemota.
                    ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref config);
                    if (config != null && config.UtilizaCfgServidoresCentralizada)
                    {
                        List<string> enderecoslocais = Funcoes.RetornaEnderecosComputador(true);
                        string enderecoConfigLocalAtiva = Metodos.NullAsString(config.IPCargaRemota).ToUpper();
                        executaControle = enderecoslocais.Contains(enderecoConfigLocalAtiva);
                    }


                    if (executaControle)
                    {
                        // New maps on every run, one for each kind of folder, so only stores that
                        // share a folder within this run are reported.
                        var pastaImportacaoArquivos = new Dictionary<string, string>();
                        var pastaImportacaoImagens = new Dictionary<string, string>();
                        var pastaImportacaoValidade = new Dictionary<string, string>();

                        List<LojaTO> lojas = LojaNegocio.RetornaListaSomenteLojas("");
                        bool funcValidadeProd = FuncionalidadesSistemaNegocio.FuncionalidadeAtiva(FuncionalidadesSistemaEnum.IntegracaoValidadeProduto);
                        foreach (var l in lojas)
                        {
                            // Leaves mid-list once shutdown has started.
                            if (!threadAtiva)
                                return;
                            // Only stores that have a running LojaController are checked.
                            if (tabelaLojas.ContainsKey(l.CodigoInt))
                            {
                                using (ConfiguracaoAplicacaoNegocio cfg = new ConfiguracaoAplicacaoNegocio(l.CodigoInt))
                                {
                                    cfg.CarregaConfiguracaoAtual();
                                    var configAtual = cfg.FConfiguracaoAplicacaoTO;

                                    string pastaAnalisada = configAtual.PastaImportacaoArquivos;
                                    // Each call passes the translation tag of the message for that
                                    // kind of folder.
                                    AnalisaPastaRepetida(pastaImportacaoArquivos, l, pastaAnalisada, 114622);

                                    pastaAnalisada = configAtual.PastaImportacaoImagens;
                                    AnalisaPastaRepetida(pastaImportacaoImagens, l, pastaAnalisada, 114623);

                                    // The validity folder is checked only when the
                                    // product-validity integration feature is on.
                                    if (funcValidadeProd)
                                    {
                                        pastaAnalisada = configAtual.PastaIntegracaoValidade;
                                        AnalisaPastaRepetida(pastaImportacaoValidade, l, pastaAnalisada, 114624);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex2)
            {
                LoggerApp.GeraLogCRBD(-1, MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex2.ToString(), CategoriaLogAplicacao.Critical);
            }
        }

        /// <summary>
        /// Records which stores use each folder and logs one informational message whenever a
        /// folder is already taken. Example: stores 1, 2 and 3 all using the same path give "1",
        /// then "1,2" (logged), then "1,2,3" (logged again). Empty or null folders are ignored.
        /// </summary>
        private void AnalisaPastaRepetida(Dictionary<string, string> PastasImportacaoArquivosPorLoja, LojaTO loja, string pastaAnalisada, int tagErro)
        {
            if (!string.IsNullOrEmpty(pastaAnalisada))
            {
                // Keys are trimmed paths compared by the default case-sensitive string comparer,
                // so paths that differ only in case or in a trailing separator count as different
                // folders.
                if (PastasImportacaoArquivosPorLoja.ContainsKey(pastaAnalisada.Trim()))
                {
                    PastasImportacaoArquivosPorLoja[pastaAnalisada.Trim()] = PastasImportacaoArquivosPorLoja[pastaAnalisada.Trim()] + "," + loja.Codigo;
                    // The translated text is used as a format string, receiving the accumulated
                    // code list and the trimmed folder as its two arguments.
                    string msg = TraducaoAlnolor.TraduzTagCache(tagErro, "");
                    msg = string.Format(msg, PastasImportacaoArquivosPorLoja[pastaAnalisada.Trim()], pastaAnalisada.Trim());
                    LoggerApp.GeraLogCRBD(-1, null, null, msg, CategoriaLogAplicacao.Informational);
                }
                else
                {
                    PastasImportacaoArquivosPorLoja[pastaAnalisada.Trim()] = loja.Codigo;
                }
            }
        }

        /// <summary>
        /// Runs on the first call and then at most every 30000 ms.
        /// </summary>
        private Stopwatch swExportacaoAcumulados = new Stopwatch();
        private void VerificaExportacaoRelatoriosAcumulados()
        {
            if (!swExportacaoAcumulados.IsRunning || swExportacaoAcumulados.ElapsedMilliseconds >= 30000)
            {
                swExportacaoAcumulados.Restart();

                // True means the centralized configuration applies, so the per-store address check
                // below is skipped.
                bool executaControle = false;
                ConfiguracaoSistemaNegocio config = null;
                ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref config);
                List<string> enderecoslocais = Funcoes.RetornaEnderecosComputador(true);

                // Under centralized config only the machine matching IPCargaRemota exports, and it
                // does so for every store. Without it, each store's own EndIpCargaRemota is
                // checked, and a store not matching this machine is skipped.
                if (config != null && config.UtilizaCfgServidoresCentralizada)
                {
                    executaControle = true;
                    string enderecoConfigLocalAtiva = Metodos.NullAsString(config.IPCargaRemota).ToUpper();
                    if (!enderecoslocais.Contains(enderecoConfigLocalAtiva))
                        return;
                }

                List<LojaTO> lojas = LojaNegocio.RetornaListaSomenteLojas("");
                foreach (var l in lojas)
                {
                    // Leaves mid-list once shutdown has started.
                    if (!threadAtiva)
                        return;
                    // Only stores that have a running LojaController are exported.
                    if (tabelaLojas.ContainsKey(l.CodigoInt))
                    {
                        using (ConfiguracaoAplicacaoNegocio cfgngc = new ConfiguracaoAplicacaoNegocio(l.CodigoInt))
                        {
                            cfgngc.CarregaConfiguracaoAtual();
                            var CfgAtual = cfgngc.FConfiguracaoAplicacaoTO;

                            if (!executaControle)
                            {
                                string ipCfgCargaRemota = Metodos.NullAsString(CfgAtual.EndIpCargaRemota).ToUpper();
                                if (!enderecoslocais.Contains(ipCfgCargaRemota))
                                    continue;
                            }

                            RealizaExportacaoAcumuladosLoja(l, cfgngc, CfgAtual);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports a store's accumulated reports once per day, when all three hold: the last export
        /// date is before today, at least one report is listed, and today's export time has passed.
        /// Example: with HoraParaExportar at 22:00 and the last export yesterday, a check at 21:59
        /// does nothing and the first check at or after 22:00 exports.
        /// </summary>
        private void RealizaExportacaoAcumuladosLoja(LojaTO loja, ConfiguracaoAplicacaoNegocio cfgngc, ConfiguracaoAplicacaoTO CfgAtual)
        {
            if (CfgAtual != null && CfgAtual.OpcoesAgendamentoExportacaoAcumulados.DataUltimaExportacao.Date < DateTime.Now.Date && CfgAtual.OpcoesAgendamentoExportacaoAcumulados.ListaRelatorios.Count > 0)
            {
                // Only the time of day of HoraParaExportar is used, added to today's date.
                DateTime dataParaExportar = DateTime.Now.Date.Add(Convert.ToDateTime(CfgAtual.OpcoesAgendamentoExportacaoAcumulados.HoraParaExportar).TimeOfDay);
                if (dataParaExportar <= DateTime.Now)
                {
                    // The report form works on InformacoesMGV.LojaLogada, so the global is pointed
                    // at this store during the export and restored afterwards.
                    var lojaAnterior = InformacoesMGV.LojaLogada;

                    try
                    {
                        InformacoesMGV.LojaLogada = loja;

                        using (var frDadosGerenciais = new frConsultarDadosGerenciais())
                        {
                            frDadosGerenciais.ExportaRelatorios();
                        }
                        // Reloaded before writing the date, so the save starts from the stored
                        // configuration, not from the copy read before the export.
                        cfgngc.CarregaConfiguracaoAtual();
                        cfgngc.FConfiguracaoAplicacaoTO.OpcoesAgendamentoExportacaoAcumulados.DataUltimaExportacao = DateTime.Now;
                        // If the save fails, the stored date stays old, so the next check 30
                        // seconds later exports the reports again.
                        if (!cfgngc.SalvaDadosAgendamentoExportacaoAcumulados())
                        {
                            LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), "Erro ao salvar data em SalvaDadosAgendamentoExportacaoAcumulados.", CategoriaLogAplicacao.Critical);
                        }
                    }
                    finally
                    {
                        // Restored in finally, so an exception during the export still puts the
                        // previous store back.
                        InformacoesMGV.LojaLogada = lojaAnterior;
                    }
                }
            }
        }

        /// <summary>
        /// Called on every control pass, so in central mode both controllers' Inicializa run every
        /// few seconds.
        /// </summary>
        private void InicializaSincronizacaoGlobal()
        {
            if (InformacoesMGV.ModoCentral)
            {
                AgendamentoDoPedidoController.Instancia.Inicializa();
                PedidoSincronizacaoController.Instancia.Inicializa();
            }
        }

        /// <summary>
        /// In central mode with file-based integration, imports files through the principal store.
        /// Items are imported into the principal store, and the order number it generates is used
        /// for tariff imports into every other running store.
        /// </summary>
        public void VerificaIntegracao()
        {
            // Stays 0 in the error log if the failure comes before the principal store is found.
            int codigoLojaPrincipal = 0;
            try
            {
                LojaTO lojaPrincipal = new LojaTO();
                if (InformacoesMGV.ModoCentral && PoliticaSegurancaNegocio.ObtemTipoIntegracao() == TipoCriptografiaEnum.Arquivo && tabelaLojas != null)
                {
                    List<LojaTO> lstLojas = LojaNegocio.RetornaListaSomenteLojas("");
                    // Takes the first store marked as principal.
                    lojaPrincipal = lstLojas.Find(o => o.EstaMarcadaComoPrincipal.Value);

                    // Nothing is imported unless the principal store has a running LojaController.
                    if (tabelaLojas.Contains(lojaPrincipal.CodigoInt))
                    {
                        codigoLojaPrincipal = lojaPrincipal.CodigoInt;
                        using (IntegracaoDiaSupermercadoNegocio idsNeg = new IntegracaoDiaSupermercadoNegocio(lojaPrincipal.CodigoInt))
                        {
                            if (idsNeg.ExisteArquivosParaImportar())
                            {
                                idsNeg.InicializaImportacao();
                                idsNeg.GeraHistoricoImportacao();

                                // The three lists are read once and shared by the principal and
                                // the other stores.
                                List<AbstractTO> Lstitem = idsNeg.ObtemDadosImportacao(EntidadeImportacaoEnum.Item);
                                List<AbstractTO> LstTarifasCentral = idsNeg.ObtemDadosImportacao(EntidadeImportacaoEnum.TarifasCentral);
                                List<AbstractTO> LstTarifasGrupoVenda = idsNeg.ObtemDadosImportacao(EntidadeImportacaoEnum.TarifasGrupoVenda);

                                ((LojaController)tabelaLojas[lojaPrincipal.CodigoInt]).RealizaImportacaoItem(Lstitem);
                                // Tariffs are sent to the other stores only when this order number
                                // is positive.
                                int pedidoTarifa = ((LojaController)tabelaLojas[lojaPrincipal.CodigoInt]).GeraPedidoDeEspelhoDeLoja();
                                if (pedidoTarifa > 0)
                                {
                                    foreach (int codigoLoja in tabelaLojas.Keys)
                                    {
                                        if (codigoLoja != lojaPrincipal.CodigoInt)
                                        {
                                            // Each store gets its own clones of the tariff
                                            // objects, so the asynchronous imports never work on
                                            // the same PrecoFuturoTO instances.
                                            List<AbstractTO> lstTarifasTMP = new List<AbstractTO>(), lstTarifasGVTMP = new List<AbstractTO>();
                                            foreach (var item in LstTarifasCentral)
                                                lstTarifasTMP.Add((item as PrecoFuturoTO).Clone() as PrecoFuturoTO);
                                            foreach (var item in LstTarifasGrupoVenda)
                                                lstTarifasGVTMP.Add((item as PrecoFuturoTO).Clone() as PrecoFuturoTO);

                                            ((LojaController)tabelaLojas[codigoLoja]).RealizaImportacaoTarifasAsync(lstTarifasTMP, lstTarifasGVTMP, pedidoTarifa);
                                        }
                                        // Sleeps after every key, the principal included; with
                                        // five running stores the loop adds about one second.
                                        Thread.Sleep(200);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogCRBD(codigoLojaPrincipal, MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.ToString(), CategoriaLogAplicacao.Critical);
            }

        }

        /// <summary>
        /// Returns -1 in central mode, otherwise the code of the first loaded store, or 0 when no
        /// store has been loaded yet.
        /// </summary>
        private int ObtemCodigoDaLoja()
        {
            int codigoLoja = 0;
            if (InformacoesMGV.ModoCentral)
                codigoLoja = -1;
            else if (lstLojas != null && lstLojas.Count != 0)
                codigoLoja = lstLojas[0].CodigoInt;
            return codigoLoja;
        }

        /// <summary>
        /// Keeps the web service in line with the system settings. It stops the service in
        /// contingency or when the Windows-service feature is off or unreachable, and otherwise
        /// applies the port, timeout, keyword and protocol and calls Inicializa.
        /// </summary>
        private void VerificaServico()
        {
            int codigoLoja = ObtemCodigoDaLoja();
            // Without the contingency configuration (its load failed) the web service is left as
            // it is until the next load.
            if (_Configuracao == null)
                return;
            if (!_Configuracao.ServidorEmContingencia() && ServicoEstaLigado(codigoLoja))
            {
                // With code 0 (no store known yet outside central mode) the service is neither
                // started nor stopped here.
                if (codigoLoja != 0)
                {
                    using (ConfiguracaoSistemaNegocio cfngc = new ConfiguracaoSistemaNegocio(codigoLoja))
                    {
                        cfngc.CarregaConfiguracaoAtual();

                        // If any of the four settings changed, a running service is stopped so it
                        // restarts with the new values; if none changed, the same values are
                        // reassigned and Inicializa is still called on every pass.
                        if (WcfController.Instancia.Porta != cfngc.PortaWS ||
                            WcfController.Instancia.TimeOut != cfngc.TimeOutWS ||
                            WcfController.Instancia.PalavraChave != cfngc.PalavraChaveWS ||
                            WcfController.Instancia.Protocolo != cfngc.TipoProtocoloWS)
                        {
                            if (WcfController.Instancia.IsActive)
                                WcfController.Instancia.Encerra();
                        }

                        WcfController.Instancia.Porta = cfngc.PortaWS;
                        WcfController.Instancia.PalavraChave = cfngc.PalavraChaveWS;
                        WcfController.Instancia.Protocolo = cfngc.TipoProtocoloWS;
                        WcfController.Instancia.TimeOut = cfngc.TimeOutWS;
                        WcfController.Instancia.Inicializa();
                    }
                }
            }
            else
            {
                if (WcfController.Instancia.IsActive)
                    WcfController.Instancia.Encerra();
            }
        }

        /// <summary>
        /// Returns false when the connection for that store code fails validation, so an
        /// unreachable database counts as the service being off.
        /// </summary>
        private bool ServicoEstaLigado(int codigoLoja = -1)
        {
            bool bFuncionalidadeAtiva = false;
            using (FuncionalidadesSistemaNegocio cFuncionalidadeNegocio = new FuncionalidadesSistemaNegocio(codigoLoja))
            {
                if (cFuncionalidadeNegocio.ValidaConexao(false))
                {
                    bFuncionalidadeAtiva = cFuncionalidadeNegocio.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.ServicoWindows);
                }
            }
            return bFuncionalidadeAtiva;
        }

        /// <summary>
        /// If this throws, _Configuracao stays null until the next load: VerificaLojas logs the
        /// exception and leaves the stores as they are, and the web service and the service monitor
        /// are skipped.
        /// </summary>
        private void CarregaCfgContingencia()
        {
            try
            {
                string areaSalvacaoDados = InfoProduto.AreaSalvacaoDadosComum();
                _Configuracao = new ConfiguracaoContingencia(areaSalvacaoDados);
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.Message, CategoriaLogAplicacao.Critical);
                _Configuracao = null;
            }
        }
        /// <summary>
        /// Keeps tabelaLojas in line with the stores file, using mark and sweep: every store is
        /// marked for closing, stores still listed are unmarked, and the marked ones are closed and
        /// removed.
        /// </summary>
        private void VerificaLojas()
        {
            try
            {
                if (_Configuracao.ServidorEmContingencia())
                //isso significa que o hardware deste computador perdeu conexão com o
                //hardware criptografado configurado no mgv, podendo estar rodando uma versão errada
                //então temos que encerrar todas as Lojas,
                {
                    // In contingency nothing is unmarked, so every store is closed; the timestamp
                    // reset makes the stores reload once contingency ends.
                    SinalizaLojasParaEncerrar();
                    EncerraLojasQueNaoForamSinalizadas();
                    ultimaAtualizacaoArquivoLojas = DateTime.MinValue;
                }
                else
                {
                    if (InformacoesMGV.LojaCentral != null && InformacoesMGV.ModoCentral)
                    {
                        // Checked at most hourly, and the time is recorded only after a valid
                        // connection, so an unreachable central database is retried on the next
                        // pass.
                        if (DateTime.Now.Subtract(dataUltimoTesteDeVersao).TotalMinutes > 60)
                        {
                            if (Validador.ValidaConexao(false, InformacoesMGV.LojaCentral.StringConexaoSenhaDesmascarada))
                            {
                                dataUltimoTesteDeVersao = DateTime.Now;
                                string msgVersao = Funcoes.DetectaVersaoBancoDiferenteDaApp();
                                if (msgVersao != "")
                                    LoggerApp.GeraLog(msgVersao, CategoriaLogAplicacao.Informational, true, true);
                            }
                        }
                    }

                    var dataAtualizacaoArqLojas = LojaNegocio.DataHoraUltimaAtualizacaoArqLojas();
                    // Reloads only when the file's timestamp is newer than the one last applied,
                    // or after a reset to MinValue.
                    if (ultimaAtualizacaoArquivoLojas.CompareTo(dataAtualizacaoArqLojas) < 0)
                    // se a data armazenada aqui for anterior à data da última atualização do arquivo das lojas
                    // então deve-se recarregar as informações de LojaController
                    {
                        ultimaAtualizacaoArquivoLojas = dataAtualizacaoArqLojas;
                        lstLojas = LojaNegocio.RetornaListaSomenteLojas("");
                        LojaNegocio.ObtemLojasConfiguradas("");
                        SinalizaLojasParaEncerrar();
                        try
                        {
                            foreach (LojaTO loja in lstLojas)
                            {
                                // A store already running is unmarked, and if its connection
                                // string changed, the same LojaController is closed and started
                                // again with the new store data.
                                if (tabelaLojas.Contains(loja.CodigoInt))
                                {
                                    ((LojaController)tabelaLojas[loja.CodigoInt]).DeveEncerrar = false;
                                    if (((LojaController)tabelaLojas[loja.CodigoInt]).ConexaoMudou(loja.StringConexaoSenhaDesmascarada))
                                    {
                                        ((LojaController)tabelaLojas[loja.CodigoInt]).Encerra();
                                        ((LojaController)tabelaLojas[loja.CodigoInt]).Inicializa(loja, lstLojas.Count);
                                    }
                                }
                                else
                                {
                                    // A new store starts only if its database answers; otherwise
                                    // the timestamp reset makes the next pass reload the file and
                                    // try again about 3 seconds later.
                                    if (Validador.ValidaConexao(false, loja.StringConexaoSenhaDesmascarada))
                                    {
                                        // pode ter havido uma mudança de arquivo lojas ou de parametrização
                                        // sendo assim temos que verificar se a Loja que deve ser inicializada roda o banco escolhido
                                        LojaController novaLoja = new LojaController();
                                        novaLoja.Inicializa(loja, lstLojas.Count);
                                        // Unmarked so the sweep in finally keeps it.
                                        novaLoja.DeveEncerrar = false;
                                        tabelaLojas.Add(loja.CodigoInt, novaLoja);
                                    }
                                    else
                                    {
                                        ultimaAtualizacaoArquivoLojas = DateTime.MinValue;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // In finally, so the sweep runs even if the loop throws part way.
                            EncerraLojasQueNaoForamSinalizadas();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogCRBD(-1, MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.ToString(), CategoriaLogAplicacao.Critical);
                // Pauses one second after an error before the control loop goes on.
                Thread.Sleep(1000);
            }
        }

        private void EncerraLojasQueNaoForamSinalizadas()
        {
            // esse método deve ser sempre chamado depois de SinalizaLojasParaEncerrar
            // pois sua função é encerrar/finalizar todas as threads que não receberam
            // a sinalização para ficarem ativas
            try
            {
                // Codes are gathered first and removed after the loop, since a Hashtable cannot be
                // changed while it is being enumerated.
                List<int> lojasParaRemover = new List<int>();
                foreach (LojaController loja in tabelaLojas.Values)
                {
                    if (loja.DeveEncerrar)
                    {
                        loja.Encerra();
                        // Removal uses the store's own CodigoInt, the same key used when it was
                        // added.
                        lojasParaRemover.Add(loja.Loja.CodigoInt);
                    }
                }
                foreach (int codigoLojaRemover in lojasParaRemover)
                    tabelaLojas.Remove(codigoLojaRemover);
            }
            catch (Exception ex2)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Critical, ex2, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, false);
            }
        }

        private void SinalizaLojasParaEncerrar()
        {
            // sinaliza todas as lojas ativas como passíveis de encerramento;
            // as que não forem sinalizadas novamente para continuar serão encerradas
            try
            {
                foreach (LojaController loja in tabelaLojas.Values)
                {
                    loja.DeveEncerrar = true;
                }
            }
            catch (Exception ex2)
            {
                LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex2.Message, CategoriaLogAplicacao.Critical);
            }

        }

        /// <summary>
        /// Starts the supervisor: detects central mode, flags the progress bar for remote load,
        /// registers the executable with the firewall and starts both threads.
        /// </summary>
        public void Inicializa()
        {
            try
            {
                InformacoesMGV.VerificaSeEModoCentral();
                BarraProgresso.SetEfetuandoCargaRemota(true);
                try
                {
                    // A firewall failure is logged and startup continues.
                    Funcoes.AdicionaProgramaAoFirewall("MGV6 - Carga Remota", Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), "CARGAREMOTA.EXE"));
                }
                catch (Exception ex1)
                {
                    LoggerApp.GeraLogCRTXT(System.Reflection.MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex1.Message, CategoriaLogAplicacao.Critical);
                }
                // Set before the threads start, so their loops run from the first check.
                threadAtiva = true;
                // Not marked as background, so this thread keeps the process alive until it ends.
                threadControle = new Thread(ControleThread);
                threadControle.Name = "threaCargaRemotaController";
                threadControle.Start();

                threadAutoManagerELogger = new Thread(ControleAutoManagerELoggerAlnolor);
                // Background, so it does not keep the process alive.
                threadAutoManagerELogger.IsBackground = true;
                threadAutoManagerELogger.Name = "threadAutoManagerELogger";
                threadAutoManagerELogger.Start();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.Message, CategoriaLogAplicacao.Critical);
            }
        }

        /// <summary>
        /// Every 10 seconds, runs the auto-manager and logger checks for each store that has
        /// finished starting and whose database connection checks out.
        /// </summary>
        private void ControleAutoManagerELoggerAlnolor()
        {
            while (threadAtiva)
            {
                try
                {
                    if (tabelaLojas.Count > 0)
                    {
                        // Enumerates a copy, so stores added or removed by the control thread do
                        // not disturb this loop.
                        Hashtable cloneLojas = new Hashtable(tabelaLojas);
                        foreach (LojaController Loja in cloneLojas.Values)
                        {
                            // The flag is checked per store, so shutdown stops the loop before the
                            // next store.
                            if (threadAtiva && Loja.LojaRodando) //só faz verificação caso tenha acabado a inicialização e a Loja esteja rodando 
                                if (Loja.VerificaConexaoBD())
                                {
                                    Loja.ControleAutoManager();
                                    Loja.ControleLoggerAlnolor();
                                }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.Critical, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, false);
                }
                Funcoes.Wait(10000, ref threadAtiva);
            }
        }

        /// <summary>
        /// The web service is stopped first, then the flag is cleared and the control thread
        /// joined, so the stores are closed inside ControleThread before this returns; the sync-order
        /// controllers stop last.
        /// </summary>
        public void Encerra()
        {
            try
            {
                WcfController.Instancia.Encerra();
                threadAtiva = false;
                if (threadControle != null)
                    threadControle.Join();
                // Cleared so a later Inicializa builds a new control thread; the background thread
                // is not joined and leaves its loop when it next checks the flag.
                threadControle = null;
                AgendamentoDoPedidoController.Instancia.Encerra();
                PedidoSincronizacaoController.Instancia.Encerra();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, GetType().ToString(), ex.Message, CategoriaLogAplicacao.Critical);
            }
        }
    }
}
