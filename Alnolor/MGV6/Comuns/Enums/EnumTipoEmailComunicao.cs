/*
 * Two e-mail kinds: Comunicacao is 0 and ToleranciaEInstalacao is 1.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EnumTipoEmailComunicao
    {
        Comunicacao,
        ToleranciaEInstalacao
    }
}
