namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>Estado de um pedido da fila de comunicação (coluna FCO_ESTADO).</summary>
    public enum EstadoComunicacaoEnum
    {
        Pendente = 0,
        ENVIADO = 1,
        CANCELADO = 2,
        CancelandoPorTeclado = 3,
        ComunicacaoCancelada = 4,
        EmExecucao = 5,
        Enviada = 6,
        ErroNaoEnviada = 7,
        IniciaEmAndamento = 8,
        LogErro = 9,
        LogSucesso = 10,
        SucessoXPC = 11,
        TimeOut = 12
    }
}
