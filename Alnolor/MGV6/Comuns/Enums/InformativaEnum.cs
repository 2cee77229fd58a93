namespace Alnolor.MGV6.Comuns.Enums
{
    public enum InformativaEnum
    {
        AppAutoinicio = 1,
        AppDesligado = 2
    }
}
