/*
 * Error-log event data. GerenciadorRede fills it with category ERROS, an Erro that may be null, a
 * prefixed MensagemErro, the bare text as extra information and an empty parameter array; TagMsg
 * stays 0.
 */
using System;
using Alnolor.Componentes.Logger;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class LogComunicacao : EventArgs
    {
        public CategoriaLogAplicacao Categoria { get; set; }

        public string Classe { get; set; }

        public Exception Erro { get; set; }

        public string InformacoesAdicionaisErro { get; set; }

        public string MensagemErro { get; set; }

        public string Metodo { get; set; }

        public object[] ParametrosMsgTraduzida { get; set; }

        public int TagMsg { get; set; }
    }
}
