namespace Alnolor.Componentes.Logger
{
    public enum CategoriaLogAplicacao
    {
        Error,
        Aviso,
        DEBUG,
        ERRO,
        Erro,
        ErrorPalavraChaveWS,
        TXT,
        TesteDeDesenvolvimento,
        Warning
    }
}
