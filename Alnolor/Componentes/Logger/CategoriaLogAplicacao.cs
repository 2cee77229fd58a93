namespace Alnolor.Componentes.Logger
{
    public enum CategoriaLogAplicacao
    {
        APLICACAO_ARQUIVOS,
        APLICACAO_LOJA_ERRO,
        AlertaGerenciador,
        Critico,
        DEBUG,
        ERROR,
        ERROR_COMUNICACAO,
        ERROS,
        EXCECAO,
        Erro,
        Erros,
        Excecao,
        Exception,
        Geral,
        INFO,
        INFORMACOES,
        Informacao,
        ProcessoWindows,
        SISTEMA
    }
}
