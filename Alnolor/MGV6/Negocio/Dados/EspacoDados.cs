namespace Alnolor.MGV6.Negocio.Dados
{
    /// <summary>Namespace importado pelo GerenciadorWeb; nada dele é usado.</summary>
    public static class EspacoDados
    {
    }
}
