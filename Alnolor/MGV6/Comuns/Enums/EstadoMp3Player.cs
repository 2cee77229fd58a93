/*
 * Player state: Parado is 0 and Tocando is 1.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EstadoMp3Player
    {
        Parado,
        Tocando
    }
}
