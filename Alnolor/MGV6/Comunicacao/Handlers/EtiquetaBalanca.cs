/*
 * Event data giving a scale number, a date and its EtiquetasImpressas count.
 */
using System;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class EtiquetaBalanca : EventArgs
    {
        public int Balanca { get; set; }

        public DateTime Data { get; set; }

        public int EtiquetasImpressas { get; set; }
    }
}
