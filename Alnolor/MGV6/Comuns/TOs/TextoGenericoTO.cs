/*
 * A generic text entry with its code, date and text.
 */
using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class TextoGenericoTO
    {
        public int Codigo { get; set; }

        public DateTime Data { get; set; }

        public string TextoGenerico { get; set; }
    }
}
