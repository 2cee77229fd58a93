/*
 * Feeds scales that talk over the RedeFast channel, and records what they report back. Request
 * handlers answer item, advertising message and configuration requests. Each looks up the scale's
 * data through business objects scoped to CodigoLojaInt and writes the results onto the
 * DadosRedeFast object that raised the event. If a handler fails, it nulls the properties it fills
 * and logs the error instead of rethrowing. State handlers save the load number and other data
 * each scale reports, and a log handler sends communication log events to the application logger.
 * The label helpers resolve a scale's label and, optionally, its derived labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Comunicacao.Balancas;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comunicacao.RedeFast;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Atributos;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;
using static Alnolor.MGV6.Negocio.Persistencia.LogAlnolorMessageNegocio;

namespace Controle.Controller
{
    internal partial class LojaController
    {
        /// <summary>
        /// Saves one transmission-rate sample (scale, milliseconds, bytes) for the store; errors
        /// are logged and swallowed, so a failed save never interrupts the communication that
        /// produced the sample.
        /// </summary>
        private void SalvaTaxaTransmissao(AtualizacaoComunicacao e)
        {
            try
            {
                using (TaxaTransmissaoBalancaNegocio tb = new TaxaTransmissaoBalancaNegocio(CodigoLojaInt))
                {
                    // Samples with zero or negative bytes are dropped without touching the
                    // database.
                    if (e.QuantidadeBytes > 0)
                    {
                        tb.FTaxaTransmissaoBalancaTO.CodBalanca = e.Balanca;
                        tb.FTaxaTransmissaoBalancaTO.Milissegundos = e.QuantidadeMilissegundos;
                        tb.FTaxaTransmissaoBalancaTO.Bytes = e.QuantidadeBytes;
                        tb.Salva();
                    }
                }
            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROR_COMUNICACAO, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Answers a P1 request (all items associated with the scale) or an IT request (only
        /// changed, repriced and excluded items); an IT request can be upgraded to P1 here, and
        /// glazing percentages are loaded in both cases.
        /// </summary>
        private void DadosFast_OnPedidoItens(object sender, PedidoMessage e)
        {
            try
            {
                using (ItemNegocio itens = new ItemNegocio(CodigoLojaInt))
                {
                    // The request is logged with its option as received, so an IT request later
                    // upgraded to P1 is still logged as IT.
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(e.OpcaoComunicacao == OpcoesComunicacaoEnum.P1 ? EventosLogEnumP11.P1 : EventosLogEnumP11.IT, RetornoMsgLogEnum.OK, LogAlnolorMessageNegocio.SituacaoEnum.Solicitacao, e.Balanca);

                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.P1)
                    {
                        (sender as DadosRedeFast).ItensBalanca = itens.ConsultaItensBalanca(e.Balanca, "itensAssociadosBalancaTx");
                    }
                    else // pedido IT
                    {
                        // These three flags stay false when mantemCargaDeAlterados is set, so in
                        // that case an IT request always sends only the changes.
                        bool mudaParaCargaCompleta = false;
                        bool configGlobalEhArquivo = (sender as DadosRedeFast).ComunicacaoViaArquivo;
                        bool pendenteItensIT = false;

                        if (!this.mantemCargaDeAlterados)
                        {
                            // Counts the items associated with the scale, leaving out those
                            // deactivated for it in tbBalItemDesativado.
                            int itnAssociados = itens.ConsultaQtdItensBalanca(e.Balanca, "SELECT COUNT(IB.ITN_CODIGO) FROM tbSupervisaoItemBalanca AS IB WHERE (IB.BAL_CODIGO = @BAL_CODIGO)  AND not exists(select bid.BID_CODIGO from tbBalItemDesativado BID where bid.BAL_CODIGO = ib.BAL_CODIGO and bid.ITN_CODIGO = ib.ITN_CODIGO)");
                            // Changed items are those in state 2 or 3, again without the
                            // deactivated ones.
                            int itnAlterados = itens.ConsultaQtdItensBalanca(e.Balanca, "SELECT COUNT(IB.ITN_CODIGO) FROM tbSupervisaoItemBalanca AS IB WHERE (IB.BAL_CODIGO = @BAL_CODIGO) AND (ITB_ESTADO = 2 OR ITB_ESTADO = 3) AND not exists(select bid.BID_CODIGO from tbBalItemDesativado BID where bid.BAL_CODIGO = ib.BAL_CODIGO and bid.ITN_CODIGO = ib.ITN_CODIGO)");
                            // Items queued for exclusion from this scale.
                            int itnExcluidos = itens.ConsultaQtdItensBalanca(e.Balanca, "SELECT COUNT(ITN_CODIGO) FROM tbExclusaoItemBalanca WHERE (BAL_CODIGO = @BAL_CODIGO)");

                            // Excluded items are counted on top of the changed items (price
                            // changes, state 3, are among these).
                            int itnPendentesSupervisao = itnAlterados + itnExcluidos;

                            // Switches to a full load when pending items are at least half of the
                            // associated items, unless the global mode is file. Dividing by 2.0
                            // keeps the half exact: with 9 associated items the threshold is 4.5,
                            // so 4 pending stay incremental and 5 switch. With 0 associated items,
                            // any pending item switches.
                            if ((itnPendentesSupervisao > 0) && ((itnAssociados / 2.0) <= itnPendentesSupervisao) && (!configGlobalEhArquivo))
                            {
                                mudaParaCargaCompleta = true;

                                GeraLogMudancaAlterados(TipoDadoEnum.ITENS, itnPendentesSupervisao, e.Balanca);
                            }

                            // Any pending item, even below the half threshold, counts here; in
                            // file mode this alone forces P1 below.
                            pendenteItensIT = itnPendentesSupervisao > 0;
                        }

                        // verificação caso o pedido IT esteja pedindo via arquivo, mas só o IT comunicação pela rede
                        if (mudaParaCargaCompleta || (configGlobalEhArquivo && pendenteItensIT))
                        {
                            // Both the scale's stored option for ITENS and the request's own
                            // option are set to P1, so every object holding either of them now
                            // reports a full load.
                            e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.ITENS] = OpcoesComunicacaoEnum.P1;
                            e.OpcaoComunicacao = OpcoesComunicacaoEnum.P1;
                            (sender as DadosRedeFast).ItensBalanca = itens.ConsultaItensBalanca(e.Balanca, "itensAssociadosBalancaTx");
                        }
                        else
                        {
                            (sender as DadosRedeFast).ItensBalanca = itens.ConsultaItensBalanca(e.Balanca, "itensAlteradosBalancaTx");
                            (sender as DadosRedeFast).PrecosItensBalanca = itens.ConsultaItensBalanca(e.Balanca, "precosAlteradosBalancaTx", false);
                            (sender as DadosRedeFast).ItensExcluidosBalanca = itens.ConsultaInformacaoAExcluir(e.Balanca, "itensExcluidosBalancaTx", false);
                        }
                    }

                    // Glazing percentages are sent with every item request, P1 or IT, and are
                    // loaded while the item business object is still open.
                    using (PercentualGlaciamentoNegocio pg = new PercentualGlaciamentoNegocio(CodigoLojaInt))
                    {
                        (sender as DadosRedeFast).GlaciadosBalanca = pg.SelecionaTOs();
                    }
                }
            }
            catch (Exception err)
            {
                (sender as DadosRedeFast).ItensBalanca = null;
                (sender as DadosRedeFast).PrecosItensBalanca = null;
                (sender as DadosRedeFast).ItensExcluidosBalanca = null;
                (sender as DadosRedeFast).GlaciadosBalanca = null;
                // The four lists were reset to null just before this, so a failed request leaves
                // none of this handler's data half filled.
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROR, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Fills MensagemBalanca only when the scale exists, has an advertising message code, and
        /// that message is found; in any other case the property is left as it was.
        /// </summary>
        private void DadosFast_OnPedidoMensagem(object sender, PedidoMessage e)
        {
            try
            {
                using (BalancaNegocio bn = new BalancaNegocio(CodigoLojaInt))
                {
                    if (bn.Localiza(e.Balanca))
                    {
                        // The MP request is logged only for scales that have a message assigned.
                        if (bn.CodMsgPublicitaria.HasValue)
                        {
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(EventosLogEnumP11.MP, RetornoMsgLogEnum.OK, LogAlnolorMessageNegocio.SituacaoEnum.Solicitacao, e.Balanca);

                            using (MensagemPublicitariaNegocio mpn = new MensagemPublicitariaNegocio(CodigoLojaInt))
                            {
                                // Copies the code, the date and a new list of the message's lines,
                                // so the sender's list is separate from mpn's list object.
                                if (mpn.Localiza(bn.CodMsgPublicitaria.Value))
                                {
                                    (sender as DadosRedeFast).MensagemBalanca = new MensagemPublicitariaTO();
                                    (sender as DadosRedeFast).MensagemBalanca.Codigo = mpn.Codigo;
                                    (sender as DadosRedeFast).MensagemBalanca.Data = mpn.MensagemPublicitaria.Data;
                                    (sender as DadosRedeFast).MensagemBalanca.ListaMensagemLinha = new List<MensagemLinhaTO>(mpn.ListaLinha);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                (sender as DadosRedeFast).MensagemBalanca = null;
                // Nulling MensagemBalanca before logging makes a failure look like a scale with no
                // message.
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROR, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Builds the full configuration for one scale: load number, parameters, application and
        /// system settings, labels, operators, security policy, network targets, monitor and IoT
        /// settings. Most values go straight onto the sender; the network and device values are
        /// gathered in a DadosParaRedeFastTO that is attached only at the end.
        /// </summary>
        private void DadosFast_OnPedidoConfiguracao(object sender, PedidoMessage e)
        {
            try
            {
                using (BalancaNegocio bn = new BalancaNegocio(CodigoLojaInt))
                {
                    // The program load number is read from the supervision table before the scale
                    // is located; only the tuple's first item is used.
                    var tuple = bn.SelecionaNumeroCargaProgramaPorBalancaTabelaSupervisao(e.Balanca, true);
                    int numeroCargaPrograma = tuple.Item1;

                    // If the scale is not found, no property on the sender is set.
                    if (bn.Localiza(e.Balanca))
                    {
                        // Collects the network and device values; it is attached to the sender
                        // only after every step below succeeds.
                        DadosParaRedeFastTO dadosRedeFast = new DadosParaRedeFastTO();

                        (sender as DadosRedeFast).Loja = CodigoLojaInt;
                        (sender as DadosRedeFast).Departamento = bn.CodDepartamento;
                        (sender as DadosRedeFast).NCargaBalanca = numeroCargaPrograma;
                        using (ParametroBalancaNegocio pb = new ParametroBalancaNegocio(CodigoLojaInt))
                        {
                            (sender as DadosRedeFast).ParametrosBalanca = pb.SelecionaPorCodigo(bn.CodParametro);
                        }
                        using (ConfiguracaoAplicacaoNegocio cn = new ConfiguracaoAplicacaoNegocio(CodigoLojaInt))
                        {
                            // The current configuration must be loaded before
                            // FConfiguracaoAplicacaoTO is read.
                            cn.CarregaConfiguracaoAtual();
                            (sender as DadosRedeFast).ConfiguracaoAplicacao = cn.FConfiguracaoAplicacaoTO;
                            // Breaks the stored field-order setting into the ordered list of label
                            // fields used below.
                            var ordemEtq = ConfiguracaoAplicacaoNegocio.ObtemOrdemCamposEtiqueta(cn.FConfiguracaoAplicacaoTO.OrdemCamposEtiqueta);

                            string identificacaoOrdemEtiqueta = string.Empty;
                            // Joins the Identificacao of each field's IdentificacaoParaEtiqueta
                            // attribute in label order; a field whose type has no such attribute
                            // adds nothing, because the null-conditional yields null and
                            // concatenating null appends nothing.
                            ordemEtq.ForEach(itemEtq =>
                            {
                                identificacaoOrdemEtiqueta += LeitorAtributoMGV.ObtemAtributoPeloTipo<IdentificacaoParaEtiqueta>(itemEtq.TipoDado)?.Identificacao.ToString();
                            });

                            (sender as DadosRedeFast).OrdemCamposEtiqueta = identificacaoOrdemEtiqueta;
                            // The computed order is logged only when debug logging is on.
                            if (MgvIni.Controle_GeraLogDebug)
                                LoggerApp.GeraLog($"Ordem da Etiqueta para balança  {e.Balanca} - {identificacaoOrdemEtiqueta}", CategoriaLogAplicacao.INFO);
                        }
                        // System configuration is read with the management-table store code, not
                        // this store's code.
                        using (ConfiguracaoSistemaNegocio confSistema = new ConfiguracaoSistemaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                        {
                            confSistema.CarregaConfiguracaoAtual();
                            (sender as DadosRedeFast).UnidadeDeMassa = confSistema.UnidadeMassa;
                            (sender as DadosRedeFast).UnidadeMonetaria = confSistema.UnidadeMonetaria;
                            // When the system standard is Anvisa it wins; otherwise the store's
                            // own standard is taken from the application configuration loaded
                            // above, so this must run after that block.
                            if (confSistema.PadraoDeInformacaoNutricional == EnumPadraoInfoNutricional.Anvisa)
                                (sender as DadosRedeFast).PadraoInformacaoNutricional = confSistema.PadraoDeInformacaoNutricional;
                            else
                                (sender as DadosRedeFast).PadraoInformacaoNutricional =
                                    (sender as DadosRedeFast).ConfiguracaoAplicacao.PadraoDeInformacaoNutricionalDaLoja;

                            // Defaults that hold for Portuguese: no custom net-weight legend.
                            dadosRedeFast.UtilizaLegendaPersonalisadaPesoLiquido = false;
                            dadosRedeFast.TextoLegendaPersonalizadaPesoLiquido = string.Empty;

                            //Caso idioma seja diferente de Portugues enviar campos de legnda customizada
                            if (!(TraducaoAlnolor.ObtemInstancia().IdiomaPadrao == (int)EnumTraducaoIdioma.Portugues))
                            {
                                // For any other default language, the custom net-weight legend
                                // settings from the system configuration are sent.
                                dadosRedeFast.UtilizaLegendaPersonalisadaPesoLiquido = confSistema.UtilizaLegendaPersonalisadaPesoLiquido;
                                dadosRedeFast.TextoLegendaPersonalizadaPesoLiquido = confSistema.TextoLegendaPersonalizadaPesoLiquido;
                            }

                        }
                        // Aclas scales get only the main label; all other scales get the main
                        // label plus its derived labels.
                        if ((e.ObjBalanca) is BalancaAclas)
                        {
                            (sender as DadosRedeFast).EtiquetasBalanca = SelecionaEtiquetas(bn.CodEtiqueta, false);
                        }
                        else
                            (sender as DadosRedeFast).EtiquetasBalanca = SelecionaEtiquetas(bn.CodEtiqueta);

                        using (OperadorNegocio operadorNeg = new OperadorNegocio(CodigoLojaInt))
                        {
                            (sender as DadosRedeFast).OperadoresBalanca = operadorNeg.SelecionaTOs();
                        }
                        // The policy must be loaded before FPoliticaSegurancaTO is read.
                        using (PoliticaSegurancaNegocio psn = new PoliticaSegurancaNegocio(CodigoLojaInt))
                        {
                            psn.CarregaPoliticaSegurancaAtual();
                            (sender as DadosRedeFast).PoliticaSeguranca = psn.FPoliticaSegurancaTO;

                            using (DepartamentoNegocio dn = new DepartamentoNegocio(CodigoLojaInt))
                            {
                                DepartamentoTO dp = dn.SelecionaPorCodigo(bn.CodDepartamento);
                                // When per-department audit is enabled, audit mode follows the
                                // scale's department flag; when it is disabled, audit mode is
                                // always on.
                                if (psn.FPoliticaSegurancaTO.AtivaModoAuditoriaPorDepartamento)
                                    (sender as DadosRedeFast).ModoAuditoriaLigadoDeptPrincipal = dp.AtivaModoAuditoria && psn.FPoliticaSegurancaTO.AtivaModoAuditoriaPorDepartamento;
                                else
                                    (sender as DadosRedeFast).ModoAuditoriaLigadoDeptPrincipal = true;
                            }
                        }

                        // Receives the system configuration instance from the centralized-control
                        // check below; it is disposed at the end of the success path.
                        ConfiguracaoSistemaNegocio ConfSistemaNegocio;

                        // In centralized control, web manager, MIT manager, encryption key and TCP
                        // port values come from the system configuration; otherwise they come from
                        // the control panel configuration, which uses different fields for the web
                        // manager port and the key.
                        if (ConfiguracaoSistemaNegocio.VerificaControleCentralizado(out ConfSistemaNegocio))
                        {
                            dadosRedeFast.EnviaDadosGerWeb = ConfSistemaNegocio.AtualizaIgPorta;
                            dadosRedeFast.IPGerWeb = ConfSistemaNegocio.EnderecoIpGw_Balancas;
                            dadosRedeFast.PortaGerWeb = ConfSistemaNegocio.PortaGerenciadorWeb;

                            dadosRedeFast.EnviadadosMIT = ConfSistemaNegocio.AtualizaCfgMitManager;
                            dadosRedeFast.IpMITManager = ConfSistemaNegocio.EnderecoIpMitManager;
                            dadosRedeFast.PortaMitManager = Metodos.NullAsInt(ConfSistemaNegocio.PortaMitManager);
                            dadosRedeFast.ChaveCriptografia = ConfSistemaNegocio.ChaveCriptoControle;

                            // Envio de Porta TCP
                            dadosRedeFast.EnviaDadoTCPPrix5 = ConfSistemaNegocio.AtualizaPortaTCPServer;
                            dadosRedeFast.PortaTCPPrix5 = Metodos.NullAsInt(ConfSistemaNegocio.PortaTCPServerBalanca);

                        }
                        else
                        {
                            // Settings for stores without centralized control come from the
                            // control panel configuration.
                            CfgPainelControleNegocioTO cfgPainelControle = ObtemConfiguracaoPainelControle();

                            dadosRedeFast.EnviaDadosGerWeb = cfgPainelControle.AtualizaIgPorta;
                            dadosRedeFast.IPGerWeb = cfgPainelControle.EnderecoIpGw_Balancas;
                            dadosRedeFast.PortaGerWeb = cfgPainelControle.PortaComBalEth;

                            dadosRedeFast.EnviadadosMIT = cfgPainelControle.AtualizaCfgMitManager;
                            dadosRedeFast.IpMITManager = cfgPainelControle.EnderecoIpMitManager;
                            dadosRedeFast.PortaMitManager = Metodos.NullAsInt(cfgPainelControle.PortaMitManager);
                            dadosRedeFast.ChaveCriptografia = cfgPainelControle.ChaveObrigBalEth;

                            // Envio de Porta TCP
                            dadosRedeFast.EnviaDadoTCPPrix5 = cfgPainelControle.AtualizaPortaTCPServer;
                            dadosRedeFast.PortaTCPPrix5 = Metodos.NullAsInt(cfgPainelControle.PortaTCPServerBalanca);
                        }

                        // Outside central mode, both the parent IoT device id and the monitor
                        // settings come from this store's monitor configuration. In central mode,
                        // the device id comes from the store record and the monitor settings are
                        // loaded with store code -1.
                        if (!InformacoesMGV.ModoCentral)
                        {
                            using (var cfgMonitor = new ConfiguracaoMonitorNegocio(CodigoLojaInt))
                            {
                                cfgMonitor.CarregaConfiguracaoAtualMonitor(true);

                                dadosRedeFast.IdDispositivoPaiIOT = Metodos.NullAsString(cfgMonitor.Entidade.DeviceId);
                                dadosRedeFast.ConfiguracaoMonitor = cfgMonitor.Entidade;
                            }
                        }
                        else
                        {
                            var loja = LojaNegocio.RetornaLoja(CodigoLojaInt);
                            dadosRedeFast.IdDispositivoPaiIOT = Metodos.NullAsString(loja.DeviceId);

                            using (var cfgMonitor = new ConfiguracaoMonitorNegocio(-1))
                            {
                                cfgMonitor.CarregaConfiguracaoAtualMonitor(true);

                                dadosRedeFast.ConfiguracaoMonitor = cfgMonitor.Entidade;
                            }
                        }

                        // The IoT setting is turned off on the monitor entity being sent when the
                        // MQTT message-bus feature is not active, even if the configuration
                        // enables it.
                        if (dadosRedeFast.ConfiguracaoMonitor.CfgIoTAtiva)
                        {
                            var temFuncIoT = false;
                            using (var funcionalidade = new FuncionalidadesSistemaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                            {
                                temFuncIoT = funcionalidade.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.FUNCIONALIDADE_THSAFE_MESSAGEBUS_MQTT);
                            }

                            if (!temFuncIoT)
                                dadosRedeFast.ConfiguracaoMonitor.CfgIoTAtiva = false; // forçando desativar monitoramento caso não tenha acesso a funcionalidade da thsafe
                        }

                        // Device id, shared key, serial number and manufacturing lot are always
                        // taken from this scale's own record.
                        dadosRedeFast.IdDispositivoIOT = bn.DeviceId;
                        dadosRedeFast.ChaveDispositivoIOT = bn.SharedKey;
                        dadosRedeFast.NumeroSerie = bn.NumeroSerie;
                        dadosRedeFast.LoteFabricacao = bn.LoteFabricacao;

                        (sender as DadosRedeFast).DadosParaRedeFast = dadosRedeFast;

                        // Disposes the instance returned by VerificaControleCentralizado, if any.
                        if (ConfSistemaNegocio != null)
                            ConfSistemaNegocio.Dispose();
                    }
                }
            }
            catch (Exception err)
            {
                (sender as DadosRedeFast).ParametrosBalanca = null;
                (sender as DadosRedeFast).ConfiguracaoAplicacao = null;
                (sender as DadosRedeFast).EtiquetasBalanca = null;
                (sender as DadosRedeFast).OperadoresBalanca = null;
                (sender as DadosRedeFast).PoliticaSeguranca = null;
                (sender as DadosRedeFast).DadosParaRedeFast = null;
                // The six main configuration outputs were nulled before this log; Loja,
                // Departamento, NCargaBalanca and the other properties set along the way keep
                // whatever value they reached.
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROR, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Looks up each number in the fixed array, in order, through SelecionaEtqPorNumero with
        /// true as the second argument, and returns one entry per array element in the same order.
        /// </summary>
        private List<AbstractTO> SelecionaEtiquetasPrix6Touch()
        {
            int[] codigosEtiquetas = {404,405,365,248,247,370,360,373,411,401,402,357,372,366,339,407,409,100,367,284,343,262,786,442,734,199,468};
            List<AbstractTO> etiquetas = new List<AbstractTO>();

            using (EtiquetaNegocio etNegocio = new EtiquetaNegocio(CodigoLojaInt))
            {
                foreach (int codigoEtq in codigosEtiquetas)
                {
                    etiquetas.Add(etNegocio.SelecionaEtqPorNumero(codigoEtq, true));
                }
            }

            return etiquetas;
        }

        /// <summary>
        /// Returns an empty list when no code is given or the store label is not found; otherwise
        /// maps the store label to its label code and delegates.
        /// </summary>
        private List<AbstractTO> SelecionaEtiquetas(int? codigoEtiqueta, bool selecionaSecundarias = true)
        {
            List<AbstractTO> etiquetas = new List<AbstractTO>();
            using (EtiquetaLojaNegocio eln = new EtiquetaLojaNegocio(CodigoLojaInt))
            {
                if (codigoEtiqueta.HasValue && eln.Localiza(codigoEtiqueta.Value))
                {
                    etiquetas = SelecionaEtiquetasSecundarias(eln.FEtiquetaLojaTO.CodigoEtiqueta, selecionaSecundarias);
                }
            }

            return etiquetas;
        }

        /// <summary>
        /// Returns the located label first, followed by its derived labels; if the label is not
        /// found, the list is empty.
        /// </summary>
        private List<AbstractTO> SelecionaEtiquetasSecundarias(int codigoEtiqueta, bool selecionaEtqDerivadas = true)
        {
            List<AbstractTO> etiquetas = new List<AbstractTO>();

            using (EtiquetaNegocio en = new EtiquetaNegocio(CodigoLojaInt))
            {
                if (en.Localiza(codigoEtiqueta))
                {
                    etiquetas.Add(en.etiquetaTO);

                    if (selecionaEtqDerivadas)
                    {
                        // Labels of type Balanca never have derived labels added, even when
                        // selecionaEtqDerivadas is true.
                        if (en.etiquetaTO.Tipo != (int)TipoEtiquetaEnum.Balanca)
                            etiquetas.AddRange(en.SelecionaEtiquetasSecundarias(Convert.ToInt32(en.etiquetaTO.Codigo), true));
                    }
                }
                return etiquetas;
            }
        }

        /// <summary>
        /// Saves a detailed state report: firmware version, load number, printed label count and
        /// DMP data. The last-communication state is Sim when the program's load number equals the
        /// scale's; for example, program 12 against scale 11 gives NaoIgual.
        /// </summary>
        private void balanca_OnEstadoDetalhadoBalanca(object sender, EstadoBalanca e)
        {
            try
            {
                using (BalancaNegocio bn = new BalancaNegocio(CodigoLojaInt))
                {
                    if (bn.Localiza(e.Balanca))
                    {
                        bn.VersaoBalanca = e.Versao;
                        // A value that cannot be converted throws here; the catch logs it and
                        // nothing is saved.
                        bn.NumeroCargaBalanca = Convert.ToInt32(e.NumeroCargaBalanca);
                        bn.NumeroEtiquetaImpressa = Convert.ToInt32(e.NumeroEtiquetasImpressas);
                        if (bn.NumeroCargaPrograma == bn.NumeroCargaBalanca)
                            bn.EstadoUltimaCom = EstadoBalancaControleEnum.Sim;
                        else
                            bn.EstadoUltimaCom = EstadoBalancaControleEnum.NaoIgual;
                        bn.PossuiDadosDMP = e.ConteudoDMP;
                        // Missing DMP information is stored as an empty InformacoesDMPTO rather
                        // than null.
                        bn.InformacoesDMP = e.InformacoesDMP ?? new InformacoesDMPTO();
                        bn.Salva();
                    }
                }
            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROR, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Lighter state report: only the load number and the resulting match state are updated and
        /// saved.
        /// </summary>
        private void balanca_OnEstadoBalanca(object sender, EstadoBalanca e)
        {
            try
            {
                using (BalancaNegocio bn = new BalancaNegocio(CodigoLojaInt))
                {
                    if (bn.Localiza(e.Balanca))
                    {
                        bn.NumeroCargaBalanca = Convert.ToInt32(e.NumeroCargaBalanca);
                        // The same rule as the detailed report: equal load numbers give Sim,
                        // anything else gives NaoIgual.
                        if (bn.NumeroCargaPrograma == bn.NumeroCargaBalanca)
                            bn.EstadoUltimaCom = EstadoBalancaControleEnum.Sim;
                        else
                            bn.EstadoUltimaCom = EstadoBalancaControleEnum.NaoIgual;
                        bn.Salva();
                    }
                }
            }
            catch (Exception err)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROR, err, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Routes a communication log event to the application logger, with the store code added to
        /// each entry.
        /// </summary>
        private void OnLogComunicacao(object sender, LogComunicacao e)
        {
            //ter máquinas configuradas para mensagens debugs
            if (e.InformacoesAdicionaisErro == "LOG_DEBUG")
            {
                // Events marked LOG_DEBUG are dropped unless debug logging is enabled; all other
                // events always pass.
                if (!MgvIni.Controle_GeraLogDebug)
                    return;
            }

            // An event with an exception is logged as an error, with the extra information
            // followed by the store code.
            if (e.Erro != null)
                LoggerApp.GeraLog(e.Categoria, e.Erro, e.Classe, e.Metodo, informacoesAdicionaisErro: Metodos.NullAsString(e.InformacoesAdicionaisErro) + " Loja: " + CodigoLoja);
            else
            {
                // A non-zero tag means the text is a translation template; otherwise MensagemErro
                // is logged as it is.
                if (e.TagMsg != 0)
                {
                    var msg = TraducaoAlnolor.TraduzTagCache(e.TagMsg);
                    // The translated template's placeholders are filled, in order, with
                    // ParametrosMsgTraduzida.
                    var msgTraduzida = string.Format(msg, e.ParametrosMsgTraduzida);
                    LoggerApp.GeraLog(msgTraduzida, e.Categoria, codLoja: "Loja: " + CodigoLoja);
                }
                else
                {
                    LoggerApp.GeraLog(e.MensagemErro, e.Categoria, codLoja: "Loja: " + CodigoLoja);
                }
            }
        }
    }
}
