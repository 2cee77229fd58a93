/*
 * Writes one TBLOGMSGTCP row for each TCP message sent to or received from a scale. Both cases
 * share one INSERT, with LMT_ENVIADA set to 1 for sent and 0 for received. The two cleanup methods
 * delete old rows from the e-mail queue and from this log.
 */
using System.Data;
using System.Data.SqlClient;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.TOs;
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Log das mensagens TCP trocadas com as balanças (TBLOGMSGTCP).</summary>
    public class MetodosBD : AbstractNegocio
    {
        /// <summary>
        /// LMT_DATA comes from the database server's clock through CURRENT_TIMESTAMP.
        /// </summary>
        private const string Insere = "INSERT INTO TBLOGMSGTCP (LMT_DATA, LMT_ENVIADA, LMT_OPCODE, LMT_IP, LMT_APLICACAO, LMT_MENSAGEM, LMT_DADOSPARALOG, LMT_BALANCA) VALUES (CURRENT_TIMESTAMP, @enviada, @opcode, @ip, @aplicacao, @mensagem, @dados, @balanca)";

        public MetodosBD(int codigoLoja) : base(codigoLoja)
        {
        }

        public void SalvaMensagemTCPEnviada(string mensagem, byte[] pacote, string opcode, string ip, string nomeApp, string dadosParaLog, int codigoBalanca)
        {
            // A null dadosParaLog is stored as an empty string.
            Executa(Insere, new SqlParameter("@enviada", 1), new SqlParameter("@opcode", opcode), new SqlParameter("@ip", ip), new SqlParameter("@aplicacao", nomeApp),
                new SqlParameter("@mensagem", mensagem), new SqlParameter("@dados", dadosParaLog ?? string.Empty), new SqlParameter("@balanca", codigoBalanca));
        }

        public void SalvaMensagemTCPRecebida(DadosProtocoloTO dados, int codigoBalanca, string nomeApp)
        {
            // The (object) cast keeps the literal 0 from binding to the SqlParameter(string,
            // SqlDbType) constructor. The opcode is padded to two digits, so 5 becomes "05", and
            // NUL characters are removed from the message text.
            Executa(Insere, new SqlParameter("@enviada", (object)0), new SqlParameter("@opcode", dados.Opcode.ToString("00")), new SqlParameter("@ip", dados.EnderecoRemetente), new SqlParameter("@aplicacao", nomeApp),
                new SqlParameter("@mensagem", dados.DadoProntoAsString.Replace("\0", string.Empty)), new SqlParameter("@dados", string.Empty), new SqlParameter("@balanca", codigoBalanca));
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }

        /// <summary>Apaga os e-mails enviados com mais de 30 dias.</summary>
        public void LimpaFilaEmail()
        {
            // The cutoff is this machine's local time minus 30 days, and only rows already sent
            // are deleted.
            Executa("DELETE FROM TBFILAEMAIL WHERE FEM_ENVIADO = 1 AND FEM_DATA < @LIMITE", new SqlParameter("@LIMITE", DateTime.Now.AddDays(-30)));
        }

        /// <summary>Apaga o log de mensagens TCP com mais de 7 dias.</summary>
        public void LimpaLogMsgTCP()
        {
            // Uses the same local-clock cutoff, here minus 7 days, compared against LMT_DATA,
            // which the server clock set.
            Executa("DELETE FROM TBLOGMSGTCP WHERE LMT_DATA < @LIMITE", new SqlParameter("@LIMITE", DateTime.Now.AddDays(-7)));
        }
    }
}
