namespace Alnolor.MGV6.Comuns
{
    public enum TipoDeSincronizacaoEnum
    {
        Global,
        ViaContingenciaDeRede,
        ViaLojaPrincipal
    }
}
