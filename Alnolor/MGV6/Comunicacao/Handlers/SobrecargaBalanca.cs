/*
 * Event data giving a scale number, a date and a decimal ValorSobrecarga.
 */
using System;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class SobrecargaBalanca : EventArgs
    {
        public int Balanca { get; set; }

        public DateTime Data { get; set; }

        public decimal ValorSobrecarga { get; set; }
    }
}
