/*
 * Creates and saves one synchronization request for the kind of synchronization given at
 * construction, with one item per store. Subclasses supply Verifica, which decides whether to call
 * Agenda, and set Time, a period in milliseconds. Agenda gets the stores from ObtemLojas, fills
 * the request header, adds a pending item for each store and saves the request as a new record.
 */
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.TOs;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;
using System;
using System.Linq;

namespace CargaRemota
{
    public abstract class AgendaPedidoDeSincronizacao
    {
        /// <summary>
        /// Fixed at construction. It picks the store source in ObtemLojas and is the
        /// TipoDeSincronizacao written on every request.
        /// </summary>
        private readonly TipoDeSincronizacaoEnum _tipoDeSincronizacaoEnum;

        public abstract void Verifica();

        public AgendaPedidoDeSincronizacao(ConfiguracaoBasicaDeContingenciaTO configuracaoBasicaDeContingencia, TipoDeSincronizacaoEnum tipoDeSincronizacaoEnum)
        {
            _tipoDeSincronizacaoEnum = tipoDeSincronizacaoEnum;
            ConfiguracaoBasicaDeContingencia = configuracaoBasicaDeContingencia;
        }

        public ConfiguracaoBasicaDeContingenciaTO ConfiguracaoBasicaDeContingencia { get; private set; }

        /// <summary>
        /// The request is saved even when ObtemLojas yields null or no stores; it then has no
        /// per-store items.
        /// </summary>
        public virtual void Agenda()
        {
            var lojas = ObtemLojas(_tipoDeSincronizacaoEnum);
            using (var negocio = new PedidoSincronizacaoNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
            {
                negocio.Entidade.TipoDeSincronizacao = _tipoDeSincronizacaoEnum;                
                negocio.Entidade.DataProcessamento = null;
                negocio.Entidade.DataSolicitacao = DateTime.Now;
                negocio.Entidade.Simultaneidade = ConfiguracaoBasicaDeContingencia.Simultaneidade;
                negocio.Entidade.Solicitante = Environment.MachineName;
                negocio.Entidade.TipoDePedido = TipoDePedidoEnum.TCP;

                // Translated once and reused as the initial message of every store item.
                var statusPedido = StatusPedidoSincronizacaoEnum.Pendente.RecuperaTraducaoTagAttribute().ToString().TraduzTagCache(); //status pendente
                
                if (lojas != null && lojas.Any())
                {
                    foreach (var loja in lojas)
                    {
                        // Each store item starts at zero attempts and zero percent, stamped with
                        // the current time.
                        negocio.Entidade.Adicionar(p =>
                        {
                            p.Loja = loja;
                            p.DataUltimaAtualizacao = DateTime.Now;
                            p.NumeroTentativa = 0;
                            p.Percentual = 0;
                            p.Mensagem = statusPedido;
                        });
                    }
                }

                negocio.NovoRegistro = true;
                negocio.Salva();                
            }            
        }

        /// <summary>
        /// For Global, the stores are those listed in the main store's current configuration; for
        /// any other kind, the active stores from the database. Agenda checks the result for null
        /// before using it.
        /// </summary>
        private static IEnumerable<LojaTO> ObtemLojas(TipoDeSincronizacaoEnum tipoDeSincronizacao)
        {
            IEnumerable<LojaTO> lojas = new List<LojaTO>();
            if (tipoDeSincronizacao == TipoDeSincronizacaoEnum.Global)
            {
                using (var negocioConfiguracaoGlobal = new ConfiguracaoLojaPrincipalNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
                {
                    negocioConfiguracaoGlobal.CarregaConfiguracaoAtual();                    
                    lojas = negocioConfiguracaoGlobal.Entidade.Lojas;
                }
            }
            else
            {
                using (var ln = new LojaNegocio())
                {
                    //Carregar somente as ativas.
                    lojas = ln.SelecionaLojasNoBD(false, false);
                }
            }

            return lojas;
        }

        /// <summary>
        /// Interval in milliseconds, set by each subclass constructor: 60000 for
        /// AgendamentoDePedidoVariavel and IntervaloFixo × 60000 for AgendamentoDoPedidoFixo.
        /// </summary>
        public long Time { get; protected set; }
    }
}
