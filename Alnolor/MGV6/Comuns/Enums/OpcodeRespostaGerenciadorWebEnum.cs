/*
 * Response opcodes run from 50 to 60. Names shared with the request enum carry different numbers
 * here: PedidoLogin is 52 here and 14 there.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum OpcodeRespostaGerenciadorWebEnum
    {
        NumeroCarga = 50,
        TransacaoAuditado = 51,
        PedidoLogin = 52,
        PedidoLogoff = 53,
        TesteConexao = 54,
        SolicitaComanda = 55,
        FechaComanda = 56,
        CancelaComanda = 57,
        SOLICITA_STATUS = 58,
        IOT_ENVIAR_MENSAGEM_RESP = 59,
        IOT_BALANCA_NAO_ENCONTRADA_RESP = 60
    }
}
