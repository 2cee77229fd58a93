/*
 * Spreads one synchronization request over its stores with Parallel.ForEach; SincronizaDadosDaLoja
 * handles each store. It builds a client to that store's service, loads the base class's
 * sincronizações for the configured data types, and runs them inside one import opened with
 * IniciaImportacao and closed with FinalizaImportacao. Each store's outcome is kept in its own
 * SincronizacaoDeLojaArgument. The loop's finally block saves that outcome, as status and
 * percentage, through PedidoSincronizacaoDetalheNegocio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Negocio.TOs;
using Alnolor.MGV6.WebService.Negocio;
using Alnolor.MGV6.WebService.Negocio.MGVService;

namespace CargaRemota.Controller
{
    /// <summary>
    /// Sincronização via contingência de rede: a central exporta os tipos de dados configurados e os importa em cada
    /// loja do pedido pelo serviço web da loja (o que a carga remota da loja hospeda, no IPCargaRemota, PortaWS,
    /// TipoProtocoloWS e PalavraChaveWS do banco da loja). As lojas vão uma a uma, ou tantas juntas quanto a
    /// simultaneidade configurada.
    /// </summary>
    public class SincronizacaoContingenciaRedeController : SincronizacaoController
    {
        public SincronizacaoContingenciaRedeController(PedidoSincronizacaoTO pedidoSincronizacao, ConfiguracaoContingenciaRedeTO configuracao, ConfiguracaoSistemaNegocio configuracaoSistemaNegocio)
            : base(pedidoSincronizacao, configuracaoSistemaNegocio)
        {
            Configuracao = configuracao;
        }

        public ConfiguracaoContingenciaRedeTO Configuracao { get; private set; }

        /// <summary>Verdadeiro quando todas as lojas receberam todos os dados.</summary>
        public override bool SincronizaDadosDasLojas(IEnumerable<PedidoSincronizacaoDetalheTO> detalhes, bool sincronizaManual = false)
        {
            // Each detail gets its own argument, so parallel workers never share result state;
            // ToList fixes the set that the final check reads.
            List<SincronizacaoDeLojaArgument> argumentos = detalhes.Select(d => new SincronizacaoDeLojaArgument { Detalhe = d }).ToList();
            ConfiguracaoBasicaDeContingenciaTO basica = Configuracao.ConfiguracaoBasicaDeContingencia;
            // Simultaneidade off gives 1 worker. On with QuantidadeAtualizacaoSimultanea 0 still
            // gives Math.Max(1, 0) = 1; with 4, up to four stores run at once.
            ParallelOptions opcoes = new ParallelOptions { MaxDegreeOfParallelism = basica.Simultaneidade ? Math.Max(1, basica.QuantidadeAtualizacaoSimultanea) : 1 };
            // ForEach returns only after every store has finished, so the final check sees every
            // Resultado.
            Parallel.ForEach(argumentos, opcoes, argumento =>
            {
                // Exceptions are caught per store, so one unreachable store does not stop the
                // others or escape ForEach.
                try
                {
                    SincronizaDadosDaLoja(argumento);
                }
                catch (Exception ex)
                {
                    LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.Fatal, ex, GetType().ToString(), "SincronizaDadosDasLojas", false, false);
                    argumento.Detalhe.Mensagem = ex.Message;
                    // For connection and address errors, the raw message is replaced by a
                    // translated text formatted with the store code.
                    if (ex is EndpointNotFoundException)
                        argumento.Detalhe.Mensagem = string.Format(TraducaoAlnolor.TraduzTagCache(SincronizacaoLojaPrincipalController.CONSTANTES.NAO_FOI_POSSIVEL_ESTABELECER_CONEXAO), argumento.Detalhe.CodiogoDaLoja);
                    else if (ex is UriFormatException)
                        argumento.Detalhe.Mensagem = string.Format(TraducaoAlnolor.TraduzTagCache(SincronizacaoLojaPrincipalController.CONSTANTES.ENDERECO_INFORMADO_INVALIDO), argumento.Detalhe.CodiogoDaLoja);
                    argumento.Resultado = false;
                }
                finally
                {
                    // Runs even after an early return or an exception, so every store ends with
                    // Sucesso or FinalizadoComInconsistencias saved.
                    argumento.Detalhe.StatusPedidoMonitor = argumento.Resultado ? StatusPedidoSincronizacaoEnum.Sucesso : StatusPedidoSincronizacaoEnum.FinalizadoComInconsistencias;
                    // A new business object per store and per call keeps parallel workers from
                    // sharing one.
                    using (PedidoSincronizacaoDetalheNegocio negocio = new PedidoSincronizacaoDetalheNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
                    {
                        negocio.AtualizaPercentual(argumento.Detalhe);
                        negocio.AtualizaStatus(argumento.Detalhe);
                    }
                }
            });
            // An empty request returns false even though All over no items would be true.
            return argumentos.Any() && argumentos.All(a => a.Resultado);
        }

        protected override void SincronizaDadosDaLoja(SincronizacaoDeLojaArgument argument)
        {
            PedidoSincronizacaoDetalheTO detalhe = argument.Detalhe;
            // Address, port, protocol and keyword come from the store's own database
            // configuration, not from the store list.
            LojaTO loja = ObtemServicoDaLoja(detalhe.CodiogoDaLoja);
            MGVServiceClient cliente;
            string guid;
            WSClientHelper.InicialServico(loja, out cliente, out guid);
            try
            {
                ParametroDaSincronizacao parametro = new ParametroDaSincronizacao
                {
                    CodigoDaLojaDeOrigem = InformacoesMGV.CodigoLojaOuMatriz(),
                    TipoDeDados = Configuracao.TipoDeDados.ToList(),
                    MGVServiceGlobal = MGVService,
                    MGVServiceLoja = cliente,
                    PalavraChaveOrigem = ConfiguracaoSistemaNegocio.PalavraChaveWS,
                    PalavraChaveDestino = loja.PalavraChave
                };
                // Ordered by Ordem, so data types are sent in a fixed sequence within the one
                // import.
                argument.SincronizacoesDados = CarregaSincronizacoes(parametro).OrderBy(p => p.Ordem).ToList();

                ERetornoImp inicio = cliente.IniciaImportacao(detalhe.CodiogoDaLoja, loja.PalavraChave, argument.Total, 3);
                // A refused start skips FinalizaImportacao; the finally block below still closes
                // or aborts the client.
                if (!inicio.Importado)
                {
                    detalhe.Mensagem = inicio.Msg;
                    argument.Resultado = false;
                    return;
                }

                bool retorno = true;
                // A failed data type does not stop the loop; the remaining types are still sent
                // and the store ends with Resultado false.
                foreach (SincronizacaoDados dados in argument.SincronizacoesDados)
                {
                    // Every data type sends under the same import number returned by
                    // IniciaImportacao.
                    dados.Parametro.NumeroDaImportacao = inicio.Codigo;
                    if (dados.Sincroniza())
                        detalhe.AtualizaPercentual(argument.Total, dados.Total);
                    else
                        retorno = false;
                }
                // Called even when some data types failed, so the store closes the import it
                // opened.
                cliente.FinalizaImportacao(inicio.Codigo);
                detalhe.Mensagem = argument.Mensagens;
                argument.Resultado = retorno;
            }
            finally
            {
                // Close is used only on an open channel; any other state, including faulted, is
                // cleaned up with Abort, which does not throw.
                if (cliente.State == CommunicationState.Opened)
                    cliente.Close();
                else
                    cliente.Abort();
            }
        }

        /// <summary>Endereço, porta, protocolo e palavra-chave do serviço web que a carga remota da loja hospeda.</summary>
        private static LojaTO ObtemServicoDaLoja(int codigoLoja)
        {
            // A configuration is opened per store code and disposed as soon as the LojaTO is
            // built.
            using (ConfiguracaoSistemaNegocio configuracao = new ConfiguracaoSistemaNegocio(codigoLoja))
            {
                configuracao.CarregaConfiguracaoAtual();
                return new LojaTO
                {
                    Codigo = codigoLoja.ToString(),
                    UrlDoWebService = configuracao.IPCargaRemota,
                    Porta = configuracao.PortaWS,
                    Protocolo = (int)configuracao.TipoProtocoloWS,
                    PalavraChave = configuracao.PalavraChaveWS
                };
            }
        }
    }
}
