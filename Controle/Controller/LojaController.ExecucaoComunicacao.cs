/*
 * Runs one queued communication job for a store's scales and records how it ended.
 * ExecutaComunicacao stores the job's configuration and queue item in shared fields, then either
 * tests the network manager or calls ExecutaConfiguracao. ExecutaConfiguracao prepares the scales,
 * polls until none has pending work, and folds each scale's final state into one store state.
 * While the job runs, scale progress events reach AtualizaEstadoComunicacao through
 * balanca_OnComunicacaoUpdate, which throttles them and persists them. Afterwards the store state
 * is saved to the queue and logged, alert e-mails are checked, and a result text file is written
 * from resultadoBalancasPrix, which ExecutaConfiguracao fills and ExecutaComunicacao clears in its
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Alnolor.Componentes;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Comunicacao.Balancas;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comunicacao.ConexaoPC;
using Alnolor.MGV6.Comunicacao.UsbXpc;
using Alnolor.MGV6.Comunicacao.Usb;
using Alnolor.MGV6.Negocio.Controller;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Versatil;
using Alnolor.MGV6.Comunicacao.IoT;

namespace Controle.Controller
{
    internal partial class LojaController
    {
        /// <summary>
        /// Persists one progress event for a scale. It throttles two things, the keyboard-cancel
        /// check and the frequency of progress writes, before touching the store's data, and it
        /// writes only when the stored row really differs from the event.
        /// </summary>
        private void AtualizaEstadoComunicacao(BalancaPrix balanca, AtualizacaoComunicacao e)
        {
            try
            {
                // The stopwatch is shared by every scale's events, so the lock makes the cancel
                // test run at most once per 2000 ms across all of them. On the first call the
                // stopwatch is not running, so the test runs at once.
                lock(swUltimoTesteCargaCancelada)
                {
                    if (!swUltimoTesteCargaCancelada.IsRunning || swUltimoTesteCargaCancelada.ElapsedMilliseconds >= 2000)
                    {
                        if (TestaComunicacaoCancelada())
                        {
                            // The cancel flag set here also forces the write below, even when the
                            // progress throttle would skip this event.
                            balanca.ComunicacaoCancelada = true;
                            e.Estado = EstadoComunicacaoBalancaEnum.CancelandoPorTeclado;
                        }
                        swUltimoTesteCargaCancelada.Restart();
                    }
                }
                bool atualizaPB = true;
                // Only intermediate percentages are throttled, per scale, to one write every 500
                // ms. Values of 1 or less and above 90 always pass, so the start and the end of a
                // transfer are never dropped. For example, events at 0, 300 and 600 ms for the
                // same scale are saved, skipped and saved; the stored timestamp moves only when a
                // write is allowed.
                if (e.Porcentagem > 1 && e.Porcentagem <= 90)
                {
                    lock (htAtualizaPbBalanca)
                    {
                        if (!htAtualizaPbBalanca.ContainsKey(e.Balanca))
                            htAtualizaPbBalanca.Add(e.Balanca, DateTime.Now);
                        else
                        {
                            if (DateTime.Now.Subtract(htAtualizaPbBalanca[e.Balanca]).TotalMilliseconds < 500)
                            {
                                atualizaPB = false;
                            }
                            else
                                htAtualizaPbBalanca[e.Balanca] = DateTime.Now;
                        }
                    }
                }
                if (atualizaPB || balanca.ComunicacaoCancelada)
                {
                    // The row is searched with a filter on the configuration code and located by
                    // scale code. The code check after it makes sure the located row belongs to
                    // this configuration before it is overwritten.
                    using (ConfComunicacaoBalancaNegocio neg = new ConfComunicacaoBalancaNegocio(CodigoLojaInt))
                    {
                        neg.Filtro = string.Format("{0}={1}", "CCB_CODIGO", e.ConfiguracaoBalanca);
                        if (neg.Localiza("BAL_CODIGO", e.Balanca.ToString()))
                        {
                            if (neg.Codigo == e.ConfiguracaoBalanca)
                            {
                                // Skipping unchanged rows avoids a database write for repeated
                                // events that carry the same percentage, attempt and state.
                                if (DeveSalvarNovoEstado(neg, e))
                                {
                                    neg.NumeroTentativas = e.Tentativa;
                                    neg.PercentualProgresso = e.Porcentagem;
                                    neg.CodigoEstadoBalanca = e.Estado;
                                    neg.Salva();
                                    // Once a scale reports 100%, the thread pauses for 500 ms
                                    // after saving.
                                    if (e.Porcentagem == 100)
                                        System.Threading.Thread.Sleep(500);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so whoever raised the progress event never
                // sees them.
                LoggerApp.GeraLog(CategoriaLogAplicacao.Excecao, ex, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// Returns a located configuration row for the given configuration and scale, or null when
        /// none matches. The caller owns the returned instance and must dispose it; on a miss it is
        /// disposed here before null is returned.
        /// </summary>
        private ConfComunicacaoBalancaNegocio ObtemConfigBalanca(int codigoConfig, int codigoBalanca)
        {
            ConfComunicacaoBalancaNegocio neg = new ConfComunicacaoBalancaNegocio(CodigoLojaInt);
            neg.Filtro = string.Format("{0}={1} and {2}={3}", "CCB_CODIGO", codigoConfig, "BAL_CODIGO", codigoBalanca);
            if (neg.Localiza("BAL_CODIGO", codigoBalanca.ToString()))
            {
                return neg;
            }
            neg.Dispose();
            return null;
        }

        /// <summary>
        /// Writes the attempt count, progress and state straight to the scale's row, without the
        /// change check or throttle used by AtualizaEstadoComunicacao.
        /// </summary>
        private void SalvaEstadoBalanca(int codigoConfig, int codigoBalanca, int tentativa, int percentual, EstadoComunicacaoBalancaEnum estado)
        {
            // A using block over a null reference is allowed in C#; Dispose is simply skipped, so
            // the early return below needs no extra cleanup.
            using (ConfComunicacaoBalancaNegocio neg = ObtemConfigBalanca(codigoConfig, codigoBalanca))
            {
                if (neg == null)
                    return;
                neg.NumeroTentativas = tentativa;
                neg.PercentualProgresso = percentual;
                neg.CodigoEstadoBalanca = estado;
                neg.Salva();
            }
        }

        /// <summary>
        /// True when any of the three persisted fields differ. For example, stored 40%, attempt 1
        /// and the same state against an event with 45% returns true; an identical event returns
        /// false.
        /// </summary>
        private bool DeveSalvarNovoEstado(ConfComunicacaoBalancaNegocio estadoAtual, AtualizacaoComunicacao estadoNovo)
        {
            return estadoNovo.Porcentagem != estadoAtual.PercentualProgresso || estadoAtual.NumeroTentativas != estadoNovo.Tentativa || estadoAtual.CodigoEstadoBalanca != estadoNovo.Estado;
        }

        /// <summary>
        /// Event handler attached to each scale. It forwards the sender, cast to BalancaPrix,
        /// together with the event data.
        /// </summary>
        private void balanca_OnComunicacaoUpdate(object sender, AtualizacaoComunicacao e)
        {
            AtualizaEstadoComunicacao(sender as BalancaPrix, e);
        }

        /// <summary>
        /// Runs a scale configuration to completion and returns the store-level state. The state
        /// starts as an error and is moved to success only when the wait loop finishes on its own.
        /// Keyboard cancellation, a timeout or a failing scale can still override it in the
        /// aggregation at the end.
        /// </summary>
        private EstadoComunicacaoEnum ExecutaConfiguracao()
        {
            //Ticket #37604 - O correto deve ser LogErro, pq a comunicacao apresentou erros
            EstadoComunicacaoEnum estadoLoja = EstadoComunicacaoEnum.LogErro;
            // A cancel detected before starting skips preparation and the wait loop entirely.
            if (TestaComunicacaoCancelada())
            {
                estadoLoja = EstadoComunicacaoEnum.CancelandoPorTeclado;
            }
            try
            {
                Boolean comunicacaoEstourou = false;
                // The ini file is reloaded if needed before its timeouts are copied into
                // BalancaPrix.CONSTANTES. Those values are assigned on the type, not on an
                // instance, so every scale uses them from this run on.
                MgvIni.VerificaSePrecisaRecarregar();
                BalancaPrix.CONSTANTES.TIMEOUT_COMUNICACAO = MgvIni.Controle_TimeOutVerificacaoEstadoEmMs;
                BalancaPrix.CONSTANTES.TIMEOUT_COMUNICACAO_P5_20k = MgvIni.Controle_TimeOutCargaCompletaEmMs;
                BalancaPrix.CONSTANTES.TIMEOUT_COMUNICACAO_ALTERADOS_P5_20k = MgvIni.Controle_TimeOutCargaAlteradosEmMs;

                // The wait loop runs only when PreparaBalancas reports success and no cancel was
                // detected. Otherwise the flow goes straight to state evaluation with
                // comunicacaoEstourou still false.
                if (PreparaBalancas() && estadoLoja != EstadoComunicacaoEnum.CancelandoPorTeclado)
                {
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    // Polls every 250 ms while there is pending work and the worker thread is
                    // still active. Clearing threadAtiva ends the wait early, and the branch below
                    // then treats the run as failed.
                    while ((TemPendenciasExecucao()) && threadAtiva)
                    {
                        System.Threading.Thread.Sleep(250);
                        if (stopWatch.Elapsed.TotalMinutes >= 90) //90 minutos por causa de atualização de firmware
                        {
                            comunicacaoEstourou = true;
                            break;
                        }
                    }
                    stopWatch.Stop();
                }

                // Success values depend on the configuration type: plain loads give LogSucesso,
                // XPC networks give SucessoXPC, and IoT or converter jobs give Enviada. Types not
                // listed in the switch keep the initial LogErro.
                if (estadoLoja != EstadoComunicacaoEnum.CancelandoPorTeclado)
                {
                    if ((threadAtiva) && (!comunicacaoEstourou))
                    {
                        switch (cfgComunicacao.Tipo)
                        {
                            case TipoConfiguracaoComunicacaoEnum.CargaManual:
                            case TipoConfiguracaoComunicacaoEnum.CargaAutomatica:
                            case TipoConfiguracaoComunicacaoEnum.CargaRemotaEngenharia:
                            case TipoConfiguracaoComunicacaoEnum.CargaRemotaEquipamento:
                                estadoLoja = EstadoComunicacaoEnum.LogSucesso;
                                break;
                            case TipoConfiguracaoComunicacaoEnum.RedeXPCServer:
                            case TipoConfiguracaoComunicacaoEnum.RedeXPCClient: 
                                estadoLoja = EstadoComunicacaoEnum.SucessoXPC;
                                break;
                            case TipoConfiguracaoComunicacaoEnum.ComunicacaoIoT:
                            case TipoConfiguracaoComunicacaoEnum.Conversor:
                                estadoLoja = EstadoComunicacaoEnum.Enviada;
                                break;
                        }
                    }
                    else
                    {
                        // Reached when the thread was stopped or the 90-minute limit was hit. Each
                        // type family gets its own failure value: LogErro, TimeOut or
                        // ErroNaoEnviada.
                        switch (cfgComunicacao.Tipo)
                        {
                            case TipoConfiguracaoComunicacaoEnum.CargaManual:
                            case TipoConfiguracaoComunicacaoEnum.CargaAutomatica:
                            case TipoConfiguracaoComunicacaoEnum.CargaRemotaEngenharia:
                            case TipoConfiguracaoComunicacaoEnum.CargaRemotaEquipamento:
                                estadoLoja = EstadoComunicacaoEnum.LogErro;
                                break;
                            case TipoConfiguracaoComunicacaoEnum.RedeXPCServer:
                            case TipoConfiguracaoComunicacaoEnum.RedeXPCClient:
                                estadoLoja = EstadoComunicacaoEnum.TimeOut;
                                break;
                            case TipoConfiguracaoComunicacaoEnum.ComunicacaoIoT:
                            case TipoConfiguracaoComunicacaoEnum.Conversor:
                                estadoLoja = EstadoComunicacaoEnum.ErroNaoEnviada;
                                break;
                        }
                    }
                }
                else
                {
                    // On a keyboard cancel, scales that were still waiting to start or to retry
                    // are persisted as cancelled, with attempt 1 and 0% progress. Only the stored
                    // row changes; the in-memory scale state is left as it was.
                    foreach (BalancaPrix b in balancasPrix)
                    {
                        if ((b.EstadoBalanca == EstadoComunicacaoBalancaEnum.Pendente) || (b.EstadoBalanca == EstadoComunicacaoBalancaEnum.AguardandoProximaTentativa))
                        {
                            SalvaEstadoBalanca(Convert.ToInt32(b.CodigoConfiguracaoBalanca), b.Codigo, 1, 0, Alnolor.MGV6.Comuns.Enums.EstadoComunicacaoBalancaEnum.CancelandoPorTeclado);
                        }
                    }
                }
                #region *** logs das balancas que sincronizaram ***
                //boolean usado para verificar se alguma balança apresentou erro no processo
                Boolean balancaCancelada = false;
                // Aggregation over every scale. Any scale in the cancelled state makes the store
                // state CancelandoPorTeclado. Otherwise any scale in error, any scale still
                // pending, or any scale still waiting for a retry after a timeout makes it
                // LogErro, even if the type switch above gave a success value.
                Boolean balancaComErro = false;
                foreach (BalancaPrix b in balancasPrix)
                {
                    if (b.EstadoBalanca == EstadoComunicacaoBalancaEnum.Sincronizada)
                    {
                        // Transmission time is divided by 1000 and truncated to whole seconds, so
                        // 12750 gives 12.
                        Int32 segundosTransmitindo = (int)Math.Truncate(Convert.ToDecimal(b.TempoTranmissao / 1000));
                        // The translated template receives the store code, the scale code and the
                        // seconds, in that order.
                        String msg = TraducaoAlnolor.TraduzTagCache(110041, "");
                        msg = string.Format(msg, CodigoLojaInt, b.Codigo, segundosTransmitindo);
                        LoggerApp.GeraLog(msg, CategoriaLogAplicacao.Informacao, null, "Cfg: " + b.ConfiguracaoComunicacao.Codigo, null, true, true);
                    }
                    if (b.EstadoBalanca == EstadoComunicacaoBalancaEnum.CancelandoPorTeclado)
                       balancaCancelada = true;
                    if (b.EstadoBalanca == EstadoComunicacaoBalancaEnum.Erro)
                        balancaComErro = true;
                    if (b.EstadoBalanca == EstadoComunicacaoBalancaEnum.Pendente)
                        balancaComErro = true;
                    if (b.EstadoBalanca == EstadoComunicacaoBalancaEnum.AguardandoProximaTentativa && comunicacaoEstourou) 
                        balancaComErro = true;

                    // #39562 - Salva a última Conf Balança utilizada na comunicação independente do resultado
                    try
                    {
                        // Wrapped in its own try so that a failure while saving one scale's
                        // options is logged and the loop still handles the remaining scales and
                        // the aggregation.
                        using (ConfiguracaoComunicacaoNegocio neg = new ConfiguracaoComunicacaoNegocio(CodigoLojaInt))
                        {
                            if (neg.Localiza(b.ConfiguracaoComunicacao.Codigo))
                            {
                                using (OpcoesComunicacaoNegocio op = new OpcoesComunicacaoNegocio(CodigoLojaInt))
                                {
                                    op.SalvaOpcoes(b.ConfiguracaoComunicacao.ListaOpcoesComunicacao, Int32.Parse(b.ConfiguracaoComunicacao.Codigo));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerApp.GeraLog(CategoriaLogAplicacao.Excecao, ex, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
                    }
                }
                if (balancaCancelada)
                    estadoLoja = EstadoComunicacaoEnum.CancelandoPorTeclado;
                else if (balancaComErro)
                    estadoLoja = EstadoComunicacaoEnum.LogErro;
                #endregion
                // The AutoManager registration runs on both success and failure. Its errors are
                // swallowed inside, so the result copy below always follows it.
                ConfiguracoesAutoManager();
                // The scale list is moved into resultadoBalancasPrix for GeraArquivoTXRES, and the
                // working collections are emptied for the next job. If an exception skips this
                // step, the results stay empty and the working lists are not cleared here.
                resultadoBalancasPrix.Clear();
                resultadoBalancasPrix.AddRange(balancasPrix);
                balancasPrix.Clear();
                codigoBalancasPrix.Clear();
            }
            catch (Exception e)
            {
                // Any unexpected exception makes the run an error, whatever state had been
                // computed before it.
                estadoLoja = EstadoComunicacaoEnum.LogErro;
                LoggerApp.GeraLog(CategoriaLogAplicacao.Excecao, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
            return estadoLoja;
        }
        /// <summary>
        /// Records terminal and scale openings, refreshes scale data for the AutoManager and
        /// registers the inventory, in that order. Exceptions are only logged.
        /// </summary>
        private void ConfiguracoesAutoManager()
        {
            try
            {
                //Registra a abertura do terminal
                using (AutoManagerMessageNegocio registro = new AutoManagerMessageNegocio(CodigoLojaInt))
                {
                    registro.RegistraAberturaTerminal(CodigoLojaInt);
                    //Registra a abertura das balanças
                    registro.FazAberturaTodasAsBalancas();
                    //Atualiza os dados das balanças para o automanager
                    using (BalancaNegocio balNeg = new BalancaNegocio(CodigoLojaInt))
                    {
                        balNeg.AtualizaDadosAutoManager();
                    }
                    //Registra a detecção do AutoManager
                    registro.RegistraInventario(CodigoLojaInt);
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Excecao, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// Entry point for one queue item. The shared fields must be set first, because
        /// ExecutaConfiguracao and VerificaSeEnviaEMail read cfgComunicacao rather than their
        /// arguments.
        /// </summary>
        private void ExecutaComunicacao(ConfiguracaoComunicacaoTO configuracao, FilaComunicacaoTO comunicacaoEmAndamento)
        {
            try
            {
                itemFilaComunicacao = comunicacaoEmAndamento;
                cfgComunicacao = configuracao;
                int codigoLog = 2002014;
                EstadoComunicacaoEnum estadoLoja = EstadoComunicacaoEnum.EmExecucao;

                // Management jobs skip the scale run and only test the network manager on the
                // configured serial port. The result is LogSucesso or LogErro.
                if (configuracao.Tipo == TipoConfiguracaoComunicacaoEnum.Gerenciamento)
                {
                    estadoLoja = EstadoComunicacaoEnum.LogErro;
                    if (GerenciadorDeRedeController.Testa(gerenciadorRede, configuracao.PortaSerialGerencRede, Convert.ToInt32(configuracao.Codigo)))
                        estadoLoja = EstadoComunicacaoEnum.LogSucesso;
                }
                else
                {
                    estadoLoja = ExecutaConfiguracao();
                    // Picks the log message code for the resulting state. States not listed, such
                    // as LogErro, keep the default code set above.
                    switch (estadoLoja)
                    {
                        case EstadoComunicacaoEnum.LogSucesso:
                            codigoLog = 2002013;
                            break;
                        case EstadoComunicacaoEnum.Enviada:
                            codigoLog = 2002034;
                            break;
                        case EstadoComunicacaoEnum.SucessoXPC:
                            codigoLog = 2002036;
                            break;
                        case EstadoComunicacaoEnum.ErroNaoEnviada:
                            codigoLog = 2002035;
                            break;
                        case EstadoComunicacaoEnum.TimeOut:
                            codigoLog = 2002037;
                            break;
                        //Ticket #37604
                        case EstadoComunicacaoEnum.CancelandoPorTeclado:
                            codigoLog = 2002022;
                            break;
                    }
                }
                SalvaEstadoNaFilaComunicacao(comunicacaoEmAndamento, estadoLoja);
                // XPC success and timeout states are saved to the queue but produce no
                // informational log entry here.
                if (estadoLoja != EstadoComunicacaoEnum.SucessoXPC && estadoLoja != EstadoComunicacaoEnum.TimeOut)
                    LoggerApp.GeraLog(codigoLog, CategoriaLogAplicacao.Informacao, null, string.Format("Loja: {0} Cfg: {1}", CodigoLojaInt, comunicacaoEmAndamento.CodigoConfComunicacao), null, false, true);

                // Only LogSucesso and Enviada count as success for the e-mail decision;
                // cancellation, timeout and every other state count as failure.
                VerificaSeEnviaEMail((estadoLoja == EstadoComunicacaoEnum.LogSucesso || estadoLoja == EstadoComunicacaoEnum.Enviada), configuracao);

                // The result file is written for manual and both remote load types, not for
                // automatic loads. It must be generated before the finally block clears
                // resultadoBalancasPrix.
                if (cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.CargaManual 
                 || cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.CargaRemotaEquipamento
                 || cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.CargaRemotaEngenharia)
                    GeraArquivoTXRES();

                VerificaSeEnviaMensagemIoT();
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
            finally
            {
                // Clearing here, even after an exception, stops one job's scale results from
                // leaking into the next job's result file.
                resultadoBalancasPrix.Clear();
            }
        }

        private void VerificaSeEnviaMensagemIoT()
        {
        }

        /// <summary>
        /// Writes a semicolon-separated result file that holds one line per scale from the last
        /// run. The file is overwritten on each run.
        /// </summary>
        private void GeraArquivoTXRES()
        {
            try
            {
                string arqTxt = "TXTRES.TXT";
                string pastaComum = InfoProduto.AreaSalvacaoDadosComum();

                // With more than one store, each store gets its own file in a LOG subfolder,
                // created if it is missing. For example, store 7 writes TXTRES_0007.TXT; with a
                // single store the name stays fixed in the common folder.
                if (QuantidadeLojas > 1)
                {
                    arqTxt = string.Format("TXTRES_{0:0000}.TXT", CodigoLojaInt);
                    pastaComum += "\\LOG";
                    if (!System.IO.Directory.Exists(pastaComum))
                        System.IO.Directory.CreateDirectory(pastaComum);
                }
                using (StreamWriter txt = new StreamWriter(Metodos.CompositeFullPath(pastaComum, arqTxt)))
                {
                    // When a network manager is present, it is asked for its version. A non-empty
                    // answer writes an S line with that version; an empty one writes an F line. A
                    // line holding only F always follows.
                    if (gerenciadorRede != null)
                    {
                        string versaoGerenciadorRede = gerenciadorRede.SolicitaVersao();
                        if (versaoGerenciadorRede != string.Empty)
                            txt.WriteLine("S; Gerenciador de Rede - {0}", versaoGerenciadorRede);
                        else
                            txt.WriteLine("F; Gerenciador de Rede");

                        txt.WriteLine("F");
                    }

                    // Maps final scale states to a status letter: cancelled C, not synchronised D,
                    // synchronised S. Any other state is written as F.
                    Dictionary<EstadoComunicacaoBalancaEnum, string> dicOpcoesMensagem = new Dictionary<EstadoComunicacaoBalancaEnum, string>();
                    dicOpcoesMensagem.Add(EstadoComunicacaoBalancaEnum.CancelandoPorTeclado, "C");
                    dicOpcoesMensagem.Add(EstadoComunicacaoBalancaEnum.NaoSincronizada, "D");
                    dicOpcoesMensagem.Add(EstadoComunicacaoBalancaEnum.Sincronizada, "S");

                    foreach (BalancaPrix balanca in resultadoBalancasPrix)
                    {
                        // The scale code is padded to at least two digits, so scale 3 is written
                        // as 03, followed by the current time and date. Each line reads the clock
                        // again, so lines can differ by a second.
                        if (dicOpcoesMensagem.ContainsKey(balanca.EstadoBalanca))
                            txt.WriteLine("{0};{1:00};{2};{3}", dicOpcoesMensagem[balanca.EstadoBalanca], balanca.Codigo, DateTime.Now.ToString("HH:mm:ss"), DateTime.Now.ToString("dd/MM/yyyy"));
                        else
                            txt.WriteLine("F;{0:00};{1};{2}", balanca.Codigo, DateTime.Now.ToString("HH:mm:ss"), DateTime.Now.ToString("dd/MM/yyyy"));

                    }
                    txt.WriteLine("1.6.222");
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// Sends a tolerance alert only under the two alert types listed, and only when a critical
        /// zone is configured and the absolute tolerance exceeds it. For example, zone 0.5 and
        /// tolerance -0.8 give 0.8 &gt; 0.5, so the mail is sent; with no zone set, nothing is
        /// sent.
        /// </summary>
        private void VerificaSeEnviaEMailTolerancia(int balanca, decimal tolerancia)
        {
            try
            {
                using (ConfiguracaoEmailAlertaNegocio negocio = new ConfiguracaoEmailAlertaNegocio(CodigoLojaInt))
                {
                    negocio.AtualizaDados(negocio.SelecionaPorTipoDeComunicacao(EnumTipoEmailComunicao.ToleranciaEInstalacao));

                    switch (negocio.Entidade.TipoEmailAlerta)
                    {
                        case (int)TipoEmailEnum.ComunicacaoEInstalacaoComAlertaCritico:
                        case (int)TipoEmailEnum.ComunicacaoEInstalacaoComAlertaErroOuCritico:
                            if (negocio.Entidade.ZonaCriticaCapturaZero.HasValue)
                                if (Math.Abs(tolerancia) > (decimal)negocio.Entidade.ZonaCriticaCapturaZero)
                                    FazEnvioEmail(negocio.Entidade, MontaCorpoEmail(negocio.Entidade, balanca, tolerancia, negocio.Entidade.ZonaCriticaCapturaZero));
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// Overload alert under the two listed alert types. No threshold is checked here, so every
        /// call under those types sends a mail.
        /// </summary>
        private void VerificaSeEnviaEMailSobrecarga(int balanca, decimal sobrecarga)
        {
            try
            {
                using (ConfiguracaoEmailAlertaNegocio negocio = new ConfiguracaoEmailAlertaNegocio(CodigoLojaInt))
                {
                    negocio.AtualizaDados(negocio.SelecionaPorTipoDeComunicacao(EnumTipoEmailComunicao.ToleranciaEInstalacao));

                    switch (negocio.Entidade.TipoEmailAlerta)
                    {
                        case (int)TipoEmailEnum.ComunicacaoEInstalacaoComAlertaErroCritico:
                        case (int)TipoEmailEnum.ComunicacaoEInstalacaoComAlertaErroOuCritico:
                            FazEnvioEmail(negocio.Entidade, MontaCorpoEmail(negocio.Entidade, balanca, sobrecarga));
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// Only load-type configurations can trigger this e-mail. The alert record then filters by
        /// program name, and any program name not checked here passes that filter.
        /// </summary>
        private void VerificaSeEnviaEMail(bool retornoExecucao, ConfiguracaoComunicacaoTO configuracao)
        {
            try
            {
                Boolean EnviaEmail = false;
                switch (cfgComunicacao.Tipo)
                {
                    case TipoConfiguracaoComunicacaoEnum.CargaManual:
                    case TipoConfiguracaoComunicacaoEnum.CargaAutomatica:
                    case TipoConfiguracaoComunicacaoEnum.CargaRemotaEngenharia:
                    case TipoConfiguracaoComunicacaoEnum.CargaRemotaEquipamento:
                        EnviaEmail = true;
                        break;
                }

                if (EnviaEmail)
                {
                    using (ConfiguracaoEmailAlertaNegocio negocio = new ConfiguracaoEmailAlertaNegocio(CodigoLojaInt))
                    {
                        negocio.AtualizaDados(negocio.SelecionaPorTipoDeComunicacao(EnumTipoEmailComunicao.Comunicacao));
                        Boolean enviaPorPrograma = true;
                        if (((configuracao.Programa == "MGV6") || (configuracao.Programa == "MACRO MT1")) && !negocio.Entidade.CargaManual)
                            enviaPorPrograma = false;
                        if ((configuracao.Programa == "CARGA REMOTA") && !negocio.Entidade.CargaRemota)
                            enviaPorPrograma = false;
                        if ((configuracao.Programa == "CARGA AUTOMATICA") && !negocio.Entidade.CargaAutomatica)
                            enviaPorPrograma = false;

                        if (enviaPorPrograma)
                        {
                            // Under ConfComunicacaoSomenteComAlertaErro a mail goes out only when
                            // the success flag is true, under
                            // ConfComunicacaoSomenteComAlertaCritico only when it is false, and
                            // under ConfComunicacaoComAlertaErroOuCritico always.
                            switch (negocio.Entidade.TipoEmailAlerta)
                            {
                                case (int)TipoEmailEnum.ConfComunicacaoSomenteComAlertaErro:
                                    if (retornoExecucao)
                                        FazEnvioEmail(negocio.Entidade, MontaCorpoEmail(negocio, configuracao));
                                    break;
                                case (int)TipoEmailEnum.ConfComunicacaoSomenteComAlertaCritico:
                                    if (!retornoExecucao)
                                        FazEnvioEmail(negocio.Entidade, MontaCorpoEmail(negocio, configuracao));
                                    break;
                                case (int)TipoEmailEnum.ConfComunicacaoComAlertaErroOuCritico:
                                    FazEnvioEmail(negocio.Entidade, MontaCorpoEmail(negocio, configuracao));
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, e, GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// The stored alert text and a translated message are joined with an HTML line break, and
        /// the result is then used as a format template. Placeholders may therefore sit in either
        /// part: {0} is the scale and {1} the overload.
        /// </summary>
        private string MontaCorpoEmail(EmailAlertaTO emailAlerta, int balanca, decimal sobrecarga)
        {
            string novaMensagem = string.Format("{0}<br>{1}", emailAlerta.Mensagem, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002019));
            novaMensagem = string.Format(novaMensagem, balanca, sobrecarga);
            return novaMensagem;
        }

        /// <summary>
        /// Same joining as the overload version, but here the template order is {0} scale, {1} zone
        /// and {2} tolerance, which differs from the parameter order.
        /// </summary>
        private string MontaCorpoEmail(EmailAlertaTO emailAlerta, int balanca, decimal tolerancia, decimal? zona)
        {
            string novaMensagem = string.Format("{0}<br>{1}", emailAlerta.Mensagem, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002016));
            novaMensagem = string.Format(novaMensagem, balanca, zona, tolerancia);
            return novaMensagem;
        }
    }
}
