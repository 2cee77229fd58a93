/*
 * Scale models stored as a byte, with explicit values 17 and 27.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum MODELO_BALANCA : byte
    {
        SM17 = 17,
        X275ABlack = 27
    }
}
