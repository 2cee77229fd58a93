/*
 * Link kind with implicit values: SERIAL232Balanca is 0, TCPIP is 1 and FTP is 2.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum MeioComunicacaoBalancaEnum
    {
        SERIAL232Balanca,
        TCPIP,
        FTP
    }
}
