/*
 * Answers scale data requests that arrive with a DadosRedeFast sender: each handler queries the
 * store's business objects and writes the results back onto that sender. The two nutritional
 * handlers and the extra-information handler share one decision. A request already in Olfativa
 * mode gets every associated record. Otherwise the handler counts altered and excluded records;
 * when they reach half of the total and transfer is not by file, it switches both the request and
 * the scale's configuration to Olfativa, and if not, it sends only the altered rows plus a list of
 * exclusions. The generic-text handler copies the single text linked to the scale.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Comunicacao.Balancas;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comunicacao.RedeFast;
using Alnolor.MGV6.Comunicacao.Tcp;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Configuracoes;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Helper;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.Componentes.Logger;
using static Alnolor.MGV6.Negocio.Persistencia.LogAlnolorMessageNegocio;
using DbType = Alnolor.MGV6.Comuns.Enums.DbType;

namespace Controle.Controller
{
    // ReSharper disable once IdentifierTypo
    internal partial class LojaController
    {
        #region Eventos

        /// <summary>
        /// Fills the sender's nutritional list for the variant whose business object takes inline
        /// SQL. The sender must be a DadosRedeFast, because every result, including the exclusion
        /// list, is written onto it through a cast.
        /// </summary>
        private void CarregaInformacoesNutricionaisColombia_RES_333_2011(object sender, PedidoMessage e)
        {
            // The business object is disposed when the block ends, so every query for this request
            // has to run inside it.
            using (var inf = new InformacaoNutricional_333_2011Negocio(this.CodigoLojaInt))
            {
                // The log event is picked from the option as it arrives. A request that is
                // switched to Olfativa further down is still logged under the Stand_Alone event.
                LogAlnolorMessageNegocio.ObtemInstancia(this.CodigoLojaInt).GeraLogProcesso11(e.OpcaoComunicacao == OpcoesComunicacaoEnum.Olfativa ? EventosLogEnumP11.PedidoInformacaoNutricional : EventosLogEnumP11.PedidoInformacaoNutricional_Stand_Alone, RetornoMsgLogEnum.MensagemEnviada, SituacaoEnum.PreProcessamento, e.Balanca);
                List<AbstractTO> listaItens = null;
                if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Olfativa)
                {
                    // Full load: every nutritional record joined to this scale, ordered by code.
                    // No exclusion list is set on this path.
                    listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "SELECT * FROM TBSUPERVISAOINFONUTRI INF JOIN TBSUPERVISAOBALIN BALIN ON INF.IN_CODIGO = BALIN.IN_CODIGO WHERE BALIN.BAL_CODIGO = @BAL_CODIGO ORDER BY BALIN.IN_CODIGO");
                }
                else
                {
                    bool comunicacaoPorArquivo = false;
                    // The if only copies a true value, so comunicacaoPorArquivo ends up equal to
                    // the sender's ComunicacaoViaArquivo flag.
                    if((sender as DadosRedeFast).ComunicacaoViaArquivo)
                    {
                        comunicacaoPorArquivo = (sender as DadosRedeFast).ComunicacaoViaArquivo;
                    }
                    // When mantemCargaDeAlterados is set, the count-based switch is skipped and
                    // the request always stays incremental (see the else branch at the end).
                    if (!this.mantemCargaDeAlterados)
                    {

                        // These three counts cover all records associated with the scale, the
                        // associated records in state 2 (the ones sent as altered), and the rows
                        // queued in tbExclusaoBalIN for removal.
                        int qtdTotalInformacoes = inf.ConsultaQtdInformacoesAssociadasBalanca(e.Balanca, "SELECT COUNT(BALIN.IN_CODIGO) FROM TBSUPERVISAOBALIN BALIN WHERE BALIN.BAL_CODIGO = @BAL_CODIGO");
                        int qtdInformacoesAlterados = inf.ConsultaQtdInformacoesAssociadasBalanca(e.Balanca, "SELECT COUNT(BALIN.IN_CODIGO) FROM TBSUPERVISAOBALIN BALIN WHERE BALIN.BAL_CODIGO = @BAL_CODIGO AND BALIN.BIN_ESTADO = 2");
                        int qtdInformacoesExcluir = inf.ConsultaQtdInformacoesAssociadasBalanca(e.Balanca, "SELECT COUNT(IN_CODIGO)  FROM tbExclusaoBalIN WHERE (BAL_CODIGO = @BAL_CODIGO)");
                        int totalAlterados = qtdInformacoesAlterados + qtdInformacoesExcluir;
                        if (totalAlterados > 0)
                        {
                            // Dividing by 2.0 keeps the half-way threshold exact. For example, a
                            // total of 10 with 3 altered and 2 excluded gives 5.0 <= 5, so the
                            // request switches. A total of 11 gives 5.5 <= 5, so it stays
                            // incremental, whereas integer division (11/2 = 5) would switch it.
                            // File-based transfer never switches.
                            if ((qtdTotalInformacoes / 2.0) <= totalAlterados && !comunicacaoPorArquivo)
                            {
                                // The request's option is changed, and the scale object's
                                // configuration for nutritional information is changed as well, so
                                // anything that reads either one sees Olfativa for this data type.
                                e.OpcaoComunicacao = OpcoesComunicacaoEnum.Olfativa;
                                e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.InformacaoNutricional] = OpcoesComunicacaoEnum.Olfativa;
                                this.GeraLogMudancaAlterados(TipoDadoEnum.InformacaoNutricional, totalAlterados, e.Balanca);
                                listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "SELECT * FROM TBSUPERVISAOINFONUTRI INF JOIN TBSUPERVISAOBALIN BALIN ON INF.IN_CODIGO = BALIN.IN_CODIGO WHERE BALIN.BAL_CODIGO = @BAL_CODIGO ORDER BY BALIN.IN_CODIGO");
                            }
                            else
                            {
                                // Incremental load: only rows in state 2 are sent, and the sender
                                // also receives the codes to delete from the scale.
                                listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "SELECT * FROM TBSUPERVISAOINFONUTRI INF JOIN TBSUPERVISAOBALIN BALIN ON INF.IN_CODIGO = BALIN.IN_CODIGO WHERE BALIN.BAL_CODIGO = @BAL_CODIGO AND BALIN.BIN_ESTADO = 2 ORDER BY BALIN.IN_CODIGO");
                                (sender as DadosRedeFast).InformacoesNutricionaisExcluidasBalanca = inf.ConsultaInformacaoAExcluir(e.Balanca, "SELECT IN_CODIGO FROM tbExclusaoBalIN WHERE(BAL_CODIGO = @BAL_CODIGO) ORDER BY IN_CODIGO", false);
                            }
                        }
                        else
                        {
                            // If nothing is altered or excluded, both queries still run, so the
                            // sender gets lists that may be empty rather than left unset.
                            listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "SELECT * FROM TBSUPERVISAOINFONUTRI INF JOIN TBSUPERVISAOBALIN BALIN ON INF.IN_CODIGO = BALIN.IN_CODIGO WHERE BALIN.BAL_CODIGO = @BAL_CODIGO AND BALIN.BIN_ESTADO = 2 ORDER BY BALIN.IN_CODIGO");
                            (sender as DadosRedeFast).InformacoesNutricionaisExcluidasBalanca = inf.ConsultaInformacaoAExcluir(e.Balanca, "SELECT IN_CODIGO FROM tbExclusaoBalIN WHERE(BAL_CODIGO = @BAL_CODIGO) ORDER BY IN_CODIGO", false);
                        }
                    }
                    else
                    {
                        listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "SELECT * FROM TBSUPERVISAOINFONUTRI INF JOIN TBSUPERVISAOBALIN BALIN ON INF.IN_CODIGO = BALIN.IN_CODIGO WHERE BALIN.BAL_CODIGO = @BAL_CODIGO AND BALIN.BIN_ESTADO = 2 ORDER BY BALIN.IN_CODIGO");
                        (sender as DadosRedeFast).InformacoesNutricionaisExcluidasBalanca = inf.ConsultaInformacaoAExcluir(e.Balanca, "SELECT IN_CODIGO FROM tbExclusaoBalIN WHERE(BAL_CODIGO = @BAL_CODIGO) ORDER BY IN_CODIGO", false);
                    }

                }

                // Daily values are recalculated only on a non-null result. A null list is passed
                // to the sender as it is.
                if (listaItens != null)
                    inf.AtualizaValoresDiarios(ref listaItens);

                (sender as DadosRedeFast).InformacoesNutricionaisBalanca = listaItens;
            }
        }
        /// <summary>
        /// Does the same as the 333_2011 handler, but the business object receives named query keys
        /// instead of SQL text. Branch order, the half-way threshold, the switch to Olfativa and
        /// the exclusion list all follow the same rules.
        /// </summary>
        private void CarregaInformacoesNutricionaisANVISA_RDC_359_360(object sender, PedidoMessage e)
        {
            using (var inf = new InformacaoNutricionalNegocio(this.CodigoLojaInt))
            {
                LogAlnolorMessageNegocio.ObtemInstancia(this.CodigoLojaInt).GeraLogProcesso11(e.OpcaoComunicacao == OpcoesComunicacaoEnum.Olfativa ? EventosLogEnumP11.PedidoInformacaoNutricional : EventosLogEnumP11.PedidoInformacaoNutricional_Stand_Alone, RetornoMsgLogEnum.MensagemEnviada, SituacaoEnum.PreProcessamento, e.Balanca);
                List<AbstractTO> listaItens = null;
                if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Olfativa)
                {
                    // This key selects every nutritional record associated with the scale, which
                    // corresponds to the full join query in the other variant.
                    listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "selecionarInfoNutriAssociadasTX");
                }
                else
                {
                    bool comunicacaoPorArquivo = false;
                    if ((sender as DadosRedeFast).ComunicacaoViaArquivo)
                    {
                        comunicacaoPorArquivo = (sender as DadosRedeFast).ComunicacaoViaArquivo;
                    }
                    if (!this.mantemCargaDeAlterados)
                    {
                        // The three counts are total associated, altered and excluded. Their roles
                        // in the threshold at the next check are the same as in the other handler.
                        int qtdTotalInformacoes = inf.ConsultaQtdInformacoesAssociadasBalanca(e.Balanca, "selecionarQtdInfoNutriAssociadasTX");
                        int qtdInformacoesAlterados = inf.ConsultaQtdInformacoesAssociadasBalanca(e.Balanca, "selecionarQtdInfoNutriAlteradasAssociadasTX");
                        int qtdInformacoesExcluir = inf.ConsultaQtdInformacoesAssociadasBalanca(e.Balanca, "selecionarQtdInfoNutriExcluidasTX");
                        int totalAlterados = qtdInformacoesAlterados + qtdInformacoesExcluir;
                        if (totalAlterados > 0)
                        {
                            // With a total of 0 and any altered or excluded record, 0.0 <=
                            // totalAlterados holds, so the request switches to a full load.
                            if ((qtdTotalInformacoes / 2.0) <= totalAlterados && !comunicacaoPorArquivo)
                            {
                                e.OpcaoComunicacao = OpcoesComunicacaoEnum.Olfativa;
                                e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.InformacaoNutricional] = OpcoesComunicacaoEnum.Olfativa;
                                this.GeraLogMudancaAlterados(TipoDadoEnum.InformacaoNutricional, totalAlterados, e.Balanca);
                                listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "selecionarInfoNutriAssociadasTX");
                            }
                            else
                            {
                                listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "selecionarInfoNutriAlteradasAssociadasTX");
                                (sender as DadosRedeFast).InformacoesNutricionaisExcluidasBalanca = inf.ConsultaInformacaoAExcluir(e.Balanca, "selecionarInfoNutriExcluidasTX", false);
                            }
                        }
                        else
                        {
                            listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "selecionarInfoNutriAlteradasAssociadasTX");
                            (sender as DadosRedeFast).InformacoesNutricionaisExcluidasBalanca = inf.ConsultaInformacaoAExcluir(e.Balanca, "selecionarInfoNutriExcluidasTX", false);
                        }
                    }
                    else
                    {
                        listaItens = inf.ConsultaInformacoesAssociadasBalanca(e.Balanca, "selecionarInfoNutriAlteradasAssociadasTX");
                        (sender as DadosRedeFast).InformacoesNutricionaisExcluidasBalanca = inf.ConsultaInformacaoAExcluir(e.Balanca, "selecionarInfoNutriExcluidasTX", false);
                    }

                }

                // The ref call can modify the list before it is handed to the sender.
                if (listaItens != null)
                    inf.AtualizaValoresDiarios(ref listaItens);
                (sender as DadosRedeFast).InformacoesNutricionaisBalanca = listaItens;
            }
        }
        /// <summary>
        /// Fills the sender's extra-information data, and also its line limit when one is
        /// configured. Any exception clears InformacoesExtrasBalanca and is logged, so the sender
        /// does not keep a stale list after a failed query.
        /// </summary>
        private void DadosFast_OnPedidoInformacoesExtras(object sender, PedidoMessage e)
        {
            try
            {
                using (var inf = new InformacaoExtraNegocio(this.CodigoLojaInt))
                {
                    LogAlnolorMessageNegocio.ObtemInstancia(this.CodigoLojaInt).GeraLogProcesso11(e.OpcaoComunicacao == OpcoesComunicacaoEnum.Olfativa ? EventosLogEnumP11.PedidoInformacaoExtra: EventosLogEnumP11.PedidoInformacaoExtra_Stand_Alone, RetornoMsgLogEnum.MensagemEnviada, SituacaoEnum.PreProcessamento, e.Balanca);
                    // The line limit comes from the first limit row for extra information and this
                    // scale's type. If there are no rows, LimiteLinhasIE is left untouched.
                    using (var limDados = new LimiteDadosNegocio(this.CodigoLojaInt))
                    {
                        using (var bal = new BalancaNegocio(this.CodigoLojaInt))
                        {
                            int codTipoBalanca = e.ObjBalanca.CodigoTipoBalanca;
                            List<AbstractTO> listaLimDados = limDados.ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum.InformacaoExtra, codTipoBalanca);
                            if (listaLimDados != null && listaLimDados.Count > 0)
                            {
                                var lim = listaLimDados[0] as LimiteDadoTO;
                                (sender as DadosRedeFast).LimiteLinhasIE = lim.NumMaxLinhas;
                            }
                        }
                    }

                    // On a full load, an Aclas scale receives items that carry extra information,
                    // taken from ItemNegocio. Every other scale receives the extra-information
                    // records themselves.
                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Olfativa)
                    {
                        //Balanca Aclas, carrega Itens com Informacoes Extras.
                        if (e.ObjBalanca is BalancaAclas)
                        {
                            using (ItemNegocio item = new ItemNegocio(this.CodigoLojaInt))
                            {
                                (sender as DadosRedeFast).InformacoesExtrasBalanca = item.ConsultaItensBalanca(e.Balanca, "selecionarItemComInfoExtraAssociadasTX", false);
                            }
                        }
                        else
                        {
                            (sender as DadosRedeFast).InformacoesExtrasBalanca = inf.ConsultaInformacoesExtrasBalanca(e.Balanca, "selecionarInfoExtraAssociadasTx");
                        }
                    }
                    else
                    {
                        // The incremental path below applies the same half-way rule as the
                        // nutritional handlers, using the extra-information counts and queries.
                        bool comunicacaoPorArquivo = false;
                        if ((sender as DadosRedeFast).ComunicacaoViaArquivo)
                        {
                            comunicacaoPorArquivo = (sender as DadosRedeFast).ComunicacaoViaArquivo;
                        }

                        if (!this.mantemCargaDeAlterados)
                        {
                            int qtdTotalInformacoes = inf.ConsultaQtdInformacoesExtrasBalanca(e.Balanca, "selecionarQtdInfoExtraAssociadasTx");
                            int qtdInformacoesAlterados = inf.ConsultaQtdInformacoesExtrasBalanca(e.Balanca, "selecionarQtdInfoExtraAlteradasAssociadasTx");
                            int qtdInformacoesExcluir = inf.ConsultaQtdInformacoesExtrasBalanca(e.Balanca, "selecionarQtdInfoExtraExcluidasTx");
                            int totalAlterados = qtdInformacoesAlterados + qtdInformacoesExcluir;
                            if (totalAlterados > 0)
                            {
                                if ((qtdTotalInformacoes / 2.0) <= totalAlterados && !comunicacaoPorArquivo)
                                {
                                    // Here the log is written before the configuration and the
                                    // request option change, but the end state matches the
                                    // nutritional handlers: both now say Olfativa and the full
                                    // list is loaded.
                                    this.GeraLogMudancaAlterados(TipoDadoEnum.InformacaoExtra, totalAlterados, e.Balanca);
                                    e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.InformacaoExtra] = OpcoesComunicacaoEnum.Olfativa;
                                    e.OpcaoComunicacao = OpcoesComunicacaoEnum.Olfativa;
                                    (sender as DadosRedeFast).InformacoesExtrasBalanca = inf.ConsultaInformacoesExtrasBalanca(e.Balanca, "selecionarInfoExtraAssociadasTx");
                                }
                                else
                                {
                                    (sender as DadosRedeFast).InformacoesExtrasBalanca = inf.ConsultaInformacoesExtrasBalanca(e.Balanca, "selecionarInfoExtraAlteradasAssociadasTx");
                                    (sender as DadosRedeFast).InformacoesExtrasExcluidasBalanca = inf.ConsultaInformacaoAExcluir(e.Balanca, "selecionarInfoExtraExcluidasTx", false);

                                }
                            }
                            else
                            {
                                (sender as DadosRedeFast).InformacoesExtrasBalanca = inf.ConsultaInformacoesExtrasBalanca(e.Balanca, "selecionarInfoExtraAlteradasAssociadasTx");
                                (sender as DadosRedeFast).InformacoesExtrasExcluidasBalanca = inf.ConsultaInformacaoAExcluir(e.Balanca, "selecionarInfoExtraExcluidasTx", false);
                            }
                        }
                        else
                        {
                            (sender as DadosRedeFast).InformacoesExtrasBalanca = inf.ConsultaInformacoesExtrasBalanca(e.Balanca, "selecionarInfoExtraAlteradasAssociadasTx");
                            (sender as DadosRedeFast).InformacoesExtrasExcluidasBalanca = inf.ConsultaInformacaoAExcluir(e.Balanca, "selecionarInfoExtraExcluidasTx", false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                (sender as DadosRedeFast).InformacoesExtrasBalanca = null;
                // Only InformacoesExtrasBalanca is cleared before logging. The exclusion list and
                // LimiteLinhasIE keep any values they were given before the failure.
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }      
        /// <summary>
        /// Copies the scale's generic text into a new TextoGenericoTO on the sender. If the scale
        /// is not found, has no text code, or the text is not found, TextoGenericoBalanca is not
        /// assigned. The request is logged only once a text code exists.
        /// </summary>
        private void DadosFast_OnPedidoTextoGenerico(object sender, PedidoMessage e)
        {
            try
            {
                using (var balanca = new BalancaNegocio(this.CodigoLojaInt))
                {
                    // Localiza loads the scale's record into this business object, which is why
                    // CodTexto can be read right after it.
                    if (balanca.Localiza(e.Balanca))
                    {
                        if (balanca.CodTexto.HasValue)
                        {
                            using (var textoGen = new TextoGenericoNegocio(this.CodigoLojaInt))
                            {
                                LogAlnolorMessageNegocio.ObtemInstancia(this.CodigoLojaInt).GeraLogProcesso11(EventosLogEnumP11.PedidoTextoGenerico, RetornoMsgLogEnum.MensagemEnviada, SituacaoEnum.PreProcessamento, e.Balanca);
                                // The TO is built only after the text has been located, so its
                                // Codigo, Data and TextoGenerico all come from the same loaded
                                // record.
                                if (textoGen.Localiza(balanca.CodTexto.Value))
                                {
                                    (sender as DadosRedeFast).TextoGenericoBalanca = new TextoGenericoTO();
                                    (sender as DadosRedeFast).TextoGenericoBalanca.Codigo = textoGen.Codigo;
                                    (sender as DadosRedeFast).TextoGenericoBalanca.Data = textoGen.Data;
                                    (sender as DadosRedeFast).TextoGenericoBalanca.TextoGenerico = textoGen.TextoGenerico;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                (sender as DadosRedeFast).TextoGenericoBalanca = null;
                // Any failure clears the sender's text before logging, so a partly built TO is not
                // left behind.
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, ex, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion Eventos
    }
}
