/*
 * One queued email together with the SMTP settings needed to send it. These are the server, port,
 * user, password and domain, plus the authentication, SSL and default-credential flags. It also
 * holds the sender, recipient, delivery-notification flag, subject, body and a code.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class FilaMailTO
    {
        public string SmtpServer { get; set; }

        public int SmtpServerPort { get; set; }

        public string SmtpServerUser { get; set; }

        public string SmtpServerPassword { get; set; }

        public string SmtpServerDomain { get; set; }

        public bool SmtpAuthentication { get; set; }

        public bool SmtpSsl { get; set; }

        public bool SmtpUserDefaultCredentials { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        public bool NotificaEntrega { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public int Codigo { get; set; }
    }
}
