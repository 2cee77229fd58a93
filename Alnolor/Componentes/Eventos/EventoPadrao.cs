using System;

namespace Alnolor.Componentes.Eventos
{
    public class EventoPadrao : EventArgs
    {
        public string Arg1 { get; set; }

        public bool Arg5 { get; set; }
    }
}
