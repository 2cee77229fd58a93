namespace Alnolor.Componentes.Logger
{
    public enum CategoriaLogAplicacao
    {
        Critical,
        EXCEPTION,
        Erro,
        Fatal,
        Informational,
        LogArquivoDebug,
        LogErroAplicacaoBancoDados,
        LogIntegracaoProdutos,
        SincronizacaoControleSync
    }
}
