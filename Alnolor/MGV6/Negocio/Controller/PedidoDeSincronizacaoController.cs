using System;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Controller
{
    public class PedidoDeSincronizacaoController : IDisposable
    {
        public bool FazPedidoDeSincronizacaoCargaBalanca(LojaTO loja, TipoDeSincronizacaoEnum tipo, ref string mensagem, TipoDePedidoEnum tipoPedido)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
