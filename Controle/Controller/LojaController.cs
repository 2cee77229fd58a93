/*
 * Runs the background control work for one store. ControleLoja loops while threadAtiva is set, and
 * about every 10 seconds it reloads the configuration and decides whether this computer is the
 * store's control server by matching its own addresses against the configured control IP. While it
 * is the server, it keeps a GerenciadorRede in step with the panel settings and calls VerificaLoja
 * on each pass, which runs the communication queue, automatic loads, schedules and an hourly
 * duplicate-IP check. ControleValidade and VerificaEstadoBalancas are separate public entry points
 * that run on their own timers. Errors are logged through LoggerApp where they are caught, so one
 * failing pass does not stop the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;

using Alnolor.Componentes;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;
using System.Diagnostics;

namespace Controle.Controller
{
    partial class LojaController
    {
        ConfiguracaoComunicacaoTO cfgComunicacao;
        FilaComunicacaoTO itemFilaComunicacao;
        Thread threadLoja;

        /// <summary>
        /// Connection string for the store database. It is checked with Validador.ValidaConexao
        /// before configuration reads, and AddPortaSQLFirewall takes the SQL data source from it.
        /// </summary>
        private string _StringConexao;
        private string _StringConexaoBase;
        /// <summary>
        /// Set by CriaGerenciadorRede only while this computer is the control server outside
        /// central mode. ControleLoja closes it and sets it to null when the role is lost, and
        /// VerificaCargaAutomaticaGerenciadorRede does nothing while it is null.
        /// </summary>
        private GerenciadorRede gerenciadorRede;
        private DateTime dataPreparacao;
        private bool _DeveEncerrar;
        private int _QuantidadeLojas;
        private string _CodigoLoja;

        public bool DeveEncerrar
        {
            get { return _DeveEncerrar; }
            set { _DeveEncerrar = value; }
        }

        public int QuantidadeLojas
        {
            get { return _QuantidadeLojas; }
        }

        public string CodigoLoja
        {
            get
            {
                return _CodigoLoja;
            }
        }
        /// <summary>
        /// Parses the store code string with Convert.ToInt32, so a null code gives 0 and a
        /// non-numeric code throws FormatException in every caller that builds a business object
        /// for the store.
        /// </summary>
        private int CodigoLojaInt
        {
            get
            {
                return Convert.ToInt32(CodigoLoja);
            }
        }

        public bool LojaRodando
        {
            get;
            set;
        }

        /// <summary>
        /// Any failure while loading the panel configuration is swallowed and returns null.
        /// ControleLoja then skips the control-server decision for that pass, and
        /// LojaAtendidaPeloIPServidor hits an exception that it catches, so it returns false.
        /// </summary>
        private CfgPainelControleNegocioTO ObtemConfiguracaoPainelControle()
        {
            try
            {
                using (CfgPainelControleNegocio cfgPainelControleNegocio = new CfgPainelControleNegocio(CodigoLojaInt))
                    return cfgPainelControleNegocio.CarregaConfiguracaoAtual();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The current configuration is loaded before the caller's TO replaces it, so Salva runs on
        /// an object that has already read the stored record. Exceptions are not caught here and
        /// reach ControleLoja's catch.
        /// </summary>
        private void SalvaCfgPainelControle(CfgPainelControleNegocioTO cfg)
        {
            using (CfgPainelControleNegocio cfgPainelControleNegocio = new CfgPainelControleNegocio(CodigoLojaInt))
            {
                cfgPainelControleNegocio.CarregaConfiguracaoAtual();
                cfgPainelControleNegocio.cfgPainelControleNegocioTO = cfg;
                cfgPainelControleNegocio.Salva();
            }
        }

        /// <summary>
        /// Returns true only when the connection validates and the application configuration loads.
        /// On success it refreshes IntervaloVerificacaoCA, which
        /// VerificaCargaAutomaticaGerenciadorRede compares in seconds, and PastaSalvarArqMIT.
        /// </summary>
        private bool CarregaDadosCFG()
        {
            bool retorno = false;
            if (Validador.ValidaConexao(false, _StringConexao))
            {
                try
                {
                    using (ConfiguracaoAplicacaoNegocio cfgApp = new ConfiguracaoAplicacaoNegocio(CodigoLojaInt))
                    {
                        cfgApp.CarregaConfiguracaoAtual();
                        IntervaloVerificacaoCA = cfgApp.FConfiguracaoAplicacaoTO.TempoVerificaCargaAutomatica;
                        PastaSalvarArqMIT = cfgApp.FConfiguracaoAplicacaoTO.PastaComunicacaoComMitManager;
                        // A blank or whitespace-only folder, such as "  ", trims to empty and is
                        // replaced by the MIT subfolder of the common data area.
                        if (PastaSalvarArqMIT.Trim() == string.Empty)
                            PastaSalvarArqMIT = InfoProduto.AreaSalvacaoDadosComum() + "\\MIT";
                    }

                    retorno = true;

                }
                catch (Exception e)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
                }
            }

            return retorno;
        }

        /// <summary>
        /// Uses the same rule as ControleLoja: the centralized IPControle when centralized server
        /// settings are on, otherwise the panel's EndIpControle, uppercased and matched exactly
        /// against the given list. An empty IP, an invalid connection or any exception gives false,
        /// and the list is only read when an IP was found.
        /// </summary>
        public bool LojaAtendidaPeloIPServidor(ConfiguracaoSistemaNegocio cfgSistema, List<string> enderecos)
        {
            bool retorno = false;
            try
            {
                string ipServer = string.Empty;
                if (cfgSistema != null && cfgSistema.UtilizaCfgServidoresCentralizada)
                    ipServer = cfgSistema.IPControle.ToUpper();
                else
                {
                    if(Validador.ValidaConexao(false, _StringConexao))
                    {
                        CfgPainelControleNegocioTO cfgPainel = ObtemConfiguracaoPainelControle();
                        ipServer = cfgPainel.EndIpControle.ToUpper();
                    }
                }

                if (ipServer != string.Empty && enderecos.Contains(ipServer))
                    retorno = true;
                
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }

            return retorno;
        }


        /// <summary>
        /// The thread body. Each pass first decides the control-server role, at most once per
        /// intervaloParaTentarVerificarNovosComandos seconds, and then does store work only when
        /// this computer holds that role.
        /// </summary>
        private void ControleLoja()
        {
            //Quantidade de segundos para tenta verificar novos comandos de rede.
            //Durante este tempo, provavelmente a primeira verificação do status da balança já foi efetuado.
            int intervaloParaTentarVerificarNovosComandos = 10;

            // Both stay null until a manager has been built and has answered, or is not in use.
            // This makes the rebuild check below see a difference from the configured values.
            bool? comunicacaoRedeAtiva = null;
            int? portaComRedeAtiva = null;
            bool ehServidorControle = false;
            CfgPainelControleNegocioTO cfgPainelControleNegocioTO = null;

            ConfiguracaoSistemaNegocio cfgSistema = null;

            int SleepFinal = MgvIni.Controle_SleepFinal;
            int SleepInicial = MgvIni.Controle_SleepInicial;

            // These ini values are read once when the loop starts, so later changes to them take
            // effect only when ControleLoja is started again.
            limitaThreadsComunicacao = MgvIni.Controle_LimitarComunicacao;

            mantemCargaDeAlterados = MgvIni.Controle_MantemCargaAlterados;

            Stopwatch swConsultaHorario = new Stopwatch();
            while (threadAtiva)
            {
                try
                {
                    // The stopwatch is not running on the first pass, so the configuration check
                    // happens at once. After that it repeats when 10 or more seconds have passed
                    // since the last restart.
                    if (!swConsultaHorario.IsRunning || swConsultaHorario.Elapsed.TotalSeconds >= intervaloParaTentarVerificarNovosComandos)
                    {
                        swConsultaHorario.Restart();

                        // If the configuration cannot be loaded, ehServidorControle keeps the
                        // value from the previous check, so the server keeps or skips VerificaLoja
                        // as before.
                        if (CarregaDadosCFG())
                        {
                            ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref cfgSistema);

                            //Adiciona a porta SQL no controle do firewall
                            AddPortaSQLFirewall();

                            //Verifica se a loja esta trabalhando na mesma lingua da MATRIZ
                            VerificaSeNecessitaAtualizarIdioma();

                            // Addresses of this computer, compared below with the configured
                            // control IP to decide the role.
                            List<string> enderecos = Funcoes.RetornaEnderecosComputador(false);


                            cfgPainelControleNegocioTO = ObtemConfiguracaoPainelControle();
                            if (cfgPainelControleNegocioTO != null)
                            {
                                // A blank control IP is filled with this computer's first address
                                // and saved. When the panel IP is the one used below, this
                                // computer therefore becomes the control server on this same pass.
                                if (cfgPainelControleNegocioTO.EndIpControle.Trim() == String.Empty && enderecos.Count > 0)
                                {
                                    cfgPainelControleNegocioTO.EndIpControle = enderecos[0];
                                    SalvaCfgPainelControle(cfgPainelControleNegocioTO);
                                }

                                string ipServidorControle;
                                // Centralized server settings take precedence over the store's
                                // panel setting. The value is uppercased before the exact match
                                // against the address list.
                                if (cfgSistema != null && cfgSistema.UtilizaCfgServidoresCentralizada)
                                    ipServidorControle = cfgSistema.IPControle.ToUpper();
                                else

                                    ipServidorControle = cfgPainelControleNegocioTO.EndIpControle.ToUpper();

                                // This computer is the control server only when one of its own
                                // addresses equals the chosen IP.
                                if (enderecos.Contains(ipServidorControle))
                                {
                                    // In central mode no network manager is created here, but the
                                    // computer still counts as the control server.
                                    if (!InformacoesMGV.ModoCentral)
                                    {
                                        // The manager is rebuilt only when the use flag or the
                                        // serial port changes, when it was closed on losing the
                                        // control-server role, as on the first pass, or when the last
                                        // one failed to start.
                                        if (gerenciadorRede == null || comunicacaoRedeAtiva != cfgPainelControleNegocioTO.UtilizaGerencRede ||
                                            portaComRedeAtiva != cfgPainelControleNegocioTO.PortaSerialGerencRede)
                                        {
                                            //Se estiver relacionado, mata o relacionamento para criar outro na sequencia.
                                            if (gerenciadorRede != null)
                                                gerenciadorRede.Encerra();

                                            //No caso de execução centralizada, estes parâmetros são bloqueados.
                                            CriaGerenciadorRede(cfgPainelControleNegocioTO);
                                            // Saving here also stores the VersaoGerenciadorRede
                                            // that CriaGerenciadorRede just wrote into the TO.
                                            SalvaCfgPainelControle(cfgPainelControleNegocioTO);
                                            // The settings are kept only once the manager is made and
                                            // has answered (or is not used), so a manager whose port
                                            // failed to open is made again on the next pass.
                                            if (!cfgPainelControleNegocioTO.UtilizaGerencRede || cfgPainelControleNegocioTO.VersaoGerenciadorRede != string.Empty)
                                            {
                                                comunicacaoRedeAtiva = cfgPainelControleNegocioTO.UtilizaGerencRede;
                                                portaComRedeAtiva = cfgPainelControleNegocioTO.PortaSerialGerencRede;
                                            }
                                        }
                                    }
                                    ehServidorControle = true;
                                }
                                else
                                {
                                    // Losing the role closes and drops the manager, so gaining the
                                    // role again later builds a new one through the null check
                                    // above.
                                    if (gerenciadorRede != null)
                                    {
                                        gerenciadorRede.Fecha();
                                        gerenciadorRede = null;
                                    }
                                    ehServidorControle = false;
                                }

                            }
                        }
                    }

                    int tempoEspera = Funcoes.Sleep(1000, 3000, 1);
                    // Only the control server runs VerificaLoja, so queue items, schedules and
                    // automatic loads are processed on one computer per store.
                    if (ehServidorControle)
                    {
                        if (VerificaLoja() > 1)
                            tempoEspera = intervaloParaTentarVerificarNovosComandos;
                    }

                    Funcoes.Wait(tempoEspera, ref this.threadAtiva);

                }
                catch (Exception e)
                {
                    // After any error the role is cleared, so VerificaLoja is skipped until a
                    // later configuration check succeeds. The one-second sleep keeps a repeating
                    // failure from spinning the loop.
                    ehServidorControle = false;
                    LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Builds a new manager and subscribes the debug and communication-log handlers. Removing
        /// each handler before adding it leaves one subscription of each. Inicializa opens the
        /// manager with the use flag and serial port, and then SolicitaVersao's answer is written
        /// into the configuration TO, where ControleLoja reads it to decide whether to remember the
        /// settings.
        /// </summary>
        private void CriaGerenciadorRede(CfgPainelControleNegocioTO cfgPainel)
        {
            gerenciadorRede = new GerenciadorRede();
            gerenciadorRede.GeraLogDebug = MgvIni.Controle_GeraLogDebug;
            gerenciadorRede.OnDebugMsg -= new DebugHandler(OnDebugMsg);
            gerenciadorRede.OnDebugMsg += new DebugHandler(OnDebugMsg);

            gerenciadorRede.OnLogComunicacao -= new LogComunicacaoHandler(OnLogComunicacao);
            gerenciadorRede.OnLogComunicacao += new LogComunicacaoHandler(OnLogComunicacao);


            gerenciadorRede.Inicializa(cfgPainel.UtilizaGerencRede, cfgPainel.PortaSerialGerencRede);
            cfgPainel.VersaoGerenciadorRede = gerenciadorRede.SolicitaVersao();
        }

        /// <summary>
        /// _AtualizouPortaSQL is set before the attempt, so the firewall update is tried only once
        /// even if it fails. For example, "Data Source=srv,1433" gives the data source "srv,1433"
        /// to Funcoes.AdicionaPortaSQLFirewall.
        /// </summary>
        private void AddPortaSQLFirewall()
        {
            if (!_AtualizouPortaSQL)
            {
                try
                {
                    _AtualizouPortaSQL = true;
                    SqlConnectionStringBuilder sqlBuild = new SqlConnectionStringBuilder(_StringConexao);
                    string dataSource = sqlBuild.DataSource;

                    Funcoes.AdicionaPortaSQLFirewall(dataSource);
                }
                catch (Exception e)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Only in central mode, with a central store set, and at most once per 60 minutes. It maps
        /// every non-empty scale IP across all stores whose connection validates to the stores
        /// using it. An IP with more than one entry is written to the log.
        /// </summary>
        private void VerificaBalancasComIpsIguais()
        {
            try
            {
                if (InformacoesMGV.LojaCentral != null && InformacoesMGV.ModoCentral)
                {
                    if (DateTime.Now.Subtract(this.dataUltimoTesteDeBalancasComIpsIguais).TotalMinutes > 60)//Teste a cada hora
                    {
                        // The timestamp is set before the scan, so a scan that throws is not tried
                        // again for an hour.
                        dataUltimoTesteDeBalancasComIpsIguais = DateTime.Now;
                        Hashtable tabIps = new Hashtable();
                        foreach (LojaTO loja in LojaNegocio.RetornaListaSomenteLojas(""))
                        {
                            if ( Validador.ValidaConexao(false, loja.StringConexaoSenhaDesmascarada))
                            {
                                using (BalancaNegocio balNeg = new BalancaNegocio(loja.CodigoInt))
                                { 
                                    List<AbstractTO> listaBalancas = balNeg.SelecionaTOs(true);
                                    //Armazena o endereco e lojas relacionadas em uma tabela 
                                    foreach (BalancaTO balancaTO in listaBalancas)
                                    {
                                        if (!String.IsNullOrEmpty(balancaTO.EnderecoIP))
                                        {
                                            if (tabIps.ContainsKey(balancaTO.EnderecoIP))
                                            {
                                                // One entry is added per scale, not per store, so
                                                // two scales of store 3 on the same IP give the list
                                                // [3, 3] and are reported as "3,3".
                                                List<LojaTO> listaLojasTemp = (List<LojaTO>)tabIps[balancaTO.EnderecoIP];
                                                listaLojasTemp.Add(loja);
                                            }
                                            else
                                            {
                                                List<LojaTO> listaLojasTemp = new List<LojaTO>();
                                                listaLojasTemp.Add(loja);
                                                tabIps.Add(balancaTO.EnderecoIP, listaLojasTemp);
                                            }
                                        }
                                    } 
                                }
                            }
                        }

                        //Percorre a tabela e identifica os endereços repetidos
                        bool geraLog = false;
                        string formatoMsg = TraducaoAlnolor.TraduzTagCache(2002051);
                        string msg = TraducaoAlnolor.TraduzTagCache(2002052) + Environment.NewLine;

                        foreach (DictionaryEntry entry in tabIps)
                        {
                            List<LojaTO> lojasDoEndereco = (List<LojaTO>)entry.Value;
                            if (lojasDoEndereco.Count > 1)
                            {
                                // The translated format gets the IP as argument 0 and the
                                // comma-joined store codes as argument 1. Each hit adds one
                                // tab-indented line under the translated heading.
                                string tempMsg = String.Format(formatoMsg, entry.Key, RetornaCodigosLoja(lojasDoEndereco));
                                msg += "\t" + tempMsg + Environment.NewLine;
                                geraLog = true;
                            }
                        }

                        if (geraLog)
                        {
                            LoggerApp.GeraLog(msg, CategoriaLogAplicacao.DEBUG, true, true);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// Builds ",1,2" and drops the leading comma to give "1,2". An empty list would make
        /// Substring(1) throw, and the only caller passes lists with more than one item.
        /// </summary>
        private string RetornaCodigosLoja(List<LojaTO> listaLojas)
        {
            string retorno = string.Empty;
            foreach (LojaTO loja in listaLojas)
                retorno = retorno + "," + loja.Codigo;

            return retorno.Substring(1);
        }

        /// <summary>
        /// Runs only when central store data is returned. It looks up the application's default
        /// language in the store's own connection, not the head-office one, with the filter
        /// IDM_DEFAULT = 0 set. When that lookup finds the language, it is set as the store's
        /// language.
        /// </summary>
        private void VerificaSeNecessitaAtualizarIdioma()
        {
            try
            {
                LojaTO lojaTO = LojaNegocio.RetornaDadosCentral("");
                if (lojaTO != null)
                {
                    TraducaoAlnolor traducao = TraducaoAlnolor.ObtemInstancia();
                    int idiomaAplicacao = traducao.IdiomaPadrao;
                    using (IdiomaNegocio idiomaNegocio = new IdiomaNegocio(CodigoLojaInt))
                    {
                        idiomaNegocio.UtilizaConexaoMatriz = false;
                        idiomaNegocio.Filtro = "IDM_DEFAULT = 0";
                        if (idiomaNegocio.Localiza(idiomaAplicacao))
                        {
                            idiomaNegocio.DefineIdioma(idiomaAplicacao.ToString());
                        }

                    }
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// The feature flag and the interval are reread on each due check. When the feature is off,
        /// or the loop before the check throws, the stopwatch is not restarted, so the next call
        /// checks again at once.
        /// </summary>
        public void ControleValidade()
        {
            // The first call runs at once. After that, the check repeats every
            // intervaloEmMinutosValidade minutes.
            if (!swValidade.IsRunning || (swValidade.IsRunning && swValidade.Elapsed.TotalMinutes >= intervaloEmMinutosValidade))
            {
                try
                {
                    bool thControleValidadeAtiva = false;
                    ConfiguracaoAplicacaoTO cfgAppTO = null;
                    bool temPermissaoFuncValidadeThsafe = false;

                    using(FuncionalidadesSistemaNegocio funcNeg = new FuncionalidadesSistemaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                        thControleValidadeAtiva= funcNeg.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.VerificaValidade);

                    if (thControleValidadeAtiva)
                    {
                        using (ConfiguracaoAplicacaoNegocio cfgApp = new ConfiguracaoAplicacaoNegocio(CodigoLojaInt))
                        {
                            cfgAppTO = cfgApp.CarregaDadosValidade(null);
                            intervaloEmMinutosValidade = cfgAppTO.IntevaloEmMinutosParaAplicarValidade;

                            // A missing or non-positive interval falls back to 30 minutes.
                            if (intervaloEmMinutosValidade <= 0)
                                intervaloEmMinutosValidade = 30;

                            temPermissaoFuncValidadeThsafe = true;
                        }

                    }
                    if (temPermissaoFuncValidadeThsafe)
                    {
                        // The stopwatch restarts before the check runs, so the interval is counted
                        // from its start. If VerificaValidade throws, the next attempt still waits
                        // a full interval.
                        swValidade.Restart();
                        VerificaValidade(cfgAppTO);
                    }
                    else
                        swValidade.Stop();

                }
                catch (Exception e)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
                }
            }
        }

        /// <summary>
        /// First marks every transaction that has expired on the scales. It then sends up to two
        /// emails: one to the supervisor about expired items bought at the till, and one for items
        /// about to expire. Each email needs its flag on and an email code set. Exceptions reach
        /// ControleValidade's catch.
        /// </summary>
        private void VerificaValidade(ConfiguracaoAplicacaoTO cfgAppTO)
        {
            using (TransacaoBalancaNegocio transNeg = new TransacaoBalancaNegocio(CodigoLojaInt))
            {

                //Marca o flag de venciod em todas as transaçẽos que venceram nas balanças.
                transNeg.MarcaTransacoesComoVencidas();


                //Envia o aviso do produtos vencidos comprados pelo caixa
                if (cfgAppTO.EnviaEmailProdVencidoParSupervisor && cfgAppTO.CodigoEmailAvisoProdVencidoSupervisor.HasValue)
                {
                    // Only expired transactions not yet emailed are read. They are flagged as
                    // emailed only after FazEnvioEmail returns, so a failed send leaves them to be
                    // sent on a later check.
                    List<TransacaoBalancaTO> listaTransacoesVencidas = transNeg.RetornaTransacoesVencidasSemEnvioEmail();
                    if (listaTransacoesVencidas.Count > 0)
                    {
                        string assunto = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_ASSUNTO_EMAIL_VALIDADE_SUPERVISOR);
                        string msgLoja = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_LOJA);
                        LojaTO loja = LojaNegocio.RetornaLoja(CodigoLojaInt);

                        string nomeLoja = loja == null ? string.Empty : loja.Nome;
                        string mensagem = MontaCorpoEmailValidade(listaTransacoesVencidas);
                        // The body joins its parts with "<br>" breaks. Store 5 named "Centro"
                        // gives the header " 05 - Centro" with the name left-aligned in 50
                        // characters.
                        mensagem = assunto + "<br><br>" + msgLoja + string.Format(" {0:00} - {1, -50}", CodigoLojaInt, nomeLoja) + "<br><br>" + mensagem;


                        FazEnvioEmail(cfgAppTO.CodigoEmailAvisoProdVencidoSupervisor.Value, assunto, mensagem);

                        transNeg.MarcaFlagEmailEnviadoNasTransacoes();
                        LoggerApp.GeraLog(TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_EMAIL_ITENS_VENCIDOS) + " " + Environment.NewLine +
                            TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_TOTAL_ITENS) + " " + Convert.ToString(listaTransacoesVencidas.Count) + Environment.NewLine +
                            TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_LOJA) + " " + CodigoLojaInt.ToString(),
                            CategoriaLogAplicacao.INFORMACOES, false, true);
                    }
                }



                //Envia o aviso do produtos vencidos comprados pelo cliente
                if (cfgAppTO.AvisaVencimentoPorEmail && cfgAppTO.CodigoEmailAvisoProdVencido.HasValue)
                {
                    List<TransacaoBalancaTO> listaTransacoesParaVencer = transNeg.RetornaTransacoesQueEstaoParaVencer();
                    if (listaTransacoesParaVencer.Count > 0)
                    {
                        string assunto = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_ASSUNTO_EMAIL_PRODUTOS_PARA_VENCER);
                        string msgLoja = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_LOJA);
                        LojaTO loja = LojaNegocio.RetornaLoja(CodigoLojaInt);
                        string nomeLoja = loja == null ? string.Empty : loja.Nome;

                        string mensagem = MontaCorpoEmailValidade(listaTransacoesParaVencer);
                        mensagem = assunto + "<br><br>" + msgLoja + string.Format(" {0:00} - {1, -50}", CodigoLojaInt, nomeLoja) + "<br><br>" + mensagem;

                        FazEnvioEmail(cfgAppTO.CodigoEmailAvisoProdVencido.Value, assunto, mensagem);


                        LoggerApp.GeraLog(TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_EMAIL_ITENS)+ " " + Environment.NewLine +
                            TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_TOTAL_ITENS) + " " + Convert.ToString(listaTransacoesParaVencer.Count) + Environment.NewLine +
                            TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_LOJA) + " " + CodigoLojaInt.ToString(),
                            CategoriaLogAplicacao.INFORMACOES, false, true);
                    }

                }
            }
        }

        /// <summary>
        /// Runs at most one pending communication per call: the first item returned. Only when
        /// nothing is pending, any item still in ENVIADO state is set to CANCELADO. If the queue
        /// work throws, the automatic-load, schedule and duplicate-IP checks are skipped for that
        /// call.
        /// </summary>
        private int VerificaLoja()
        {
            int retorno = 0;
            try
            {
                using (FilaComunicacaoNegocio filaNeg = new FilaComunicacaoNegocio(CodigoLojaInt))
                {
                    List<AbstractTO> Comunicacoes = filaNeg.SelecionaPendencias();
                    if (Comunicacoes.Count > 0)
                        ExecutaComunicacaoPendente(filaNeg, (FilaComunicacaoTO)Comunicacoes[0]);
                    else
                    {
                        //Testa se ainda restou algum item na fila que esta em execução, que deveria ter sido cancelado                    
                        string fimExecucao = string.Format("{0}", (int)EstadoComunicacaoEnum.ENVIADO);
                        // The state filter is the numeric value of ENVIADO written as a string.
                        List<AbstractTO> listaEmExecucao = filaNeg.SelecionaPorStatus(fimExecucao, 9999999);


                        foreach (FilaComunicacaoTO tempFilaTO in listaEmExecucao)
                        {
                            // Each item is reloaded and saved through its own business object, and
                            // a failure is logged inside, so the remaining items are still
                            // cancelled.
                            SalvaEstadoNaFilaComunicacao(tempFilaTO, EstadoComunicacaoEnum.CANCELADO);
                        }
                    }
                }

                VerificaCargaAutomaticaGerenciadorRede();

                VerificaAgendamentos();

                VerificaBalancasComIpsIguais();

            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
            return retorno;
        }

        /// <summary>
        /// Método que chama a consulta de estado da balança se o tempo de refresh de consulata for atingido
        /// </summary>
        /// <returns>Verdadeiro quando foi encontrado o refresh </returns>
        public bool VerificaEstadoBalancas()
        {
            bool verificouBalancas = false;
            ConfiguracaoMonitorNegocio cfgMonitor=null;

            try
            {
                // In central mode the monitor configuration is read with code -1 instead of the
                // store's code.
                if (InformacoesMGV.ModoCentral)
                    cfgMonitor = new ConfiguracaoMonitorNegocio(-1);
                else
                    cfgMonitor = new ConfiguracaoMonitorNegocio(CodigoLojaInt);

                if (cfgMonitor.CarregaConfiguracaoAtualMonitor(false))
                {
                    TimeSpan tempoDesdeUltimaVerificacao = DateTime.Now.Subtract(ultimaVerificacaoEstado);

                    // The query runs only when the monitor is active and at least IntervaloRefresh
                    // minutes have passed since the last query. The first call compares against
                    // whatever value ultimaVerificacaoEstado starts with.
                    if (tempoDesdeUltimaVerificacao.TotalMinutes >= cfgMonitor.Entidade.IntervaloRefresh && cfgMonitor.Entidade.Ativo)
                    {
                        verificouBalancas = true;
                        using (ConsultaEstadoBalancaNegocio consultaEstadoBalancaNegocio = new ConsultaEstadoBalancaNegocio(CodigoLojaInt))
                        {
                            using (BalancaNegocio balNegTemp = new BalancaNegocio(CodigoLojaInt))
                            {

                                // Only scales marked active are queried, and their codes are
                                // converted to integers. A non-numeric code throws, and because
                                // there is no catch here the caller gets the exception.
                                List<BalancaTO> listaBalancas = balNegTemp.SelecionaTOs(true).ConvertAll<BalancaTO>(delegate (AbstractTO abstractTO) { return (BalancaTO)abstractTO; });
                                List<int> balancasAtivas = new List<int>();
                                foreach (BalancaTO balanca in listaBalancas)
                                {
                                    if (balanca.Ativa)
                                        balancasAtivas.Add(Convert.ToInt32(balanca.Codigo));
                                }

                                consultaEstadoBalancaNegocio.ConsultaDetalhesBalanca(balancasAtivas, "CONTROLE");

                                // The time is stored only after the query returns, so a query that
                                // throws is tried again on the next call.
                                ultimaVerificacaoEstado = DateTime.Now;
                            }
                        }
                    }
                }
                else
                {
                    LoggerApp.GeraLog("Não foi possível carregar as configurações do monitor!", CategoriaLogAplicacao.ERROS, null, null, null, true, true);
                }
            }
            finally
            {
                // The monitor configuration is disposed whether the check succeeds, skips or
                // throws.
                if (cfgMonitor != null)
                    cfgMonitor.Dispose();
            }


            return verificouBalancas;
        }
        
        /// <summary>
        /// At most one pass per 10 seconds. A schedule fires when its hour and minute equal the
        /// current time and it is either not restricted to a date or dated today. Keys of fired
        /// schedules are kept per day so that repeated passes within the same minute do not run it
        /// again.
        /// </summary>
        private void VerificaAgendamentos()
        {
            try
            {

                TimeSpan tSpan = new TimeSpan(DateTime.Now.Ticks - this.TempoUltimaVerificacaoAgendamento);
                if (tSpan.TotalSeconds > 10)
                {

                    // When the date changes, all earlier days are cleared, so the table only ever
                    // holds today's list.
                    if (!listaAgendamentosExecutados.Contains(DateTime.Now.Date))
                    {
                        listaAgendamentosExecutados.Clear();

                        listaAgendamentosExecutados.Add(DateTime.Now.Date, new List<string>());
                    }

                    using (AgendamentoNegocio agendNeg = new AgendamentoNegocio(CodigoLojaInt))
                    {
                        List<AbstractTO> listaAgendamentos = agendNeg.SelecionaTOs();
                        foreach (AgendamentoTO agendamentoTO in listaAgendamentos)
                        {
                            if (agendamentoTO.Ativado)
                            {
                                // The key is code, hour and minute without padding. For example,
                                // schedule 7 at 14:05 gives "7_14_5".
                                string chaveAgendamento = agendamentoTO.Codigo.ToString() + "_" + DateTime.Now.TimeOfDay.Hours.ToString() + "_" + DateTime.Now.TimeOfDay.Minutes.ToString();

                                //Verifica se esse agendamento com sua hora, já  foi executado para não executar duplicado.
                                if (!(listaAgendamentosExecutados[DateTime.Now.Date] as List<string>).Contains(chaveAgendamento))
                                {
                                    if (!agendamentoTO.PeriodoExecucao || (agendamentoTO.DataExecucao.Date == DateTime.Now.Date))
                                    {
                                        if (DateTime.Now.TimeOfDay.Hours == agendamentoTO.HoraExecucao.TimeOfDay.Hours &&
                                            DateTime.Now.TimeOfDay.Minutes == agendamentoTO.HoraExecucao.TimeOfDay.Minutes)//Horário atingido, executar
                                        {
                                            using (ConfiguracaoComunicacaoNegocio cfgNeg = new ConfiguracaoComunicacaoNegocio(CodigoLojaInt))
                                            {
                                                agendamentoTO.ConfiguracaoComunicao.Codigo = "";
                                                // The key is added only after the request is
                                                // processed. If processing throws, the rest of the
                                                // pass and the timestamp update are skipped, and the
                                                // schedule is tried again on the next call within
                                                // that minute.
                                                cfgNeg.ProcessaPedidoComunicacao(agendamentoTO.ConfiguracaoComunicao, true, Convert.ToInt32(agendamentoTO.Codigo), 0);
                                            }

                                            //Adiciona o código único para esse agendamento no dia a lista de agendamentos executados.
                                            (listaAgendamentosExecutados[DateTime.Now.Date] as List<string>).Add(chaveAgendamento);
                                        }
                                    }

                                }
                            }
                        }
                    }


                    // Updated only when the whole pass succeeds.
                    TempoUltimaVerificacaoAgendamento = DateTime.Now.Ticks;


                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// Checks only while a network manager exists, at most once per IntervaloVerificacaoCA
        /// seconds. It asks the manager which scales have changes and, when there are any, saves an
        /// automatic load request for them.
        /// </summary>
        private void VerificaCargaAutomaticaGerenciadorRede()
        {
            if (gerenciadorRede != null)
            {
                TimeSpan tSpan = new TimeSpan(DateTime.Now.Ticks - this.TempoUltimaVerificacaoCA);
                if (tSpan.TotalSeconds > IntervaloVerificacaoCA)
                {
                    List<int> balancasComAlteracoes = gerenciadorRede.ObtemBalancasParaAtualizar();

                    if (balancasComAlteracoes.Count > 0)
                    {
                        using (ConfiguracaoComunicacaoNegocio cfgNeg = new ConfiguracaoComunicacaoNegocio(CodigoLojaInt))
                        {
                            cfgNeg.SalvaPedidoCargaAutomatica(balancasComAlteracoes, 0, false);
                        }
                    }

                    // The timestamp moves even when no scale reported changes. An exception before
                    // this line leaves it unchanged, so the check runs again on the next call.
                    TempoUltimaVerificacaoCA = DateTime.Now.Ticks;
                }
            }
        }

        /// <summary>
        /// The item is reloaded by its code before the state is changed. A code that is no longer
        /// found changes nothing, and errors are logged instead of thrown.
        /// </summary>
        private void SalvaEstadoNaFilaComunicacao(FilaComunicacaoTO comunicacaoEmAndamento, EstadoComunicacaoEnum estado)
        {
            try
            {
                using (FilaComunicacaoNegocio filaNeg = new FilaComunicacaoNegocio(CodigoLojaInt))
                {
                    if (filaNeg.Localiza(Convert.ToInt32(comunicacaoEmAndamento.Codigo)))
                    {
                        filaNeg.EstadoComunicacao = estado;
                        filaNeg.Salva();
                    }
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROS, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }
    }
}
