/*
 * Event arguments that carry one exception in Valor, as MailController.onErro raises them.
 */
using System;

namespace Alnolor.Componentes.Eventos
{
    public class EventoException : EventArgs
    {
        public Exception Valor { get; set; }
    }
}
