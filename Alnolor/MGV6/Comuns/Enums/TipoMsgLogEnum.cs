namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoMsgLogEnum
    {
        LogAlnolor,
        AutoManager
    }
}
