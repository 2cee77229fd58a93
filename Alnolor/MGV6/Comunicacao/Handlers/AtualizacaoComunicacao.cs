/*
 * Event data about communicating with one scale: its configuration text, a state enum, a
 * percentage, an attempt count, a byte count and a millisecond count.
 */
using System;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class AtualizacaoComunicacao : EventArgs
    {
        public int Balanca { get; set; }

        public string ConfiguracaoBalanca { get; set; }

        public EstadoComunicacaoBalancaEnum Estado { get; set; }

        public int Porcentagem { get; set; }

        public int Tentativa { get; set; }

        public int QuantidadeBytes { get; set; }

        public int QuantidadeMilissegundos { get; set; }
    }
}
