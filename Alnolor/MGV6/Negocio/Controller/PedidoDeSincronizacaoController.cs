/*
 * Records synchronization requests in the database of the local store or headquarters. Both
 * methods fill a PedidoSincronizacaoNegocio entity with the request type, the current time and the
 * machine name. They add one detail per target store with an empty message, mark the entity as new
 * and save it. The first method targets one store and turns any exception into false plus its
 * message. The second targets every store except the main one, lets exceptions propagate and
 * returns the new request code. Dispose holds nothing.
 */
using System;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Negocio.Controller
{
    public class PedidoDeSincronizacaoController : IDisposable
    {
        /// <summary>
        /// Registra o pedido de sincronização (pendente) da loja dada; mensagem recebe o erro quando não foi registrado.
        /// </summary>
        public bool FazPedidoDeSincronizacaoCargaBalanca(LojaTO loja, TipoDeSincronizacaoEnum tipo, ref string mensagem, TipoDePedidoEnum tipoPedido)
        {
            try
            {
                // The database is chosen by the local store or headquarters code, not by the
                // target store; the target appears only inside the detail.
                using (PedidoSincronizacaoNegocio negocio = new PedidoSincronizacaoNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
                {
                    negocio.Entidade.TipoDePedido = tipoPedido;
                    negocio.Entidade.TipoDeSincronizacao = tipo;
                    negocio.Entidade.DataSolicitacao = DateTime.Now;
                    negocio.Entidade.Solicitante = Environment.MachineName;
                    // Each detail starts pending: the current time as last update and an empty
                    // message.
                    negocio.Entidade.Adicionar(d => { d.Loja = loja; d.DataUltimaAtualizacao = DateTime.Now; d.Mensagem = ""; });
                    // NovoRegistro set to true makes Salva insert a new request rather than update
                    // one.
                    negocio.NovoRegistro = true;
                    negocio.Salva();
                }
                return true;
            }
            catch (Exception e)
            {
                // Only the exception text is passed back; on success mensagem keeps whatever the
                // caller passed in.
                mensagem = e.Message;
                return false;
            }
        }

        /// <summary>Pede a sincronização das demais lojas a partir da loja principal; numeroPedido recebe o código do pedido.</summary>
        public void FazPedidoDeSincronizacaoAposCargaRemota(LojaTO lojaPrincipal, ref int numeroPedido)
        {
            using (PedidoSincronizacaoNegocio negocio = new PedidoSincronizacaoNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
            {
                negocio.Entidade.TipoDePedido = TipoDePedidoEnum.Imediato;
                negocio.Entidade.TipoDeSincronizacao = TipoDeSincronizacaoEnum.ViaLojaPrincipal;
                negocio.Entidade.DataSolicitacao = DateTime.Now;
                negocio.Entidade.Solicitante = Environment.MachineName;
                // Filtering is by CodigoInt: with stores 1, 2 and 3 and main store 2, details go
                // to 1 and 3; if the main store is the only one, the request is saved with no
                // details.
                foreach (LojaTO loja in LojaNegocio.RetornaListaSomenteLojas().FindAll(l => l.CodigoInt != lojaPrincipal.CodigoInt))
                    negocio.Entidade.Adicionar(d => { d.Loja = loja; d.DataUltimaAtualizacao = DateTime.Now; d.Mensagem = ""; });
                negocio.NovoRegistro = true;
                negocio.Salva();
                // Read after Salva, so it is the code the request holds once saved.
                numeroPedido = negocio.Codigo;
            }
        }

        /// <summary>
        /// Empty; the interface only lets callers wrap the controller in a using block.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
