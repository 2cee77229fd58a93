/*
 * Log message targets numbered from 0 (AutoManager) to 3 (LogAlnolor).
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoMsgLogEnum
    {
        AutoManager,
        LogPdv,
        LogTefTransacaoPdv,
        LogAlnolor
    }
}
