/*
 * Informational event kinds, numbered implicitly from 0 (SoftwareOn) to 5 (FimCargaRemota).
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum InformativaEnum
    {
        SoftwareOn,
        SoftwareOff,
        AppAutoinicio,
        AppDesligado,
        InicioCargaRemota,
        FimCargaRemota
    }
}
