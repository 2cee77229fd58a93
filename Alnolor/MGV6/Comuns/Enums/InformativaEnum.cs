namespace Alnolor.MGV6.Comuns.Enums
{
    public enum InformativaEnum
    {
        InicioCargaRemota,
        FimCargaRemota
    }
}
