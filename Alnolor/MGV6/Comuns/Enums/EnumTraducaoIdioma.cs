/*
 * Portugues is the only member and has the value 1, not 0.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EnumTraducaoIdioma
    {
        Portugues = 1
    }
}
