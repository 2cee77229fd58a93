/*
 * Event data pairing a scale number with one ItemAcumulado record.
 */
using System;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class ItemAcumuladoBalanca : EventArgs
    {
        public int Balanca { get; set; }

        public ItemAcumulado Acumulado { get; set; }
    }
}
