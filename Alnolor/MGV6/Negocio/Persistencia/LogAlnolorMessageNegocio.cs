using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class LogAlnolorMessageNegocio : MensagemLogNegocio
    {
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
            throw new NotImplementedException();
        }

        public void GeraLogProcesso11(EventosLogEnumP11 evento, RetornoMsgLogEnum retorno, SituacaoEnum situacao, int codBalanca)
        {
            throw new NotImplementedException();
        }
    }
}
