namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>
    /// Estado da última comunicação com a balança; os quatro primeiros valores são também o índice do ícone no monitor.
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
        Cancelada = 5,
        [TraducaoTag(120091)]
        Sim = 6,
        [TraducaoTag(120092)]
        NaoIgual = 7
    }
}
