/*
 * A synchronization request with its type, sync kind, status, request and processing dates,
 * requester and simultaneity flag. Details are added through Adicionar, which creates a detail,
 * lets the caller fill it, and then stores it. Detalhes returns them in insertion order.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class PedidoSincronizacaoTO
    {
        private readonly List<PedidoSincronizacaoDetalheTO> detalhes = new List<PedidoSincronizacaoDetalheTO>();

        public int Codigo { get; set; }

        public TipoDePedidoEnum TipoDePedido { get; set; }

        public TipoDeSincronizacaoEnum TipoDeSincronizacao { get; set; }

        public StatusPedidoSincronizacaoEnum StatusDoPedido { get; set; }

        public DateTime DataSolicitacao { get; set; }

        public DateTime? DataProcessamento { get; set; }

        public bool Simultaneidade { get; set; }

        public string Solicitante { get; set; }

        public IEnumerable<PedidoSincronizacaoDetalheTO> Detalhes
        {
            get { return detalhes; }
        }

        public void Adicionar(Action<PedidoSincronizacaoDetalheTO> preenche)
        {
            PedidoSincronizacaoDetalheTO detalhe = new PedidoSincronizacaoDetalheTO();
            // The detail is stored only after the callback returns. If preenche throws, nothing is
            // added.
            preenche(detalhe);
            detalhes.Add(detalhe);
        }
    }
}
