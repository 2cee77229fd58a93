namespace Alnolor.Componentes.Logger
{
    /// <summary>
    /// Categoria de uma linha do log da aplicação; o valor é o código gravado em CLG_SEQUENCIAL.
    /// </summary>
    public enum CategoriaLogAplicacao
    {
        AVISO = 2,
        ERRO = 3,
        Error = 10,
        Aviso,
        DEBUG,
        Erro,
        ErrorPalavraChaveWS,
        TXT,
        TesteDeDesenvolvimento,
        Warning,
        APLICACAO_ARQUIVOS,
        APLICACAO_LOJA_ERRO,
        AlertaGerenciador,
        Critico,
        ERROR,
        ERROR_COMUNICACAO,
        ERROS,
        EXCECAO,
        Erros,
        Excecao,
        Exception,
        Geral,
        INFO,
        INFORMACOES,
        Informacao,
        ProcessoWindows,
        SISTEMA,
        Critical,
        EXCEPTION,
        Fatal,
        Informational,
        LogArquivoDebug,
        LogErroAplicacaoBancoDados,
        LogIntegracaoProdutos,
        SincronizacaoControleSync
    }
}
