namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>
    /// Estado de um pedido de sincronização; o valor é PSI_STATUS. O 005 termina o pedido como Finalizado, ou Sucesso
    /// quando todas as lojas foram sincronizadas.
    /// </summary>
    public enum StatusPedidoSincronizacaoEnum
    {
        Pendente = 0,
        EmAndamentoSicronismo = 1,
        Finalizado = 2,
        FinalizadoComInconsistencias = 3,
        Indefinido = 4,
        Sucesso = 5
    }
}
