/*
 * Turns one scale's successful-transmission event into local bookkeeping. For each data type the
 * scale was set to send, it marks that scale's pending records as updated against the shared
 * dataPreparacao value and writes one success entry to the process log. Items are handled for
 * every communication type. All other data types are handled only when cfgComunicacao.Tipo is ENC
 * or Pipe. Scales of type BalancaPrixRedeFast also get their stored load number and
 * last-communication state refreshed. Last comes the transfer rate and communication-state update,
 * and any exception along the way is caught and logged rather than passed to the event's raiser.
 */
using System;
using System.ServiceProcess;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Comunicacao.Balancas;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Controle.Controller
{
    internal partial class LojaController
    {
        #region Eventos

        /// <summary>
        /// Handles a successful transmission to one scale. For every data type the scale's
        /// communication options enable, it marks the local records as updated for that scale and
        /// writes one process log entry. It then records the transfer rate and the communication
        /// state. The sender must be a BalancaPrix.
        /// </summary>
        private void balanca_OnSucessoTransmissao(object sender, AtualizacaoComunicacao e)
        {
            // Everything runs inside one try, so an exception in any block skips every later
            // block, including SalvaTaxaTransmissao and AtualizaEstadoComunicacao. The catch
            // writes an error entry with this class's type name and this method's name, and the
            // exception is not rethrown.
            try
            {
                // The ContainsKey test comes before the indexer, so the option is read only for
                // keys the scale's configuration actually holds. A missing key and an option of
                // NaoTransmite both skip the block. Unlike the other data types, items are handled
                // under any communication type, not just ENC or Pipe.
                if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.Item) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Item] != OpcoesComunicacaoEnum.NaoTransmite)
                {
                    // At this point opcao is any value other than NaoTransmite. Only Transmite
                    // selects the full log event below, and every other value selects the partial
                    // one.
                    OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Item];
                    // Each data type gets its own business object for the store's code, and the
                    // using block disposes it as soon as that type is done.
                    using (ItemNegocio _negocio = new ItemNegocio(CodigoLojaInt))
                    {
                        // Item records are marked as updated only under ENC or Pipe. Under any
                        // other type, the success log entry on the next step is still written for
                        // items, but no item record changes.
                        if (this.cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.ENC || this.cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.Pipe)
                            _negocio.MarcaItensParaAtualizados((sender as BalancaPrix).Codigo, dataPreparacao);
                        // Event choice, traced: if the option is Transmite, the entry is
                        // AtualizaProcessoComDadosCadastrados. If it is any other enabled value,
                        // the entry is AtualizaProcessoComDadosCadastradosParcial. The outcome is
                        // Sucesso either way, and the entry carries the scale's Codigo.
                        LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComDadosCadastrados : EventosLogEnumP11.AtualizaProcessoComDadosCadastradosParcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                    }

                    // The load-number bookkeeping is nested inside the item block. It runs only
                    // when items were enabled for this scale, and only for the BalancaPrixRedeFast
                    // subtype.
                    if (sender is BalancaPrixRedeFast)
                    {
                        // A separate BalancaNegocio handles the scale record, independent of the
                        // item business object above.
                        using (var _balancaNegocio = new BalancaNegocio(CodigoLojaInt))
                        {
                            // The load number reported by the scale in DadosFast.NCargaBalanca is
                            // written first, then the record is looked up and compared on the
                            // following steps.
                            _balancaNegocio.MarcaNumeroCargaBalanca((sender as BalancaPrixRedeFast).Codigo, (sender as BalancaPrixRedeFast).DadosFast.NCargaBalanca);
                            // If Localiza returns false, nothing is compared or saved, so the
                            // scale's EstadoUltimaCom keeps whatever value it had.
                            if (_balancaNegocio.Localiza((sender as BalancaPrixRedeFast).Codigo))
                            {
                                // Example: with NumeroCargaPrograma 7 and NumeroCargaBalanca 7 the
                                // state becomes Atualizada. With 7 and 6 it becomes
                                // AtualizacaoPendente, because any difference counts as pending.
                                if (_balancaNegocio.NumeroCargaPrograma == _balancaNegocio.NumeroCargaBalanca)
                                    _balancaNegocio.EstadoUltimaCom = EstadoBalancaControleEnum.Atualizada;
                                else
                                    _balancaNegocio.EstadoUltimaCom = EstadoBalancaControleEnum.AtualizacaoPendente;
                                // The new EstadoUltimaCom is persisted only through this Salva
                                // call. Setting the property alone does not store it.
                                _balancaNegocio.Salva();
                            }
                        }
                    }

                }

                // All remaining data types are processed only for ENC or Pipe. Under any other
                // communication type, the handler goes straight from the item block to the rate
                // and state updates.
                if (this.cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.ENC || this.cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.Pipe)
                {

                    // Same guard pattern as for items: the key must be present and its option must
                    // not be NaoTransmite.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.InformacaoExtra) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.InformacaoExtra] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        // As with items, Transmite picks the full event and any other enabled
                        // option picks the Parcial event.
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.InformacaoExtra];
                        using (InformacaoExtraNegocio _negocio = new InformacaoExtraNegocio(CodigoLojaInt))
                        {
                            // Marking is done with the scale's Codigo and dataPreparacao, the same
                            // pair every marking call in this handler uses.
                            _negocio.MarcaIEsParaAtualizadas((sender as BalancaPrix).Codigo, dataPreparacao);
                            // The log entry is written inside the using block, after the marking
                            // call has returned. If the marking throws, no entry is written for
                            // this type.
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComComInformacaoExtra : EventosLogEnumP11.AtualizaProcessoComComInformacaoExtraParcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                        }
                    }

                    // Nutritional information follows the same mark-then-log steps as extra
                    // information. Its Transmite option maps to
                    // AtualizaProcessoComInformacaoNutricional and its other enabled options map
                    // to the Parcial event.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.InformacaoNutricional) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.InformacaoNutricional] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.InformacaoNutricional];
                        using (InformacaoNutricionalNegocio _negocio = new InformacaoNutricionalNegocio(CodigoLojaInt))
                        {
                            _negocio.MarcaINsParaAtualizadas((sender as BalancaPrix).Codigo, dataPreparacao);
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComInformacaoNutricional : EventosLogEnumP11.AtualizaProcessoComInformacaoNutricionalParcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                        }
                    }

                    // Supplier records are marked with MarcaFornsParaAtualizados. They are logged
                    // as AtualizaProcessoComFornecedor or its Parcial form depending on the
                    // option.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.Fornecedor) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Fornecedor] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Fornecedor];
                        using (FornecedorNegocio _negocio = new FornecedorNegocio(CodigoLojaInt))
                        {
                            _negocio.MarcaFornsParaAtualizados((sender as BalancaPrix).Codigo, dataPreparacao);
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComFornecedor : EventosLogEnumP11.AtualizaProcessoComFornecedorParcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                        }
                    }

                    // Conservation records follow the same pattern through ConservacaoNegocio.
                    // Each data type is checked independently, so several blocks may run for one
                    // event.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.Conservacao) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Conservacao] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Conservacao];
                        using (ConservacaoNegocio _negocio = new ConservacaoNegocio(CodigoLojaInt))
                        {
                            _negocio.MarcaConservacoesParaAtualizadas((sender as BalancaPrix).Codigo, dataPreparacao);
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComConservacao : EventosLogEnumP11.AtualizaProcessoComConservacaoParcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                        }
                    }

                    // Fracionador records are marked and logged in the same way. The order of
                    // blocks decides the order of log entries for one scale.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.Fracionador) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Fracionador] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Fracionador];
                        using (FracionadorNegocio _negocio = new FracionadorNegocio(CodigoLojaInt))
                        {
                            _negocio.MarcaFracionadoresParaAtualizados((sender as BalancaPrix).Codigo, dataPreparacao);
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComFracionador : EventosLogEnumP11.AtualizaProcessoComFracionadorParcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                        }
                    }

                    // The four extra-field types are handled in separate, parallel blocks. Each
                    // has its own business class and its own pair of full and partial events.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.CampoExtra1) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra1] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra1];
                        using (CampoExtra1Negocio _negocio = new CampoExtra1Negocio(CodigoLojaInt))
                        {
                            _negocio.MarcaCamposExtra1ParaAtualizados((sender as BalancaPrix).Codigo, dataPreparacao);
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComCampoExtra1 : EventosLogEnumP11.AtualizaProcessoComCampoExtra1Parcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                        }
                    }

                    // Same steps for the second extra field, with its own business class and log
                    // events.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.CampoExtra2) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra2] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra2];
                        using (CampoExtra2Negocio _negocio = new CampoExtra2Negocio(CodigoLojaInt))
                        {
                            _negocio.MarcaCamposExtra2ParaAtualizados((sender as BalancaPrix).Codigo, dataPreparacao);
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComCampoExtra2 : EventosLogEnumP11.AtualizaProcessoComCampoExtra2Parcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                        }
                    }

                    // Same steps for the third extra field.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.CampoExtra3) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra3] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra3];
                        using (CampoExtra3Negocio _negocio = new CampoExtra3Negocio(CodigoLojaInt))
                        {
                            _negocio.MarcaCamposExtra3ParaAtualizados((sender as BalancaPrix).Codigo, dataPreparacao);
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComCampoExtra3 : EventosLogEnumP11.AtualizaProcessoComCampoExtra3Parcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                        }
                    }

                    // Same steps for the fourth extra field, the last block that marks records
                    // through a business object inside the using block.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.CampoExtra4) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra4] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra4];
                        using (CampoExtra4Negocio _negocio = new CampoExtra4Negocio(CodigoLojaInt))
                        {
                            _negocio.MarcaCamposExtra4ParaAtualizados((sender as BalancaPrix).Codigo, dataPreparacao);
                            LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComCampoExtra4 : EventosLogEnumP11.AtualizaProcessoComCampoExtra4Parcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                        }
                    }

                    // The text, keyboard and grade-table types only write a log entry here. No
                    // records are marked as updated for them.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.TextoConservacao) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.TextoConservacao] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.TextoConservacao];
                        // The event written is AtualizaProcessoComTextoConservacao whatever the
                        // enabled option is. There is no partial form for this type.
                        LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(EventosLogEnumP11.AtualizaProcessoComTextoConservacao, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                    }

                    // Free text is handled like conservation text: one log entry, with the same
                    // event for any option other than NaoTransmite.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.TextoLivre) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.TextoLivre] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.TextoLivre];
                        LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(EventosLogEnumP11.AtualizaProcessoComTextoLivre, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                    }

                    // Perishability text likewise produces only a single success log entry.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.TextoPerecibilidade) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.TextoPerecibilidade] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.TextoPerecibilidade];
                        LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(EventosLogEnumP11.AtualizaProcessoComTextoPerecibilidade, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                    }

                    // The keyboard type produces only a log entry as well, with no partial
                    // variant.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.Teclado) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Teclado] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Teclado];
                        LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(EventosLogEnumP11.AtualizaProcessoComTeclado, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                    }

                    // Offers mark their records through MidiaNegocio, not through a business class
                    // named after offers.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.Ofertas) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Ofertas] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.Ofertas];
                        using (MidiaNegocio _negocio = new MidiaNegocio(CodigoLojaInt))
                        {
                            // Media records for this scale are marked against dataPreparacao like
                            // the other record types.
                            _negocio.MarcaMidiasParaAtualizados((sender as BalancaPrix).Codigo, dataPreparacao);
                        }
                        // Unlike the other marked types, this log entry is written after the using
                        // block has disposed MidiaNegocio. Transmite selects
                        // AtualizaProcessoComPromocao, and other enabled options select
                        // AtualizaProcessoComPromocaoParcial.
                        LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(opcao == OpcoesComunicacaoEnum.Transmite ? EventosLogEnumP11.AtualizaProcessoComPromocao : EventosLogEnumP11.AtualizaProcessoComPromocaoParcial, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                    }

                    // The grade table is log-only, using the single AtualizaProcessoComTabelaGrade
                    // event for any enabled option.
                    if ((sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao.ContainsKey(TipoDadoEnum.TabelaGrade) && (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.TabelaGrade] != OpcoesComunicacaoEnum.NaoTransmite)
                    {
                        OpcoesComunicacaoEnum opcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.TabelaGrade];
                        LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(EventosLogEnumP11.AtualizaProcessoComTabelaGrade, RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.Atual, (sender as BalancaPrix).Codigo);
                    }
                }
                // The transfer rate is saved from the event data on every path that reaches this
                // line, even when the scale had no data type enabled.
                SalvaTaxaTransmissao(e);
                // The communication state is updated last, after all records and log entries for
                // this transmission have been handled. It receives the same event data used for
                // the rate.
                AtualizaEstadoComunicacao((sender as BalancaPrix), e);
            }
            catch (Exception ex) { LoggerApp.GeraLog(CategoriaLogAplicacao.Erros, ex, this.GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, false, true); }
        }
        #endregion
    }
}
