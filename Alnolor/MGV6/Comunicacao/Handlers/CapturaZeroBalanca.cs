/*
 * Event data pairing a scale number with a decimal ValorCaptura.
 */
using System;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class CapturaZeroBalanca : EventArgs
    {
        public int Balanca { get; set; }

        public decimal ValorCaptura { get; set; }
    }
}
