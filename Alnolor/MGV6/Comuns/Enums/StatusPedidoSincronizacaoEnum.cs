namespace Alnolor.MGV6.Comuns.Enums
{
    public enum StatusPedidoSincronizacaoEnum
    {
        EmAndamentoSicronismo,
        Finalizado,
        FinalizadoComInconsistencias,
        Indefinido,
        Pendente,
        Sucesso
    }
}
