/*
 * Writes process-11 events for a scale to TBLOGPROCESSO11, using the execution and connection
 * handling inherited from MensagemLogNegocio.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class LogAlnolorMessageNegocio : MensagemLogNegocio
    {
        /// <summary>
        /// Each member is stored as its integer position, from 0 for Atual to 5 for Solicitacao.
        /// Reordering or inserting members would change the meaning of rows already logged.
        /// </summary>
        public enum SituacaoEnum
        {
            Atual,
            EmAndamento,
            Encerrada,
            NumeroSerieIncorreto,
            PreProcessamento,
            Solicitacao
        }

        public LogAlnolorMessageNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public static LogAlnolorMessageNegocio ObtemInstancia(int codigoLoja)
        {
            // Returns a new instance on every call; nothing is cached or shared.
            return new LogAlnolorMessageNegocio(codigoLoja);
        }

        /// <summary>Grava um evento do processo 11 da balança (TBLOGPROCESSO11) e fecha a conexão.</summary>
        public void GeraLogProcesso11(EventosLogEnumP11 evento, RetornoMsgLogEnum retorno, SituacaoEnum situacao, int codBalanca)
        {
            // The finally block closes the connection even when the insert throws, and the
            // exception still reaches the caller.
            try
            {
                Executa("INSERT INTO TBLOGPROCESSO11 (LPO_DATA, LPO_EVENTO, LPO_RETORNO, LPO_SITUACAO, BAL_CODIGO) VALUES (CURRENT_TIMESTAMP, @EVENTO, @RETORNO, @SITUACAO, @BALANCA)",
                    new SqlParameter("@EVENTO", (int)evento), new SqlParameter("@RETORNO", (int)retorno), new SqlParameter("@SITUACAO", (int)situacao), new SqlParameter("@BALANCA", codBalanca));
            }
            finally
            {
                FinalizaConexao();
            }
        }
    }
}
