namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoVendaEnum
    {
        // 0 (sem nome): vendido por peso.
        COMBOUNIDADE = 1,
        UNIDADE = 2,
        UNIDADEEMBALADA = 3
    }
}
