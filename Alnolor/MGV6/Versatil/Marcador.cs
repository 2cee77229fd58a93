namespace Alnolor.MGV6.Versatil
{
    /// <summary>Marca o namespace que o código importa sem usar nenhum tipo dele.</summary>
    internal static class Marcador
    {
    }
}
