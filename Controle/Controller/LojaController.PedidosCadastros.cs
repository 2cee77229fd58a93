/*
 * Event handlers that fill the DadosRedeFast sender with one kind of registry data (extra fields 3
 * and 4, tares, fractioners, conservations, suppliers, nutritional info) that a scale has asked
 * for. Most handlers log the request, read the row limit for their data type and scale type, and
 * then load either the full associated list (Protocolo) or only the changed and deleted rows. An
 * incremental load is turned into a full Protocolo load when the changes reach half the full set,
 * mantemCargaDeAlterados is false and the sender is not communicating via file. On any exception
 * the handler nulls the sender's lists and logs the error.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Reflection;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comunicacao.RedeFast;
using Alnolor.MGV6.Comunicacao.RedeMissao;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Exceptions;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Enums;
using Alnolor.MGV6.Negocio.Persistencia;
#endregion
namespace Controle.Controller
{
    internal partial class LojaController
    {
        #region Eventos

        #region DadosFast
        /// <summary>
        /// Loads extra fields 3 for the scale in e.Balanca and stores them on the sender, which is
        /// why every write casts sender to DadosRedeFast.
        /// </summary>
        private void DadosFast_OnPedidoCamposExtra3(object sender, PedidoMessage e)
        {
            try
            {
                using (var camposExtra3Negocio = new CampoExtra3Negocio(CodigoLojaInt))
                {
                    // The event is chosen from the option as it arrives. A later switch to
                    // Protocolo does not change this entry, so an incremental request that is
                    // upgraded is still logged with the Excel event.
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo ? EventosLogEnumP11.ParametrosBalanca_EnvioCamposExtras3Negocio_Protocolo : EventosLogEnumP11.ParametrosBalanca_EnvioCamposExtras3Negocio_Excel, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Encerrada, e.Balanca);

                    #region Obtém configurações
                    // Reads the maximum line count for this data type on this scale type. Only the
                    // first returned row is used, and when nothing is returned the sender's
                    // previous limit stays in place.
                    using (var limiteDaoDados = new LimiteDadosNegocio(CodigoLojaInt))
                    {
                        int codigoTipoBalanca = e.ObjBalanca.CodigoTipoBalanca;
                        List<AbstractTO> dadosLimites = limiteDaoDados.ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum.CampoExtra3, codigoTipoBalanca);

                        if (dadosLimites != null && dadosLimites.Count > 0)
                        {
                            var limite = dadosLimites[0] as LimiteDadoTO;

                            ((DadosRedeFast)sender).LimiteLinhasCampoExtra3 = limite.NumMaxLinhas;
                        }
                    }
                    #endregion

                    // In Protocolo mode the whole associated set is sent. No list of deleted rows
                    // is assigned, because a full load replaces everything.
                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo)
                        ((DadosRedeFast)sender).CamposExtra3Balanca = camposExtra3Negocio.ConsultaCamposExtras3AssociadosBalanca(e.Balanca, true, false);
                    else
                    {
                        // The full set is queried even in incremental mode so that it can be used
                        // as the fallback if the change volume is too large. The query with its
                        // last flag set to true returns the changed rows that are sent instead.
                        var dados = camposExtra3Negocio.ConsultaCamposExtras3AssociadosBalanca(e.Balanca, true, false);
                        ((DadosRedeFast)sender).CamposExtra3Balanca = camposExtra3Negocio.ConsultaCamposExtras3AssociadosBalanca(e.Balanca, true, true);
                        ((DadosRedeFast)sender).CamposExtra3ExcluidosBalanca = camposExtra3Negocio.ConsultaInformacaoAExcluir(e.Balanca);

                        // The number of changed rows plus deleted rows. This is the amount of
                        // incremental work measured against the full set.
                        int qtd = ((DadosRedeFast)sender).CamposExtra3Balanca.Count + ((DadosRedeFast)sender).CamposExtra3ExcluidosBalanca.Count;
                        // When mantemCargaDeAlterados is set, the incremental lists are always
                        // kept, whatever their size.
                        if (!mantemCargaDeAlterados)
                        {
                            // The switch happens when changes reach half of the full set. For
                            // example, with dados.Count = 10 and qtd = 6, 5.0 <= 6 switches, while
                            // qtd = 4 keeps the incremental lists. The 2.0 divisor avoids integer
                            // truncation for odd counts. A qtd of 0 never switches, and file-based
                            // communication never switches.
                            if ((qtd > 0) && ((dados.Count / 2.0) <= qtd) && (!((DadosRedeFast)sender).ComunicacaoViaArquivo))
                            {
                                GeraLogMudancaAlterados(TipoDadoEnum.CampoExtra3, qtd, e.Balanca);
                                // Both the request and the scale's stored configuration for this
                                // data type are set to Protocolo. The consumer therefore treats
                                // the payload as a full load, and the deleted list is cleared
                                // because it no longer applies.
                                e.OpcaoComunicacao = OpcoesComunicacaoEnum.Protocolo;
                                e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra3] = OpcoesComunicacaoEnum.Protocolo;
                                ((DadosRedeFast)sender).CamposExtra3Balanca = dados;
                                ((DadosRedeFast)sender).CamposExtra3ExcluidosBalanca.Clear();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ((DadosRedeFast)sender).CamposExtra3Balanca = null;
                ((DadosRedeFast)sender).CamposExtra3ExcluidosBalanca = null;
                // Any failure leaves both lists null for the sender and is logged, like the other
                // handlers.
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
                return;
            }
        }
        /// <summary>
        /// Same flow as the extra fields 3 handler, applied to extra fields 4 and their own limit
        /// and list properties on the sender.
        /// </summary>
        private void DadosFast_OnPedidoCamposExtra4(object sender, PedidoMessage e)
        {
            try
            {
                using (var camposExtra4Negocio = new CampoExtra4Negocio(CodigoLojaInt))
                {
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo ? EventosLogEnumP11.ParametrosBalanca_EnvioCamposExtras4Negocio_Protocolo : EventosLogEnumP11.ParametrosBalanca_EnvioCamposExtras4Negocio_Excel, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Encerrada, e.Balanca);
                    #region Obtém configurações
                    using (var limiteDaoDados = new LimiteDadosNegocio(CodigoLojaInt))
                    {
                        int codigoTipoBalanca = e.ObjBalanca.CodigoTipoBalanca;
                        List<AbstractTO> dadosLimites = limiteDaoDados.ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum.CampoExtra4, codigoTipoBalanca);

                        if (dadosLimites != null && dadosLimites.Count > 0)
                        {
                            var limite = dadosLimites[0] as LimiteDadoTO;

                            ((DadosRedeFast)sender).LimiteLinhasCampoExtra4 = limite.NumMaxLinhas;
                        }
                    }
                    #endregion

                    // A full associated list is sent for Protocolo requests; otherwise both the
                    // full set and the changed set are queried.
                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo)
                        ((DadosRedeFast)sender).CamposExtra4Balanca = camposExtra4Negocio.ConsultaCamposExtras4AssociadosBalanca(e.Balanca, true, false);
                    else
                    {
                        var dados = camposExtra4Negocio.ConsultaCamposExtras4AssociadosBalanca(e.Balanca, true, false);
                        ((DadosRedeFast)sender).CamposExtra4Balanca = camposExtra4Negocio.ConsultaCamposExtras4AssociadosBalanca(e.Balanca, true, true);
                        ((DadosRedeFast)sender).CamposExtra4ExcluidosBalanca = camposExtra4Negocio.ConsultaInformacaoAExcluir(e.Balanca);

                        // The changed plus deleted count is compared against half of dados.Count
                        // below, following the same rule as the other incremental handlers.
                        int qtd = ((DadosRedeFast)sender).CamposExtra4Balanca.Count + ((DadosRedeFast)sender).CamposExtra4ExcluidosBalanca.Count;


                        if (!mantemCargaDeAlterados)
                        {
                            if ((qtd > 0) && ((dados.Count / 2.0) <= qtd) &&(!((DadosRedeFast)sender).ComunicacaoViaArquivo))
                            {
                                GeraLogMudancaAlterados(TipoDadoEnum.CampoExtra4, qtd, e.Balanca);
                                e.OpcaoComunicacao = OpcoesComunicacaoEnum.Protocolo;
                                // Setting this configuration entry records the move to Protocolo
                                // on the scale object for extra fields 4.
                                e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra4] = OpcoesComunicacaoEnum.Protocolo;
                                ((DadosRedeFast)sender).CamposExtra4Balanca = dados;
                                ((DadosRedeFast)sender).CamposExtra4ExcluidosBalanca.Clear();

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ((DadosRedeFast)sender).CamposExtra4Balanca = null;
                ((DadosRedeFast)sender).CamposExtra4ExcluidosBalanca = null;
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
                return;
            }
        }
        /// <summary>
        /// Tares have no row limit and no incremental mode. Only a Protocolo request fills
        /// TarasBalanca, and any other option leaves the sender's tare list untouched.
        /// </summary>
        private void DadosFast_OnPedidoTaras(object sender, PedidoMessage e)
        {
            try
            {
                using (var tarasNegocio = new TaraNegocio(CodigoLojaInt))
                {
                    // The log event here does not depend on the communication option.
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(EventosLogEnumP11.ParametrosBalanca_EnvioTaras, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Encerrada, e.Balanca);

                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo)
                        ((DadosRedeFast)sender).TarasBalanca = tarasNegocio.ConsultaTarasAssociadasBalanca(e.Balanca);
                }
            }
            catch (Exception ex)
            {
                ((DadosRedeFast)sender).TarasBalanca = null;
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
                return;
            }
        }
        /// <summary>
        /// Fractioners follow the same pattern, but the business object is given the name of the
        /// query to run, selecting the full, changed or deleted set.
        /// </summary>
        private void DadosFast_OnPedidoFracionadores(object sender, PedidoMessage e)
        {
            try
            {
                using (var fracionadoresNegocio = new FracionadorNegocio(CodigoLojaInt))
                {
                    // As in the other handlers, the logged event reflects the option before any
                    // switch to Protocolo.
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo ? EventosLogEnumP11.ParametrosBalanca_EnvioFracionadoresNegocio_Protocolo : EventosLogEnumP11.ParametrosBalanca_EnvioFracionadoresNegocio_Excel, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Encerrada, e.Balanca);

                    #region Obtém configurações
                    using (var limiteDaoDados = new LimiteDadosNegocio(CodigoLojaInt))
                    {
                        int codigoTipoBalanca = e.ObjBalanca.CodigoTipoBalanca;
                        List<AbstractTO> dadosLimites = limiteDaoDados.ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum.Fracionador, codigoTipoBalanca);

                        if (dadosLimites != null && dadosLimites.Count > 0)
                        {
                            var limite = dadosLimites[0] as LimiteDadoTO;

                            ((DadosRedeFast)sender).LimiteLinhasFracionador = limite.NumMaxLinhas;
                        }
                    }
                    #endregion

                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo)
                        ((DadosRedeFast)sender).FracionadoresBalanca = fracionadoresNegocio.ConsultaFracionadoresAssociadasBalanca(e.Balanca, "selecionarFracionadoresAssociadosTX");
                    else
                    {
                        // This full-set query is the same one the Protocolo branch uses, so an
                        // upgraded request sends the same data a Protocolo request would.
                        var dados = fracionadoresNegocio.ConsultaFracionadoresAssociadasBalanca(e.Balanca, "selecionarFracionadoresAssociadosTX");
                        ((DadosRedeFast)sender).FracionadoresBalanca = fracionadoresNegocio.ConsultaFracionadoresAssociadasBalanca(e.Balanca, "selecionarFracionadoresAlteradosAssociadosTX");
                        ((DadosRedeFast)sender).FracionadoresExcluidosBalanca = fracionadoresNegocio.ConsultaInformacaoAExcluir(e.Balanca, "selecionarFracionadoresExcluidosTX");

                        int qtd = ((DadosRedeFast)sender).FracionadoresBalanca.Count + ((DadosRedeFast)sender).FracionadoresExcluidosBalanca.Count;
                        if (!mantemCargaDeAlterados)
                        {
                            // Same threshold as above. With 8 associated fractioners, 4 or more
                            // changed plus deleted rows trigger a full load, and 3 do not.
                            if ((qtd > 0) &&  ((dados.Count / 2.0) <= qtd) && (!((DadosRedeFast)sender).ComunicacaoViaArquivo))
                            {
                                GeraLogMudancaAlterados(TipoDadoEnum.Fracionador, qtd, e.Balanca);
                                e.OpcaoComunicacao = OpcoesComunicacaoEnum.Protocolo;
                                // Only the Fractioner entry of the scale's option map is changed;
                                // other data types keep their own options.
                                e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Fracionador] = OpcoesComunicacaoEnum.Protocolo;
                                ((DadosRedeFast)sender).FracionadoresBalanca = dados;
                                ((DadosRedeFast)sender).FracionadoresExcluidosBalanca.Clear();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ((DadosRedeFast)sender).FracionadoresBalanca = null;
                ((DadosRedeFast)sender).FracionadoresExcluidosBalanca = null;
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
                return;
            }
        }
        /// <summary>
        /// Conservations use the same limit lookup and the same full or incremental decision,
        /// through named queries on ConservacaoNegocio.
        /// </summary>
        private void DadosFast_OnPedidoConservacoes(object sender, PedidoMessage e)
        {
            try
            {
                using (var conservacoesNegocio = new ConservacaoNegocio(CodigoLojaInt))
                {
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo ? EventosLogEnumP11.ParametrosBalanca_EnvioConservacoesNegocio_Protocolo : EventosLogEnumP11.ParametrosBalanca_EnvioConservacoesNegocio_Excel, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Encerrada, e.Balanca);

                    #region Obtém configurações
                    using (var limiteDaoDados = new LimiteDadosNegocio(CodigoLojaInt))
                    {
                        int codigoTipoBalanca = e.ObjBalanca.CodigoTipoBalanca;
                        List<AbstractTO> dadosLimites = limiteDaoDados.ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum.Conservacao, codigoTipoBalanca);

                        if (dadosLimites != null && dadosLimites.Count > 0)
                        {
                            var limite = dadosLimites[0] as LimiteDadoTO;

                            ((DadosRedeFast)sender).LimiteLinhasConservacao = limite.NumMaxLinhas;
                        }
                    }
                    #endregion

                    // The Protocolo branch fills ConservacoesBalanca only.
                    // ConservacoesExcluidasBalanca is assigned only in the incremental branch.
                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo)
                        ((DadosRedeFast)sender).ConservacoesBalanca = conservacoesNegocio.ConsultaConservacoesAssociadasBalanca(e.Balanca, "selecionarConservacoesAssociadasTX");
                    else
                    {
                        var dados = conservacoesNegocio.ConsultaConservacoesAssociadasBalanca(e.Balanca, "selecionarConservacoesAssociadasTX");
                        ((DadosRedeFast)sender).ConservacoesBalanca = conservacoesNegocio.ConsultaConservacoesAssociadasBalanca(e.Balanca, "selecionarConservacoesAlteradasAssociadasTX");
                        ((DadosRedeFast)sender).ConservacoesExcluidasBalanca = conservacoesNegocio.ConsultaInformacaoAExcluir(e.Balanca, "selecionarConservacoesExcluidasTX");

                        // The list of changed rows plus the list of deleted rows gives the
                        // incremental volume.
                        int qtd = ((DadosRedeFast)sender).ConservacoesBalanca.Count + ((DadosRedeFast)sender).ConservacoesExcluidasBalanca.Count;
                        if (!mantemCargaDeAlterados)
                        {
                            // Switches to a full load at half the full set or more, unless
                            // carrying over changes is forced or the sender uses file
                            // communication.
                            if ((qtd > 0) && ((dados.Count / 2.0) <= qtd) && (!((DadosRedeFast)sender).ComunicacaoViaArquivo))
                            {
                                GeraLogMudancaAlterados(TipoDadoEnum.Conservacao, qtd, e.Balanca);
                                e.OpcaoComunicacao = OpcoesComunicacaoEnum.Protocolo;
                                e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Conservacao] = OpcoesComunicacaoEnum.Protocolo;
                                ((DadosRedeFast)sender).ConservacoesBalanca = dados;
                                ((DadosRedeFast)sender).ConservacoesExcluidasBalanca.Clear();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ((DadosRedeFast)sender).ConservacoesBalanca = null;
                ((DadosRedeFast)sender).ConservacoesExcluidasBalanca = null;
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
                return;
            }
        }
        /// <summary>
        /// Suppliers use the same threshold rule as the other handlers. However, the decision is
        /// made from count queries before any list is loaded, so only the list that is actually
        /// sent gets fetched.
        /// </summary>
        private void DadosFast_OnPedidoFornecedores(object sender, PedidoMessage e)
        {
            try
            {
                using (var fornecedoresNegocio = new FornecedorNegocio(CodigoLojaInt))
                {
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo ? EventosLogEnumP11.ParametrosBalanca_EnvioFornecedoresNegocio_Protocolo : EventosLogEnumP11.ParametrosBalanca_EnvioFornecedoresNegocio_Excel, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Encerrada, e.Balanca);
                    #region Obtém configurações
                    using (var limiteDaoDados = new LimiteDadosNegocio(CodigoLojaInt))
                    {
                        int codigoTipoBalanca = e.ObjBalanca.CodigoTipoBalanca;
                        List<AbstractTO> dadosLimites = limiteDaoDados.ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum.Fornecedor, codigoTipoBalanca);

                        if (dadosLimites != null && dadosLimites.Count > 0)
                        {
                            var limite = dadosLimites[0] as LimiteDadoTO;

                            ((DadosRedeFast)sender).LimiteLinhasFornecedor = limite.NumMaxLinhas;
                        }
                    }
                    #endregion

                    // A Protocolo request loads the full associated supplier list directly.
                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Protocolo)
                        ((DadosRedeFast)sender).FornecedoresBalanca = fornecedoresNegocio.ConsultaFornecedoresAssociadosBalanca(e.Balanca, "selecionarFornecedoresAssociadosTX");
                    else
                    {
                        // mudaParaCargaCompleta becomes true only when the incremental load is
                        // being replaced by a full Protocolo load.
                        var mudaParaCargaCompleta = false;
                        // Read once so the threshold test below does not cast sender again.
                        bool comunicacaoViaArquivo = ((DadosRedeFast)sender).ComunicacaoViaArquivo;
                        if (!mantemCargaDeAlterados)
                        {
                            // These three counts are queried only when mantemCargaDeAlterados is
                            // false. When it is true, mudaParaCargaCompleta stays false and the
                            // incremental lists are loaded.
                            int qtdDados = fornecedoresNegocio.ConsultaQtdInformacoesAssociadasBalanca(e.Balanca, "selecionarQtdFornecedoresAssociadosTX");
                            var qtdDadosAlterados = fornecedoresNegocio.ConsultaQtdInformacoesAssociadasBalanca(e.Balanca, "selecionarQtdFornecedoresAlteradosAssociadosTX");
                            var qtdDadosExcluidos = fornecedoresNegocio.ConsultaQtdInformacoesAssociadasBalanca(e.Balanca, "selecionarQtdFornecedoresExcluidosTX");

                            // Changed plus deleted suppliers. For example, 3 changed and 2 deleted
                            // give 5, which is compared with half of qtdDados.
                            int qtdAlterados = qtdDadosAlterados + qtdDadosExcluidos;
                            // With qtdDados = 10 and qtdAlterados = 5, 5.0 <= 5 is true and a full
                            // load is chosen. With qtdAlterados = 4 the incremental lists are
                            // kept.
                            if ((qtdAlterados > 0) && ((qtdDados / 2.0) <= qtdAlterados) && (!comunicacaoViaArquivo))
                            {
                                mudaParaCargaCompleta = true;
                                GeraLogMudancaAlterados(TipoDadoEnum.Fornecedor, qtdAlterados, e.Balanca);
                            }
                        }                        

                        // On a switch, the request and the scale configuration become Protocolo
                        // and only the full list is assigned. FornecedoresExcluidosBalanca is not
                        // assigned on this path.
                        if (mudaParaCargaCompleta)
                        {
                            e.OpcaoComunicacao = OpcoesComunicacaoEnum.Protocolo;
                            // This records the Protocolo choice for suppliers in the scale's
                            // option map, matching the change to e.OpcaoComunicacao.
                            e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Fornecedor] = OpcoesComunicacaoEnum.Protocolo;
                            ((DadosRedeFast)sender).FornecedoresBalanca = fornecedoresNegocio.ConsultaFornecedoresAssociadosBalanca(e.Balanca, "selecionarFornecedoresAssociadosTX");
                        }
                        else
                        {
                            ((DadosRedeFast)sender).FornecedoresBalanca = fornecedoresNegocio.ConsultaFornecedoresAssociadosBalanca(e.Balanca, "selecionarFornecedoresAlteradosAssociadosTX");
                            ((DadosRedeFast)sender).FornecedoresExcluidosBalanca = fornecedoresNegocio.ConsultaInformacaoAExcluir(e.Balanca, "selecionarFornecedoresExcluidosTX");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ((DadosRedeFast)sender).FornecedoresBalanca = null;
                ((DadosRedeFast)sender).FornecedoresExcluidosBalanca = null;
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
                return;
            }
        }
        /// <summary>
        /// Chooses the nutritional-information loader from the sender's
        /// PadraoInformacaoNutricional. The selected loader fills the sender's lists.
        /// </summary>
        private void DadosFast_OnPedidoInformacoesNutricionais(object sender, PedidoMessage e)
        {
            try
            {
                // Only the two Anvisa values go to the ANVISA loader; every other standard value
                // is handled by the Colombia loader.
                if (((DadosRedeFast)sender).PadraoInformacaoNutricional == EnumPadraoInfoNutricional.Anvisa_RDC_359_Para_360 || ((DadosRedeFast)sender).PadraoInformacaoNutricional == EnumPadraoInfoNutricional.Anvisa_RDC_360)
                    CarregaInformacoesNutricionaisANVISA_RDC_359_360(sender, e);
                else
                    CarregaInformacoesNutricionaisColombia_RES_333_2011(sender, e);
            }
            catch (Exception ex)
            {
                ((DadosRedeFast)sender).InformacoesNutricionaisBalanca = null;
                ((DadosRedeFast)sender).InformacoesNutricionaisExcluidasBalanca = null;
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
                return;
            }
        }
        #endregion
        #endregion
    }
}
