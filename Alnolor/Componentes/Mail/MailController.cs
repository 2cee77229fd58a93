using System;
using Alnolor.Componentes.Eventos;

namespace Alnolor.Componentes.Mail
{
    /// <summary>Envia os e-mails da fila de uma loja.</summary>
    public class MailController
    {
        public bool IsBodyHtml { get; set; }

        public event EventHandler<EventoException> onErro;

        public void AvaliaPedidosEMail(int codigoLoja)
        {
            throw new NotImplementedException();
        }
    }
}
