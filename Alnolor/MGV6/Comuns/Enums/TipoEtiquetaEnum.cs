/*
 * Label type with one member, Balanca, whose value is 0.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoEtiquetaEnum
    {
        Balanca
    }
}
