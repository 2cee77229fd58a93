namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoVendaEnum
    {
        COMBOUNIDADE,
        UNIDADE,
        UNIDADEEMBALADA
    }
}
