using System;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    /// <summary>Venda acumulada de um item informada pela balança.</summary>
    public class ItemAcumulado
    {
        public ItemTO Item { get; set; }

        public decimal Preco { get; set; }

        public decimal Quantidade { get; set; }

        public decimal Peso { get; set; }

        public int Transacoes { get; set; }
    }
}
