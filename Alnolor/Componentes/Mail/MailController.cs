/*
 * Sends a store's queued e-mails over SMTP. AvaliaPedidosEMail walks the pending entries of that
 * store's queue. For each entry, Envia builds a MailMessage and SmtpClient from the entry's own
 * server settings, and a successful send then marks the entry as sent. Failures are reported per
 * entry through onErro without stopping the loop.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using Alnolor.Componentes.Eventos;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.Componentes.Mail
{
    /// <summary>Envia os e-mails da fila de uma loja.</summary>
    public class MailController
    {
        /// <summary>
        /// Applies to every message this instance sends, not per queue entry.
        /// </summary>
        public bool IsBodyHtml { get; set; }

        public event EventHandler<EventoException> onErro;

        /// <summary>
        /// Envia por SMTP cada e-mail pendente da fila da loja e o marca como enviado; um envio que falha fica na
        /// fila e vai para onErro.
        /// </summary>
        public void AvaliaPedidosEMail(int codigoLoja)
        {
            using (FilaMailNegocio fila = new FilaMailNegocio(codigoLoja))
            {
                foreach (FilaMailTO email in fila.SelecionaPendentes())
                {
                    try
                    {
                        Envia(email);
                        // Runs only when Envia returned without throwing; if MarcaEnviado itself
                        // throws, the catch below reports it although the mail already went out.
                        fila.MarcaEnviado(email.Codigo);
                    }
                    catch (Exception erro)
                    {
                        // The new exception names the e-mail and store and keeps the original as
                        // InnerException; with no subscriber the failure is dropped.
                        if (onErro != null)
                            onErro(this, new EventoException { Valor = new Exception("E-mail " + email.Codigo + " da loja " + codigoLoja + " não enviado: " + erro.Message, erro) });
                    }
                }
            }
        }

        private void Envia(FilaMailTO email)
        {
            using (MailMessage mensagem = new MailMessage())
            using (SmtpClient smtp = new SmtpClient(email.SmtpServer, email.SmtpServerPort))
            {
                mensagem.From = new MailAddress(email.From);
                // Recipients may be separated by ';' or ','; empty pieces are skipped and each is
                // trimmed, so "a@x; b@y," yields two addresses.
                foreach (string destinatario in email.To.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    mensagem.To.Add(destinatario.Trim());
                mensagem.Subject = email.Subject;
                mensagem.SubjectEncoding = Encoding.UTF8;
                mensagem.Body = email.Body;
                mensagem.BodyEncoding = Encoding.UTF8;
                mensagem.IsBodyHtml = IsBodyHtml;
                if (email.NotificaEntrega)
                    mensagem.DeliveryNotificationOptions = DeliveryNotificationOptions.OnSuccess;
                smtp.EnableSsl = email.SmtpSsl;
                // Default credentials take precedence; explicit user, password and domain are set
                // only when those are off and SmtpAuthentication is on, otherwise no credentials.
                if (email.SmtpUserDefaultCredentials)
                    smtp.UseDefaultCredentials = true;
                else if (email.SmtpAuthentication)
                    smtp.Credentials = new NetworkCredential(email.SmtpServerUser, email.SmtpServerPassword, email.SmtpServerDomain);
                smtp.Send(mensagem);
            }
        }
    }
}
