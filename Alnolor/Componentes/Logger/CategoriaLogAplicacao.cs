namespace Alnolor.Componentes.Logger
{
    /// <summary>
    /// Categoria de uma linha do log da aplicação; o valor é o código gravado em CLG_SEQUENCIAL.
    /// </summary>
    public enum CategoriaLogAplicacao
    {
        AVISO = 2,
        ERRO = 3
    }
}
