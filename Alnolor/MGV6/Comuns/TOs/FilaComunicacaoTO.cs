/*
 * A queue entry that names a communication configuration code, with a date.
 */
using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class FilaComunicacaoTO : AbstractTO
    {
        public string CodigoConfComunicacao { get; set; }

        public DateTime Data { get; set; }
    }
}
