namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>Opções de envio por tipo de dado; os sinônimos de "completo" e de "não envia" têm um só valor.</summary>
    public enum OpcoesComunicacaoEnum
    {
        Full = 1,
        Protocolo = 1,
        Olfativa = 1,
        P1 = 1,
        Transmite = 1,
        NaoTransmite = 0,
        Nao_Compartilhado = 0,
        PEDEDEIMAGENS = 3
    }
}
