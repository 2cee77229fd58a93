/*
 * Event data giving a scale number, a date, a separate integer Hora and a Transacao number.
 */
using System;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class TransacaoBalanca : EventArgs
    {
        public int Balanca { get; set; }

        public DateTime Data { get; set; }

        public int Hora { get; set; }

        public int Transacao { get; set; }
    }
}
