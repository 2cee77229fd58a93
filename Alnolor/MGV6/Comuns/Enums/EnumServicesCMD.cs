namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>Comandos do serviço: o Windows reserva os códigos abaixo de 128.</summary>
    public enum EnumServicesCMD
    {
        RecarregarSistema = 128,
        TesteConexaoLojas = 129
    }
}
