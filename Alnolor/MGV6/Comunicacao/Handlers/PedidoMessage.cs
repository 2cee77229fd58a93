/*
 * Request for one scale's data; DadosRedeFast.Pede hands the same instance, unchanged, to every
 * subscriber of the matching event.
 */
using System;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comunicacao.Balancas;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class PedidoMessage : EventArgs
    {
        public int Balanca { get; set; }

        public OpcoesComunicacaoEnum OpcaoComunicacao { get; set; }

        public BalancaPrix ObjBalanca { get; set; }
    }
}
