/*
 * Lists the synchronization kinds a request can carry, starting with Itens as 0.
 */
namespace Alnolor.MGV6.Comuns
{
    public enum TipoDeSincronizacaoEnum
    {
        Itens,
        Global,
        ViaContingenciaDeRede,
        ViaLojaPrincipal
    }
}
