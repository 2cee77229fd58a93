/*
 * Stores outgoing e-mails in TBFILAEMAIL, each row carrying its own SMTP settings, addresses and
 * text. A new mail is added by filling Entidade and saving through the base class, which takes the
 * values from ObtemParametros. SelecionaPendentes reads the unsent rows back as FilaMailTO
 * objects, and MarcaEnviado flags one row as sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Fila de e-mails da loja (TBFILAEMAIL), enviada pelo MailController.</summary>
    public class FilaMailNegocio : AbstractNegocio
    {
        public FilaMailNegocio()
        {
        }

        public FilaMailNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBFILAEMAIL";
            ChavePrimaria = "FEM_CODIGO";
        }

        /// <summary>
        /// Starts with an empty FilaMailTO so a caller can fill it without calling LimpaCampos
        /// first; LimpaCampos replaces it with a fresh one.
        /// </summary>
        public FilaMailTO Entidade { get; set; } = new FilaMailTO();

        /// <summary>E-mails da fila ainda não enviados, os mais antigos primeiro.</summary>
        public List<FilaMailTO> SelecionaPendentes()
        {
            List<FilaMailTO> pendentes = new List<FilaMailTO>();
            // Only FEM_ENVIADO = 0 counts as pending, in FEM_CODIGO order. Each flag column reads
            // as true only when it holds 1.
            foreach (DataRow linha in Consulta("SELECT * FROM TBFILAEMAIL WHERE FEM_ENVIADO = 0 ORDER BY FEM_CODIGO").Tables[0].Rows)
            {
                pendentes.Add(new FilaMailTO
                {
                    Codigo = Convert.ToInt32(linha["FEM_CODIGO"]),
                    SmtpServer = Convert.ToString(linha["FEM_SERVIDOR"]),
                    SmtpServerPort = Convert.ToInt32(linha["FEM_PORTA"]),
                    SmtpServerUser = Convert.ToString(linha["FEM_USUARIO"]),
                    SmtpServerPassword = Convert.ToString(linha["FEM_SENHA"]),
                    SmtpServerDomain = Convert.ToString(linha["FEM_DOMINIO"]),
                    SmtpAuthentication = Convert.ToInt32(linha["FEM_AUTENTICACAO"]) == 1,
                    SmtpSsl = Convert.ToInt32(linha["FEM_SSL"]) == 1,
                    SmtpUserDefaultCredentials = Convert.ToInt32(linha["FEM_CREDENCIAIS"]) == 1,
                    From = Convert.ToString(linha["FEM_REMETENTE"]),
                    To = Convert.ToString(linha["FEM_DESTINATARIO"]),
                    NotificaEntrega = Convert.ToInt32(linha["FEM_NOTIFICAENTREGA"]) == 1,
                    Subject = Convert.ToString(linha["FEM_ASSUNTO"]),
                    Body = Convert.ToString(linha["FEM_CORPO"])
                });
            }
            return pendentes;
        }

        public void MarcaEnviado(int codigo)
        {
            // A code with no matching row changes nothing in the table.
            Executa("UPDATE TBFILAEMAIL SET FEM_ENVIADO = 1 WHERE FEM_CODIGO = @FEM_CODIGO", new SqlParameter("@FEM_CODIGO", codigo));
        }

        public override void LimpaCampos()
        {
            Entidade = new FilaMailTO();
        }

        /// <summary>
        /// Loading a row by key fills nothing; pending mails are read only through
        /// SelecionaPendentes.
        /// </summary>
        public override void AtualizaDados(DataSet dados)
        {
        }

        /// <summary>Só inclui na fila (Salva depois de Novo).</summary>
        protected override SqlParameter[] ObtemParametros()
        {
            // Every mail is written as unsent, stamped with the current local time. Null texts
            // become empty strings and the booleans become 1 or 0, matching what
            // SelecionaPendentes reads back. FEM_CODIGO is not among the parameters, so these
            // values suit an insert, not an update of a known row.
            return new SqlParameter[]
            {
                new SqlParameter("@FEM_DATA", DateTime.Now), new SqlParameter("@FEM_ENVIADO", (object)0),
                new SqlParameter("@FEM_SERVIDOR", Entidade.SmtpServer ?? string.Empty), new SqlParameter("@FEM_PORTA", Entidade.SmtpServerPort),
                new SqlParameter("@FEM_USUARIO", Entidade.SmtpServerUser ?? string.Empty), new SqlParameter("@FEM_SENHA", Entidade.SmtpServerPassword ?? string.Empty),
                new SqlParameter("@FEM_DOMINIO", Entidade.SmtpServerDomain ?? string.Empty), new SqlParameter("@FEM_AUTENTICACAO", Entidade.SmtpAuthentication ? 1 : 0),
                new SqlParameter("@FEM_SSL", Entidade.SmtpSsl ? 1 : 0), new SqlParameter("@FEM_CREDENCIAIS", Entidade.SmtpUserDefaultCredentials ? 1 : 0),
                new SqlParameter("@FEM_REMETENTE", Entidade.From ?? string.Empty), new SqlParameter("@FEM_DESTINATARIO", Entidade.To ?? string.Empty),
                new SqlParameter("@FEM_NOTIFICAENTREGA", Entidade.NotificaEntrega ? 1 : 0), new SqlParameter("@FEM_ASSUNTO", Entidade.Subject ?? string.Empty),
                new SqlParameter("@FEM_CORPO", Entidade.Body ?? string.Empty)
            };
        }
    }
}
