namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>
    /// Estado da última comunicação com a balança (BAL_ESTADO_ULTIMA_COM), que o 008 grava e o monitor lê: o valor é
    /// também o índice do ícone no monitor, e cada nome do 008 tem o valor do estado do monitor de mesmo texto.
    /// </summary>
    public enum EstadoBalancaControleEnum
    {
        [TraducaoTag(120090)]
        DESCONHECIDA = 0,
        [TraducaoTag(120091)]
        OK = 1,
        [TraducaoTag(120092)]
        DESATUALIZADA = 2,
        [TraducaoTag(120093)]
        FALHA = 3,
        [TraducaoTag(120091)]
        Atualizada = 1,
        [TraducaoTag(120092)]
        AtualizacaoPendente = 2,
        [TraducaoTag(120093)]
        FalhaComunicacao = 3,
        [TraducaoTag(120093)]
        Cancelada = 3,
        [TraducaoTag(120091)]
        Sim = 1,
        [TraducaoTag(120092)]
        NaoIgual = 2
    }
}
