/*
 * Sends the main store's data to several branch stores at once. For each branch detail, a
 * thread-pool worker builds the sync steps and opens an import on the service. It then runs the
 * steps in Ordem order, saving progress and status after each one, and closes the import. A static
 * counter and event let the calling thread block until the last worker ends. Any failure, whether
 * refused, thrown or step-level, turns the overall result false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Entidades;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Persistencia;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Negocio.TOs;

namespace CargaRemota.Controller
{
    public class SincronizacaoLojaPrincipalController : SincronizacaoController
    {
        internal static class CONSTANTES
        {
            /// <summary>
            /// Translation tag numbers are passed to TraducaoAlnolor. Each translated text is
            /// formatted with the branch code as argument 0.
            /// </summary>
            public const int NAO_FOI_POSSIVEL_ESTABELECER_CONEXAO = 119712;
            public const int ENDERECO_INFORMADO_INVALIDO = 119713;
        }

        /// <summary>
        /// Static, so it is shared by every instance. It holds the number of queued workers still
        /// running, and each worker lowers it once in its finally.
        /// </summary>
        static int _numeroDePedidosDeDetalhesAguardandoFinalizacao = 0;
        static ManualResetEvent _pedidoFinalizado = new ManualResetEvent(false);

        
        public SincronizacaoLojaPrincipalController(PedidoSincronizacaoTO pedidoSincronizacao, ConfiguracaoLojaPrincipalTO configuracaoLojaPrincipal,
                                                                                                 ConfiguracaoSistemaNegocio configuracaoSistemaNegocio) 
            :base (pedidoSincronizacao, configuracaoSistemaNegocio)
        {            
            ConfiguracaoLojaPrincipal = configuracaoLojaPrincipal;
        }

        public ConfiguracaoLojaPrincipalTO ConfiguracaoLojaPrincipal { get; private set; }

        public override bool SincronizaDadosDasLojas(IEnumerable<PedidoSincronizacaoDetalheTO> detalhes, bool sincronizaManual = false)
        {
            bool retorno = false;
            // For zero details no worker is queued and the method returns false without waiting.
            _numeroDePedidosDeDetalhesAguardandoFinalizacao = detalhes.Count();

            if (_numeroDePedidosDeDetalhesAguardandoFinalizacao > 0)
            {
                // Clears any Set left by an earlier call, so WaitOne below waits for this batch
                // only.
                _pedidoFinalizado.Reset();
                // Any branch that fails turns it false; workers only ever write false.
                retorno = true;

                for (int index = 0; index < detalhes.Count(); index++)
                {
                    int numeroDeThreadsSimultaneos = 1;

                    if (ConfiguracaoLojaPrincipal.ConfiguracaoBasicaDeContingencia.Simultaneidade)
                        numeroDeThreadsSimultaneos = ConfiguracaoLojaPrincipal.ConfiguracaoBasicaDeContingencia.QuantidadeAtualizacaoSimultanea;

                    // These pool limits apply to the whole process. They are reset on each pass
                    // with the same value: one worker when Simultaneidade is off, or else
                    // QuantidadeAtualizacaoSimultanea.
                    ThreadPool.SetMaxThreads(numeroDeThreadsSimultaneos, numeroDeThreadsSimultaneos);
                    ThreadPool.SetMinThreads(numeroDeThreadsSimultaneos, numeroDeThreadsSimultaneos);

                    // Declared inside the loop, so each closure captures its own detail rather
                    // than the loop index.
                    var detalhe = detalhes.ToList()[index];

                    var currentHandle = new ManualResetEvent(false);

                    ThreadPool.QueueUserWorkItem((t) =>
                    {
                        try
                        {
                            ParametroDaSincronizacao parametro = new ParametroDaSincronizacao();

                            parametro.CodigoDaLojaDeOrigem = ConfiguracaoLojaPrincipal.CodigoDaLojaPrincipal;
                            parametro.TipoDeDados = ConfiguracaoLojaPrincipal.TipoDeDados.ToList();
                            parametro.MGVServiceGlobal = MGVService;
                            parametro.PalavraChaveOrigem = ConfiguracaoSistemaNegocio.PalavraChaveWS;
                            parametro.PalavraChaveDestino = ConfiguracaoSistemaNegocio.PalavraChaveWS;

                            // Each worker loads its own set of steps. Total is summed from the
                            // counts the steps loaded, so for example 40 images and 200 items give
                            // 240.
                            List<SincronizacaoDados> sincronizacoesDados = CarregaSincronizacoes(parametro).ToList();

                            int total = sincronizacoesDados.Sum(p => p.Total);

                            // If the service refuses to start the import, its message goes on the
                            // detail and no step runs.
                            var retornoDaImportacao = MGVService.IniciaImportacao(detalhe.CodiogoDaLoja, ConfiguracaoSistemaNegocio.PalavraChaveWS, total, 3);

                            if (retornoDaImportacao.Importado)
                            {
                                SincronizacaoDeLojaArgument argument = new SincronizacaoDeLojaArgument();
                                argument.Detalhe = detalhe;
                                argument.NumeroDaImportacao = retornoDaImportacao.Codigo;
                                argument.SincronizacoesDados = sincronizacoesDados;

                                SincronizaDadosDaLoja(argument);
                                // The import is closed only after the steps run, even when a step
                                // failed; an exception thrown before this point skips it.
                                if (!argument.Resultado)
                                    retorno = false;

                                MGVService.FinalizaImportacao(retornoDaImportacao.Codigo);
                            }
                            else
                            {
                                detalhe.Mensagem = retornoDaImportacao.Msg;
                                retorno = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Other exceptions keep their own message text.
                            string mensagem = ex.Message;

                            // An unreachable endpoint is reported with the translated "could not
                            // connect" message, an invalid address with its own, naming the branch.
                            if (ex is EndpointNotFoundException)
                                mensagem = string.Format(TraducaoAlnolor.TraduzTagCache(CONSTANTES.NAO_FOI_POSSIVEL_ESTABELECER_CONEXAO), detalhe.CodiogoDaLoja);
                            else if (ex is UriFormatException)
                                mensagem = string.Format(TraducaoAlnolor.TraduzTagCache(CONSTANTES.ENDERECO_INFORMADO_INVALIDO), detalhe.CodiogoDaLoja);

                            TrataErro(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);

                            detalhe.Mensagem = mensagem;
                            retorno = false;
                        }
                        finally
                        {
                            currentHandle.Set();
                            currentHandle.Dispose();

                            // Only the worker that brings the counter to zero releases the wait,
                            // however many branches ran. Because it sits in finally, a throwing
                            // worker still counts.
                            if (Interlocked.Decrement(ref _numeroDePedidosDeDetalhesAguardandoFinalizacao) == 0)
                                _pedidoFinalizado.Set();
                        }
                    });
                }

                // Blocks the caller until every queued worker has decremented the counter.
                _pedidoFinalizado.WaitOne();
            }

            return retorno;
        }

        protected override void SincronizaDadosDaLoja(SincronizacaoDeLojaArgument argument)
        {
            bool retorno = true;

            // Sorting by Ordem sets the import order, for example configuration (10) before
            // departments (20) before items (190).
            List<SincronizacaoDados> sincronizacoesDados = argument.SincronizacoesDados.OrderBy(p => p.Ordem).ToList();
            using (var pedidoSincronizacaoDetalheNegocio = new PedidoSincronizacaoDetalheNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
            {
                int _count = sincronizacoesDados.Count();
                for (int index = 0; index < _count; index++)
                {
                    var sincronizacaoDados = sincronizacoesDados[index];
                    // Every step writes into the import this branch opened.
                    sincronizacaoDados.Parametro.NumeroDaImportacao = argument.NumeroDaImportacao;

                    // A failed step does not stop the loop; later steps still run, but the branch
                    // ends with inconsistencies and a false result.
                    if (sincronizacaoDados.Sincroniza())
                    {
                        argument.Detalhe.AtualizaPercentual(argument.Total, sincronizacaoDados.Total);
                    }
                    else
                    {
                        argument.Detalhe.Mensagem = argument.Mensagens;
                        argument.Detalhe.StatusPedidoMonitor = StatusPedidoSincronizacaoEnum.FinalizadoComInconsistencias;
                        retorno = false;
                    }

                    // Both writes happen after every step, including failed ones, so the stored
                    // percent and status track each step as it ends.
                    pedidoSincronizacaoDetalheNegocio.AtualizaPercentual(argument.Detalhe);
                    pedidoSincronizacaoDetalheNegocio.AtualizaStatus(argument.Detalhe);
                }
            }

            argument.Resultado = retorno;
        }
    }
}
