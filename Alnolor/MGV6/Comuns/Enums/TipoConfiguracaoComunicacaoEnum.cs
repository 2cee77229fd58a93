/*
 * Communication configuration kinds in alphabetical order, numbered implicitly from 0
 * (CargaAutomatica) to 13 (RedeXPCServer); adding a name in the middle renumbers the names after
 * it.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoConfiguracaoComunicacaoEnum
    {
        CargaAutomatica,
        CargaManual,
        CargaRemotaEngenharia,
        CargaRemotaEquipamento,
        ComunicacaoIoT,
        Conversor,
        ENC,
        FtpSaida,
        Gerenciamento,
        Pipe,
        RedeLan,
        RedeSemFio,
        RedeXPCClient,
        RedeXPCServer
    }
}
