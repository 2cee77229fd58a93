/*
 * Event data for one scale's reported state: its load number, its printed-label count and its
 * version, plus a ConteudoDMP flag beside the InformacoesDMP object.
 */
using System;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class EstadoBalanca : EventArgs
    {
        public int Balanca { get; set; }

        public bool ConteudoDMP { get; set; }

        public InformacoesDMPTO InformacoesDMP { get; set; }

        public int NumeroCargaBalanca { get; set; }

        public int NumeroEtiquetasImpressas { get; set; }

        public string Versao { get; set; }
    }
}
