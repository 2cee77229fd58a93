namespace Alnolor.MGV6.Negocio
{
    /// <summary>Namespace importado pelo GerenciadorWeb; nada dele é usado.</summary>
    public static class EspacoNegocio
    {
    }
}
