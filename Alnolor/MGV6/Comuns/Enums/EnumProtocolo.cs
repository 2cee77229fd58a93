/*
 * Transport choice with implicit values: Http is 0 and Tcp is 1.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EnumProtocolo
    {
        Http,
        Tcp
    }
}
