/*
 * Numbering starts at 3, so Arquivo is 4 and Encrypt5 is 5.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoCriptografiaEnum
    {
        Chave_Aes_Nat = 3,
        Arquivo,
        Encrypt5
    }
}
