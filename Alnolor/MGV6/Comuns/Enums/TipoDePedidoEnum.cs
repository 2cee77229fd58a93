/*
 * Request kinds numbered implicitly from 0 (Automatico) to 3 (TCP).
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoDePedidoEnum
    {
        Automatico,
        Imediato,
        ImportacaoAutomaticaAoRestaurarATransferencia,
        TCP
    }
}
