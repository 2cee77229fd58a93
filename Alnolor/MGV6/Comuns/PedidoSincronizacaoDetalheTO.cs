/*
 * Progress record for one store within a synchronization request; AtualizaPercentual raises its
 * percentage step by step, up to 100.
 */
using System;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Comuns
{
    public class PedidoSincronizacaoDetalheTO
    {
        /// <summary>Pedido do detalhe (CODIGO_PEDIDO), para gravar o andamento só nele.</summary>
        public int CodigoPedido { get; set; }

        public decimal Percentual { get; set; }

        public StatusPedidoSincronizacaoEnum StatusPedidoMonitor { get; set; }

        public int NumeroTentativa { get; set; }

        public string Mensagem { get; set; }

        public DateTime DataUltimaAtualizacao { get; set; }

        public LojaTO Loja { get; set; }

        /// <summary>
        /// Reads Loja.CodigoInt, so it throws when Loja is null.
        /// </summary>
        public int CodiogoDaLoja
        {
            get { return Loja.CodigoInt; }
        }

        /// <summary>
        /// Adds parcial as a share of total. With total 8 and parcial 2, Percentual grows by 25. A
        /// total of zero or less leaves it unchanged, and the result never exceeds 100.
        /// </summary>
        public void AtualizaPercentual(int total, int parcial)
        {
            if (total > 0)
                Percentual = Math.Min(100, Percentual + parcial * 100m / total);
        }
    }
}
