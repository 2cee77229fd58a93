namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>Estado da última comunicação; os quatro primeiros valores são índices de imagem do monitor.</summary>
    public enum EstadoBalancaControleEnum
    {
        Atualizada = 1,
        AtualizacaoPendente = 2,
        FalhaComunicacao = 3,
        Cancelada = 5,
        Sim = 6,
        NaoIgual = 7
    }
}
