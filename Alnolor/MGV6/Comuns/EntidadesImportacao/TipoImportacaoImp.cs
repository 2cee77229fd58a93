/*
 * Enum with a single member, W, whose value is zero.
 */
namespace Alnolor.MGV6.Comuns.EntidadesImportacao
{
    public enum TipoImportacaoImp
    {
        W
    }
}
