namespace Alnolor.Componentes.DadosAplicacao
{
    /// <summary>Namespace importado pelo GerenciadorWeb; nada dele é usado.</summary>
    public static class DadosAplicacao
    {
    }
}
