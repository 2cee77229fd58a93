using System;

namespace Alnolor.MGV6.Comuns.Exceptions
{
    /// <summary>
    /// Falha na importação de um arquivo: a mensagem é a tag de tradução e CaminhoArquivoLog o log com as linhas rejeitadas.
    /// </summary>
    public class LogArquivoException : Exception
    {
        public LogArquivoException(string mensagem, string caminhoArquivoLog) : base(mensagem)
        {
            CaminhoArquivoLog = caminhoArquivoLog;
        }

        public string CaminhoArquivoLog { get; private set; }
    }
}
