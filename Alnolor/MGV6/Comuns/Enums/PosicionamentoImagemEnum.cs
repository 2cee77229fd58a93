/*
 * Image position: CABECALHO is 0, ITEM is 1 and RODAPE is 2.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum PosicionamentoImagemEnum
    {
        CABECALHO,
        ITEM,
        RODAPE
    }
}
