/*
 * Each value is the char code of 'S', 'F' or 'N', not 0 to 2.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EnumRetornoComanda
    {
        Sucesso = 'S',
        Falha = 'F',
        ComandaNaoEncontrada = 'N'
    }
}
