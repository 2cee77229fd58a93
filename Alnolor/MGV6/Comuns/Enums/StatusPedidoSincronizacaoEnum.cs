namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>
    /// Estado de um pedido de sincronização; o valor é PSI_STATUS (0 pendente, 1 em andamento, 2 concluído, 3 falha).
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
