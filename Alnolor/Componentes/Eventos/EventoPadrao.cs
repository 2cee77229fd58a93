/*
 * Generic event arguments; each event defines what text Arg1 and objects Arg2, Arg4 and Arg5 mean.
 */
using System;

namespace Alnolor.Componentes.Eventos
{
    public class EventoPadrao : EventArgs
    {
        public string Arg1 { get; set; }

        public object Arg2 { get; set; }

        public object Arg4 { get; set; }

        public object Arg5 { get; set; }
    }
}
