namespace Alnolor.Componentes.Logger
{
    public enum CategoriaLogAplicacao
    {
        Aviso,
        DEBUG,
        ERRO,
        Erro,
        Error,
        ErrorPalavraChaveWS,
        TXT,
        TesteDeDesenvolvimento,
        Warning
    }
}
