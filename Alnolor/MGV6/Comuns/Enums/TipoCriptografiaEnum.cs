namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoCriptografiaEnum
    {
        Arquivo,
        Chave_Aes_Nat,
        Encrypt5
    }
}
