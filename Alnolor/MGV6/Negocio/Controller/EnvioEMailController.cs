/*
 * Queues one HTML e-mail built from a stored mail account, then has the mail component send the
 * store's queue. FazEnvioEmail gets the store code, looks up the account, copies its SMTP settings
 * and addresses into a new queue entry and saves it. Only after both business objects are disposed
 * does it start the send and log any send error. An unknown account code returns before anything
 * is queued or sent.
 */
using System;
using System.Reflection;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.Componentes.Mail;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Negocio.Controller
{
    public static class EnvioEMailController
    {
        /// <summary>
        /// Põe o e-mail (HTML) na fila da loja das tabelas de gerenciamento com a conta codigoEmail (TBCONTAEMAIL) e
        /// envia a fila por SMTP; um envio que falha fica na fila e vai para o log. Conta desconhecida: nada é feito.
        /// </summary>
        public static void FazEnvioEmail(int codigoEmail, string assunto, string html)
        {
            // The same store code serves the account lookup, the queue insert and the send pass,
            // so the new entry lands in the queue that AvaliaPedidosEMail reads.
            int loja = InformacoesMGV.CodigoLojaOuMatriz();
            using (ContaEmailNegocio contaEmail = new ContaEmailNegocio(loja))
            {
                if (!contaEmail.Localiza(codigoEmail))
                    return;
                using (FilaMailNegocio filaMail = new FilaMailNegocio(loja))
                {
                    // Novo starts a fresh entity; each field below must be set before Salva
                    // persists it.
                    filaMail.Novo();
                    filaMail.Entidade.SmtpServer = contaEmail.ServidorEmail;
                    filaMail.Entidade.SmtpServerPort = contaEmail.PortaSMTP;
                    filaMail.Entidade.SmtpServerUser = contaEmail.ContaUsuario;
                    filaMail.Entidade.SmtpServerPassword = contaEmail.SenhaUsuario;
                    filaMail.Entidade.SmtpServerDomain = contaEmail.Dominio;
                    filaMail.Entidade.SmtpAuthentication = contaEmail.Autenticacao;
                    filaMail.Entidade.SmtpSsl = contaEmail.SSL;
                    filaMail.Entidade.SmtpUserDefaultCredentials = contaEmail.CredenciaisUsuario;
                    filaMail.Entidade.From = contaEmail.EmailRemetente;
                    // The recipient comes from the account, not from a parameter, so every message
                    // sent with one account goes to the same address.
                    filaMail.Entidade.To = contaEmail.EmailDestinatario;
                    filaMail.Entidade.NotificaEntrega = contaEmail.NotificaEntrega;
                    filaMail.Entidade.Subject = assunto;
                    filaMail.Entidade.Body = html;
                    filaMail.Salva();
                }
            }
            // The send pass works on the store's whole queue, so entries left there by earlier
            // failed sends go out again here too.
            MailController mc = new MailController();
            mc.IsBodyHtml = true;
            // Send errors only reach the log, with category Erro and this class as source;
            // FazEnvioEmail itself does not report them.
            mc.onErro += (s, e) => LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, e.Valor, typeof(EnvioEMailController).ToString(), MethodBase.GetCurrentMethod().Name);
            mc.AvaliaPedidosEMail(loja);
        }
    }
}
