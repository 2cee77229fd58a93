namespace Alnolor.Componentes.Logger
{
    public enum CategoriaLogAplicacao
    {
        Error,
    }
}
