/*
 * App kinds with explicit values Painel = 1 and PDVWindows = 2; no member is 0.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoAppEnum
    {
        Painel = 1,
        PDVWindows = 2,
    }
}
