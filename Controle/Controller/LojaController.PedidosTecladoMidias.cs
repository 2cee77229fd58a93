/*
 * Handles the events raised while a store's scales are loaded. Failure and cancellation events
 * record the outcome in the process log and in the scale's stored state. Request events fill the
 * sender's outgoing collections with keyboard keys, media and the two extra-field tables. Each
 * request handler logs the start of its transmission, opens its business objects in using blocks
 * and writes results to properties of the sender cast to DadosRedeFast; on an exception it sets
 * those properties to null and does not rethrow. For the extra-field tables, an incremental
 * request can become a full load, and the request's scale configuration is rewritten so later
 * steps see the change.
 */
using Controle.Controller;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alnolor.MGV6.Comunicacao.Balancas;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comunicacao.Protocolo11;
using Alnolor.MGV6.Comunicacao.RedeTCP;
using Alnolor.MGV6.Comunicacao.RedeFast.Comunicador;
using Alnolor.MGV6.Comunicacao.Protocolo11.ComunicacaoWeb.Responses;
using Alnolor.MGV6.Comunicacao.RedeFast;
using System.Net.Sockets;
using Alnolor.MGV6.Comunicacao.Protocolo11.ComunicacaoWeb.Requests;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Comunicacao.RedeFast.Seguranca;
using Alnolor.MGV6.Comuns.Seguranca;
using Alnolor.MGV6.Negocio.ECF;
using System.Reflection;
using Alnolor.MGV6.Comuns.Seguranca.TOs;
using Alnolor.MGV6.Negocio;
using Alnolor.Componentes;
using Alnolor.Componentes.Atributos;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comunicacao.Web;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Comuns.Exceptions;
using Alnolor.MGV6.Comuns.SqlCe;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns.Seguranca.Enums;
using Alnolor.MGV6.Negocio.Persistencia.Auxiliar;
using Alnolor.MGV6.Comunicacao.Protocolo11.EnvioArquivos;
namespace Controle.Controller
{
    internal partial class LojaController
    {
        /// <summary>
        /// Maps a data type and its load option to the log event that marks the start of that
        /// type's transmission. It returns true with the chosen event, or false for types that have
        /// no start event. For types with full and changed variants, the Full option selects the
        /// complete-load event and every other option selects the changed-records event.
        /// </summary>
        private bool getEvento(OpcoesComunicacaoEnum opcoesComunicacao, TipoDadoEnum tipoDado, out EventosLogEnumP11 evento)
        {
            switch (tipoDado)
            {
                case TipoDadoEnum.Itens:
                    // Example: Itens with Full gives TransmissaoItemIniciadaCompleta, while Itens
                    // with any other option gives TransmissaoItemIniciadaAlterados.
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoItemIniciadaCompleta : EventosLogEnumP11.TransmissaoItemIniciadaAlterados;
                    return true;
                case TipoDadoEnum.TeclaFuncao1:
                    evento = EventosLogEnumP11.TransmissaoTeclaFuncao1Iniciada;
                    return true;
                case TipoDadoEnum.TeclaFuncao2:
                    evento = EventosLogEnumP11.TransmissaoTeclaFuncao2Iniciada;
                    return true;
                case TipoDadoEnum.ItensAssociados:
                    evento = EventosLogEnumP11.TransmissaoItensAssociadosIniciada;
                    return true;
                case TipoDadoEnum.TabelaPrecoItem:
                    evento = EventosLogEnumP11.TransmissaoTabelaPrecoIniciada;
                    return true;
                case TipoDadoEnum.PromocaoAgendada:
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoPromocaoCompletaIniciada : EventosLogEnumP11.TransmissaoPromocaoAlteradosIniciada;
                    return true;
                case TipoDadoEnum.Fidelidade:
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoFidelidadeCompletaIniciada : EventosLogEnumP11.TransmissaoFidelidadeAlteradosIniciada;
                    return true;
                case TipoDadoEnum.Tabela_PDVs:
                    // For this type, the Full option picks the "Completa" event and any other
                    // option picks the "Iniciada" event.
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoTabelaPDV1Completa : EventosLogEnumP11.TransmissaoTabelaPDV1Iniciada;
                    return true;
                case TipoDadoEnum.TabelaDescricoes:
                    evento = EventosLogEnumP11.TransmissaoTabelaDescricaoPDV1Iniciada;
                    return true;
                case TipoDadoEnum.Mensagens:
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoMensagensCompletaIniciada : EventosLogEnumP11.TransmissaoMensagensAlteradasIniciada;
                    return true;
                case TipoDadoEnum.Midias:
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoMidiasCompletaIniciada : EventosLogEnumP11.TransmissaoMidiasAlteradasIniciada;
                    return true;
                case TipoDadoEnum.CampoExtra1:
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoCampoExtra1CompletaIniciada : EventosLogEnumP11.TransmissaoCampoExtra1AlteradosIniciada;
                    return true;
                case TipoDadoEnum.CampoExtra2:
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoCampoExtra2CompletaIniciada : EventosLogEnumP11.TransmissaoCampoExtra2AlteradosIniciada;
                    return true;
                case TipoDadoEnum.TabelaImagem1:
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoTabelaImagem1CompletaIniciada : EventosLogEnumP11.TransmissaoTabelaImagem1AlteradasIniciada;
                    return true;
                case TipoDadoEnum.TabelaImagem2:
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoTabelaImagem2CompletaIniciada : EventosLogEnumP11.TransmissaoTabelaImagem2AlteradasIniciada;
                    return true;
                case TipoDadoEnum.TabelaImagem3:
                    evento = (opcoesComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoTabelaImagem3CompletaIniciada : EventosLogEnumP11.TransmissaoTabelaImagem3AlteradasIniciada;
                    return true;

                // These types have no start event. The break leaves the switch and reaches the
                // false return below, as does any enum value with no case here.
                case TipoDadoEnum.SetUp:
                case TipoDadoEnum.AxFuncional:
                case TipoDadoEnum.CadastroECF:
                case TipoDadoEnum.Services:
                case TipoDadoEnum.PesoTara:
                case TipoDadoEnum.Acknowledge:
                case TipoDadoEnum.ProdutosSesc:
                case TipoDadoEnum.LogAlteracao:
                case TipoDadoEnum.ECF_Atualizado:
                case TipoDadoEnum.NenhumDado:
                case TipoDadoEnum.ListaPLU:
                case TipoDadoEnum.Web:
                case TipoDadoEnum.TabelaInformacoesLoja:
                case TipoDadoEnum.TabelaCabecalhoRodape:
                case TipoDadoEnum.InicializacaoTec:
                    break;
            }
            // The out parameter must be assigned on every path, so a fixed value is set here.
            // Callers should use the event only when the method returns true.
            evento = EventosLogEnumP11.TransmissaoItemIniciadaCompleta;
            return false;
        }

        /// <summary>
        /// Runs when communication with a scale fails. It logs an unsuccessful transmission for
        /// each shared data type, marks the stored scale as FalhaComunicacao, saves the
        /// transmission rate and then refreshes the communication state shown for the scale.
        /// </summary>
        private void balanca_OnFalhaComunicacao(object sender, AtualizacaoComunicacao e)
        {
            try
            {
                using (BalancaNegocio balancaNegocio = new BalancaNegocio(CodigoLojaInt))
                {
                    int codBalanca = (sender as BalancaPrix).Codigo;
                    Dictionary<TipoDadoEnum, OpcoesComunicacaoEnum> listaTipoDadoOpcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao;
                    // Writes one log entry per data type in the scale's configuration. Types set
                    // to Nao_Compartilhado are skipped, so only data the scale exchanges shows up
                    // as failed.
                    foreach (TipoDadoEnum chave in listaTipoDadoOpcao.Keys)
                    {
                        if (listaTipoDadoOpcao[chave] != OpcoesComunicacaoEnum.Nao_Compartilhado)
                        {
                            GeraLogProcesso11(listaTipoDadoOpcao[chave], chave, RetornoMsgLogEnum.Insucesso,
                                LogAlnolorMessageNegocio.SituacaoEnum.NumeroSerieIncorreto, codBalanca);
                        }
                    }

                    // The stored state and transmission rate are saved only when the scale record
                    // is found. AtualizaEstadoComunicacao below still runs when it is not found,
                    // after the using block has disposed the business object.
                    if (balancaNegocio.Localiza(codBalanca))
                    {
                        balancaNegocio.EstadoUltimaCom = EstadoBalancaControleEnum.FalhaComunicacao;
                        balancaNegocio.Salva();
                        SalvaTaxaTransmissao(e);
                    }
                }

                AtualizaEstadoComunicacao(sender as BalancaPrix, e);
            }
            catch (Exception ex)
            {
                // The exception is logged with the class and method name and is not rethrown, so
                // the object raising the event never sees a failure from this handler.
                LoggerApp.GeraLog(CategoriaLogAplicacao.Exception, ex, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Runs when the load for a scale is cancelled. It follows the same order as the failure
        /// handler: it logs each shared data type as unsuccessful, stores the Cancelada state with
        /// the transmission rate, then refreshes the communication state.
        /// </summary>
        private void balanca_OnBalancaCancelada(object sender, AtualizacaoComunicacao e)
        {
            try
            {
                using (BalancaNegocio balancaNegocio = new BalancaNegocio(CodigoLojaInt))
                {
                    int codBalanca = (sender as BalancaPrix).Codigo;
                    Dictionary<TipoDadoEnum, OpcoesComunicacaoEnum> listaTipoDadoOpcao = (sender as BalancaPrix).ConfiguracaoComunicacao.ListaOpcoesComunicacao;
                    foreach (TipoDadoEnum chave in listaTipoDadoOpcao.Keys)
                    {
                        if (listaTipoDadoOpcao[chave] != OpcoesComunicacaoEnum.Nao_Compartilhado)
                            GeraLogProcesso11(listaTipoDadoOpcao[chave], chave, RetornoMsgLogEnum.Insucesso,
                                LogAlnolorMessageNegocio.SituacaoEnum.NumeroSerieIncorreto, codBalanca);
                    }

                    // When no record exists for this scale code, nothing is saved, but the
                    // displayed state is still refreshed below.
                    if (balancaNegocio.Localiza((sender as BalancaPrix).Codigo))
                    {
                        balancaNegocio.EstadoUltimaCom = EstadoBalancaControleEnum.Cancelada;
                        balancaNegocio.Salva();
                        SalvaTaxaTransmissao(e);
                    }
                }

                AtualizaEstadoComunicacao(sender as BalancaPrix, e);
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Exception, ex, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name);
            }
        }


        /// <summary>
        /// Answers a keyboard request by filling the sender's TeclasBalanca with the keys of the
        /// keyboard linked to the requesting scale. A null list after this handler means an
        /// exception occurred.
        /// </summary>
        private void DadosFast_OnPedidoTeclado(object sender, PedidoMessage e)
        {
            try
            {
                using (BalancaNegocio balancaNegocio = new BalancaNegocio(CodigoLojaInt))
                {
                    // Logs that the keyboard transmission is in progress, before any lookup. This
                    // entry is written even when the scale has no keyboard.
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(EventosLogEnumP11.TeclasMsgGerencialCompleta, RetornoMsgLogEnum.Sucesso,
                        LogAlnolorMessageNegocio.SituacaoEnum.EmAndamento, e.Balanca);

                    if (balancaNegocio.Localiza(e.Balanca))
                    {
                        // A scale with no linked keyboard code leaves TeclasBalanca unchanged, so
                        // the sender keeps whatever it held before.
                        if (balancaNegocio.CodTeclado != null)
                        {
                            using (TeclaTecladoNegocio teclaNegocio = new TeclaTecladoNegocio(CodigoLojaInt))
                            {
                                // Only a Full request builds a new list. Any other option leaves
                                // TeclasBalanca as it was, because keys are always sent as a
                                // complete set.
                                if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Full)
                                {
                                    (sender as DadosRedeFast).TeclasBalanca = new List<AbstractTO>();
                                    //carga completa -> envia todas as teclas do teclado
                                    for (int numeroLayer = 1; numeroLayer <= CONSTANTES.MAX_LAYERS_TECLADO; numeroLayer++)
                                    {
                                        // Layers run from 1 to CONSTANTES.MAX_LAYERS_TECLADO
                                        // inclusive, and each layer's keys are appended in turn,
                                        // so the list is ordered by layer. Example: with 3 layers
                                        // and 10 keys each, the list holds 30 keys, layer 1 first.
                                        List<TeclaTO> teclasDoTecladoAssociadas = teclaNegocio.SelecionaTeclasAssociadas(balancaNegocio.CodTeclado.Value, numeroLayer);
                                        foreach (var tecla in teclasDoTecladoAssociadas)
                                            (sender as DadosRedeFast).TeclasBalanca.Add(tecla);

                                    }

                                    // When the sender uses a best-seller keyboard, the best-seller
                                    // layer records for this keyboard go after all the keys in the
                                    // same list. This mix is why the list is typed as AbstractTO
                                    // rather than TeclaTO.
                                    if ((sender as DadosRedeFast).TrabalhaComTecladoMaisVendido)
                                    {
                                        using (var infLayerTeclado = new InfLayerTecladoNegocio(CodigoLojaInt))
                                        {
                                            List<InfLayerTecladoTO> listaLayersMaisVendidosDoTeclado = infLayerTeclado.SelecionaLayersMaisVendidos(balancaNegocio.CodTeclado.Value);
                                            (sender as DadosRedeFast).TeclasBalanca.AddRange(listaLayersMaisVendidosDoTeclado);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                (sender as DadosRedeFast).TeclasBalanca = null;
            }
        }

        /// <summary>
        /// Answers a media request by filling the sender's MidiasBalanca and, for incremental
        /// loads, MidiasExcluidasBalanca. On an exception both are set to null so the sender can
        /// tell the lookup failed.
        /// </summary>
        private void DadosFast_OnPedidoMidias(object sender, PedidoMessage e)
        {
            try
            {
                using (MidiaNegocio midiaNegocio = new MidiaNegocio(CodigoLojaInt))
                {
                    // The log event depends on the option as it arrives: Full logs the
                    // associated-media start, and any other option logs the changed
                    // associated-media start.
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(
                        (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoMidiasAssociadasIniciada: EventosLogEnumP11.TransmissaoMidiasAlteradasAssociadasIniciada,
                        RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.EmAndamento, e.Balanca);
                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Full)
                    {
                        // For this one scale type, a full load takes its media list from the item
                        // query "itensAssociadosBalancaTx" through ItemNegocio instead of the
                        // media association query used for other scales.
                        if (e.ObjBalanca is BalancaAclas)
                        {
                            using (ItemNegocio itemNegocio = new ItemNegocio(CodigoLojaInt))
                            {
                                (sender as DadosRedeFast).MidiasBalanca = itemNegocio.ConsultaItensBalanca(e.Balanca, "itensAssociadosBalancaTx", false);
                            }
                        }
                        else
                            (sender as DadosRedeFast).MidiasBalanca = midiaNegocio.SelecionaMidiasAssociadasBalancaEItem(e.Balanca, false);
                    }
                    else
                    {
                        (sender as DadosRedeFast).MidiasBalanca = midiaNegocio.SelecionaMidiasAssociadasBalancaEItem(e.Balanca, true);
                        (sender as DadosRedeFast).MidiasExcluidasBalanca = midiaNegocio.ConsultaInformacaoAExcluir(e.Balanca,
                            "SELECT MID_CODIGO FROM tbExclusaoBalMidia WHERE (BAL_CODIGO = @BAL_CODIGO) ORDER BY MID_CODIGO", true);
                    }
                }
            }
            catch
            {
                (sender as DadosRedeFast).MidiasBalanca = null;
                (sender as DadosRedeFast).MidiasExcluidasBalanca = null;
            }
        }

        /// <summary>
        /// Answers a request for extra field 1. It sets the line limit for the scale type and fills
        /// the records to send. In incremental mode it fills changed and deleted records, and falls
        /// back to a full load when changes make up at least half of the full set. On an exception
        /// both outgoing lists are set to null.
        /// </summary>
        private void DadosFast_OnPedidoCamposExtra1(object sender, PedidoMessage e)
        {
            try
            {
                using (CampoExtra1Negocio campoExtra1Negocio = new CampoExtra1Negocio(CodigoLojaInt))
                {
                    //informacao para o log
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(
                        (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoCampoExtra1CompletaIniciada : EventosLogEnumP11.TransmissaoCampoExtra1AlteradosIniciada,
                        RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.EmAndamento, e.Balanca);

                    // The first limit row for CampoExtra1 and this scale's type supplies
                    // LimiteLinhasCampoExtra1. When the query returns null or no rows, the sender
                    // keeps its earlier limit.
                    using (LimiteDadosNegocio limiteDados = new LimiteDadosNegocio(CodigoLojaInt))
                    {
                        int codTipoBalanca = e.ObjBalanca.CodigoTipoBalanca;
                        List<AbstractTO> limiteLinhasExtra1 = limiteDados.ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum.CampoExtra1, codTipoBalanca);
                        if (limiteLinhasExtra1 != null && limiteLinhasExtra1.Count > 0)
                        {
                            LimiteDadoTO limiteExtra = limiteLinhasExtra1[0] as LimiteDadoTO;
                            (sender as DadosRedeFast).LimiteLinhasCampoExtra1 = limiteExtra.NumMaxLinhas;
                        }
                    }
                    


                    // A full load sends every extra-field-1 record associated with the scale and
                    // does not touch the deleted list.
                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Full)
                    {
                        (sender as DadosRedeFast).CamposExtra1Balanca = campoExtra1Negocio.ConsultaCamposExtras1AssociadosBalanca(e.Balanca, "selecionarCamposExtra1AssociadosTX");
                    }
                    else
                    {
                        // The full associated list is fetched even for an incremental load, so the
                        // handler can switch to it below without another query.
                        List<AbstractTO> todasLinhas = campoExtra1Negocio.ConsultaCamposExtras1AssociadosBalanca(e.Balanca, "selecionarCamposExtra1AssociadosTX");

                        (sender as DadosRedeFast).CamposExtra1Balanca = campoExtra1Negocio.ConsultaCamposExtras1AssociadosBalanca(e.Balanca, "selecionarCamposExtra1AlteradosAssociadosTX");
                        (sender as DadosRedeFast).CamposExtra1ExcluidosBalanca = campoExtra1Negocio.ConsultaInformacaoAExcluir(e.Balanca, "selecionarCamposExtra1ExcluidosTX", false);

                        // Out of Memory ou Envio falhando pois volume total de campos extra 1 a enviar é muito grande, troca para carga completa
                        int qtdeExcluidos = (sender as DadosRedeFast).CamposExtra1ExcluidosBalanca.Count;
                        int qtdeAlterada = (sender as DadosRedeFast).CamposExtra1Balanca.Count;
                        // Deleted and changed records both have to be sent, so their sum measures
                        // the size of the incremental load.
                        int qtdeTotal = qtdeAlterada + qtdeExcluidos;

                        // When mantemCargaDeAlterados is true, the incremental load is always
                        // kept, however large it is.
                        if (!mantemCargaDeAlterados)
                        {
                            // Switches to a full load when there are changes, they reach at least
                            // half the full record count, and the sender does not communicate via
                            // file. Example: 100 records with 30 changed and 25 deleted gives 55
                            // >= 50, so it switches; 20 changed and 10 deleted gives 30 < 50, so
                            // it stays incremental. The 2d divisor keeps odd counts exact: 51
                            // records need 25.5, so 26.
                            if ((qtdeTotal > 0) && ((todasLinhas.Count / 2d <= qtdeTotal) && (!(sender as DadosRedeFast).ComunicacaoViaArquivo)))
                            {
                                // Logs the switch with the total count before the option is
                                // changed, so the log shows what triggered it.
                                GeraLogMudancaAlterados(TipoDadoEnum.CampoExtra1, qtdeTotal, e.Balanca);

                                // The option is changed both on the request and in the scale's
                                // configuration, so code reading either after this handler treats
                                // extra field 1 as a full load.
                                e.OpcaoComunicacao = OpcoesComunicacaoEnum.Full;
                                // After the switch, the full list is sent and the deleted list is
                                // emptied, because a full load replaces the scale's data and needs
                                // no separate deletions.
                                e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra1] = OpcoesComunicacaoEnum.Full;
                                (sender as DadosRedeFast).CamposExtra1Balanca = todasLinhas;
                                (sender as DadosRedeFast).CamposExtra1ExcluidosBalanca.Clear();
                            }
                        }
                    }
                }
            }
            catch
            {
                (sender as DadosRedeFast).CamposExtra1Balanca = null;
                (sender as DadosRedeFast).CamposExtra1ExcluidosBalanca = null;
            }
        }

        /// <summary>
        /// Writes an informational application log when an incremental load is turned into a full
        /// one. It names the store, the scale and the data type's translated name. Its count
        /// parameter receives the combined changed-plus-deleted total from its callers.
        /// </summary>
        private void GeraLogMudancaAlterados(TipoDadoEnum tipoDado, int qtdeAlterada, int balanca)
        {

            // The data type's display name comes from the translation tag attribute on the enum
            // value, resolved through the translation cache. An empty string is passed as the
            // second argument.
            string nomeTabela = TraducaoAlnolor.TraduzTagCache((int)LeitorAtributo.RecuperaTraducaoTagAttribute(tipoDado), "");

            LoggerApp.GeraLog(string.Format("Loja: {0} - Balança: {1} - mundança automática na opção de carga:  De alterados para completa. Dado: {2} - Qtde Alterados: {3}", CodigoLojaInt, balanca, nomeTabela, qtdeAlterada),
                CategoriaLogAplicacao.Informacao, true, true);
        }

        /// <summary>
        /// Answers a request for extra field 2 with the same steps as extra field 1: it logs the
        /// start, sets the line limit for the scale type, sends full or changed and deleted
        /// records, and may switch to a full load when changes are large. On an exception both
        /// lists are set to null.
        /// </summary>
        private void DadosFast_OnPedidoCamposExtra2(object sender, PedidoMessage e)
        {
            try
            {
                using (CampoExtra2Negocio campoExtra2Negocio = new CampoExtra2Negocio(CodigoLojaInt))
                {
                    //informacao para o log
                    LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt).GeraLogProcesso11(
                        (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Full) ? EventosLogEnumP11.TransmissaoCampoExtra2CompletaIniciada : EventosLogEnumP11.TransmissaoCampoExtra2AlteradosIniciada,
                        RetornoMsgLogEnum.Sucesso, LogAlnolorMessageNegocio.SituacaoEnum.EmAndamento, e.Balanca);

                    // The first CampoExtra2 limit row for this scale type sets
                    // LimiteLinhasCampoExtra2. When no row is found, the earlier value stays.
                    using (LimiteDadosNegocio limiteDados = new LimiteDadosNegocio(CodigoLojaInt))
                    {
                        int codTipoBalanca = e.ObjBalanca.CodigoTipoBalanca;
                        List<AbstractTO> limiteLinhasExtra2 = limiteDados.ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum.CampoExtra2, codTipoBalanca);
                        if (limiteLinhasExtra2 != null && limiteLinhasExtra2.Count > 0)
                        {
                            LimiteDadoTO limiteExtra = limiteLinhasExtra2[0] as LimiteDadoTO;
                            (sender as DadosRedeFast).LimiteLinhasCampoExtra2 = limiteExtra.NumMaxLinhas;
                        }
                    }

                    if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.Full)
                    {
                        (sender as DadosRedeFast).CamposExtra2Balanca = campoExtra2Negocio.ConsultaCamposExtras2AssociadosBalanca(e.Balanca, "selecionarCamposExtra2AssociadosTX");
                    }
                    else
                    {
                        // The full list is loaded in advance so an incremental request can fall
                        // back to it without another query.
                        List<AbstractTO> todasLinhas = campoExtra2Negocio.ConsultaCamposExtras2AssociadosBalanca(e.Balanca, "selecionarCamposExtra2AssociadosTX");

                        (sender as DadosRedeFast).CamposExtra2Balanca = campoExtra2Negocio.ConsultaCamposExtras2AssociadosBalanca(e.Balanca, "selecionarCamposExtra2AlteradosAssociadosTX");
                        (sender as DadosRedeFast).CamposExtra2ExcluidosBalanca = campoExtra2Negocio.ConsultaInformacaoAExcluir(e.Balanca, "selecionarCamposExtra2ExcluidosTX", false);


                        // Out of Memory ou Envio falhando pois volume total de campos extra 2 a enviar é muito grande, troca para carga completa
                        int qtdeExcluidos = (sender as DadosRedeFast).CamposExtra2ExcluidosBalanca.Count;
                        // The deleted list is read before the changed list; both counts add up to
                        // the incremental load size compared below.
                        int qtdeAlterada = (sender as DadosRedeFast).CamposExtra2Balanca.Count;
                        int qtdeTotal = qtdeAlterada + qtdeExcluidos;

                        if (!mantemCargaDeAlterados)
                        {
                            // The same half-of-total rule as extra field 1: with 40 records, 20 or
                            // more changed plus deleted records turn the load into a full one,
                            // unless the sender uses file communication or mantemCargaDeAlterados
                            // is true.
                            if ((qtdeTotal > 0) && ((todasLinhas.Count / 2d <= qtdeTotal) && (!(sender as DadosRedeFast).ComunicacaoViaArquivo)))
                            {
                                GeraLogMudancaAlterados(TipoDadoEnum.CampoExtra2, qtdeTotal, e.Balanca);

                                // The request and the scale's configuration both switch to Full
                                // for CampoExtra2. The full list replaces the changed list and the
                                // deleted list is cleared.
                                e.OpcaoComunicacao = OpcoesComunicacaoEnum.Full;
                                e.ObjBalanca.ConfiguracaoComunicacao.ListaOpcoesComunicacao[TipoDadoEnum.CampoExtra2] = OpcoesComunicacaoEnum.Full;
                                (sender as DadosRedeFast).CamposExtra2Balanca = todasLinhas;
                                (sender as DadosRedeFast).CamposExtra2ExcluidosBalanca.Clear();
                            }
                        }
                    }
                }
            }
            catch
            {
                (sender as DadosRedeFast).CamposExtra2Balanca = null;
                (sender as DadosRedeFast).CamposExtra2ExcluidosBalanca = null;
            }
        }
    }
}
