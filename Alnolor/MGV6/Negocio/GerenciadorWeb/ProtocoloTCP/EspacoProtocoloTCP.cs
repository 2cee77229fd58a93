namespace Alnolor.MGV6.Negocio.GerenciadorWeb.ProtocoloTCP
{
    /// <summary>Namespace importado pelo GerenciadorWeb; nada dele é usado.</summary>
    public static class EspacoProtocoloTCP
    {
    }
}
