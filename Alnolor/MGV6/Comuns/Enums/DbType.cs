namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>Alvo do alias DbType de LojaController.6.</summary>
    public enum DbType
    {
    }
}
