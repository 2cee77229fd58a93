/*
 * Holds one TBCONTAEMAIL row, keyed by CEM_CODIGO, as plain properties. AtualizaDados reads the
 * first row of a loaded DataSet into the SMTP server, port, login, flags, sender and recipient.
 * From here the data is read-only: ObtemParametros returns no parameters, and LimpaCampos leaves
 * the properties as they were.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Contas de e-mail da loja (TBCONTAEMAIL): servidor SMTP, remetente e destinatários.</summary>
    public class ContaEmailNegocio : AbstractNegocio
    {
        /// <summary>
        /// The parameterless constructor sets neither Tabela nor ChavePrimaria, so only the loja
        /// constructor prepares an instance for loading by key.
        /// </summary>
        public ContaEmailNegocio()
        {
        }

        public ContaEmailNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCONTAEMAIL";
            ChavePrimaria = "CEM_CODIGO";
        }

        public string ServidorEmail { get; set; }

        public int PortaSMTP { get; set; }

        public string ContaUsuario { get; set; }

        public string SenhaUsuario { get; set; }

        public string Dominio { get; set; }

        public bool Autenticacao { get; set; }

        public bool SSL { get; set; }

        public bool CredenciaisUsuario { get; set; }

        public string EmailRemetente { get; set; }

        public string EmailDestinatario { get; set; }

        public bool NotificaEntrega { get; set; }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            ServidorEmail = Convert.ToString(linha["CEM_SERVIDOR"]);
            // Convert.ToInt32 throws on a DBNull port, while Convert.ToString turns a DBNull text
            // column into an empty string.
            PortaSMTP = Convert.ToInt32(linha["CEM_PORTA"]);
            ContaUsuario = Convert.ToString(linha["CEM_USUARIO"]);
            SenhaUsuario = Convert.ToString(linha["CEM_SENHA"]);
            Dominio = Convert.ToString(linha["CEM_DOMINIO"]);
            // The three on/off columns and CEM_NOTIFICAENTREGA are integers, and only 1 means
            // true, so 0, 2 or any other value reads as false.
            Autenticacao = Convert.ToInt32(linha["CEM_AUTENTICACAO"]) == 1;
            SSL = Convert.ToInt32(linha["CEM_SSL"]) == 1;
            CredenciaisUsuario = Convert.ToInt32(linha["CEM_CREDENCIAIS"]) == 1;
            EmailRemetente = Convert.ToString(linha["CEM_REMETENTE"]);
            EmailDestinatario = Convert.ToString(linha["CEM_DESTINATARIO"]);
            NotificaEntrega = Convert.ToInt32(linha["CEM_NOTIFICAENTREGA"]) == 1;
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
