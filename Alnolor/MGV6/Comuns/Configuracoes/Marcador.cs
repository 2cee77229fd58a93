namespace Alnolor.MGV6.Comuns.Configuracoes
{
    /// <summary>Marca o namespace que o código importa sem usar nenhum tipo dele.</summary>
    internal static class Marcador
    {
    }
}
