/*
 * Exception subclass whose only constructor takes the message text.
 */
using System;

namespace Alnolor.MGV6.Comuns.Exceptions
{
    public class NegocioException : Exception
    {
        public NegocioException(string mensagem) : base(mensagem)
        {
        }
    }
}
