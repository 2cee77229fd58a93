namespace Alnolor.MGV6.Comuns.SqlCe
{
    /// <summary>Marca o namespace que o código importa sem usar nenhum tipo dele.</summary>
    internal static class Marcador
    {
    }
}
