/*
 * Two states, login and logoff, pinned to the values 48 and 49.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EstadoBalanca
    {
        LoginBalanca = 48,
        LogoffBalanca = 49
    }
}
