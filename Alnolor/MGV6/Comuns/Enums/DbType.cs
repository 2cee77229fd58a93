namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>Alvo do alias DbType de LojaController.PedidosInformacoes.</summary>
    public enum DbType
    {
    }
}
