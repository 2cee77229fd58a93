namespace Alnolor.MGV6.Comuns.Enums
{
    public enum AppsMGV6Enum
    {
        CargaRemota
    }
}
