namespace Alnolor.MGV6.Negocio.Comum
{
    /// <summary>Namespace importado pelo GerenciadorWeb; nada dele é usado.</summary>
    public static class EspacoComum
    {
    }
}
