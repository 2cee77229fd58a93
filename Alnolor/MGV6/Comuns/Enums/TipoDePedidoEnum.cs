namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoDePedidoEnum
    {
        Imediato,
        ImportacaoAutomaticaAoRestaurarATransferencia,
        TCP
    }
}
