/*
 * Request opcodes from 10 to 21. Each code from 10 to 20 has an upper-case name and a second name
 * set equal to it, so both names give the same number. IOT_ENVIAR_MENSAGEM, at 21, has only one
 * name.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum OpcodeGerenciadorWebEnum
    {
        /// <summary>
        /// Each alias refers to the constant above it instead of repeating the number, so changing
        /// that number moves both names.
        /// </summary>
        BALANCA_NUMERO_CARGA = 10,
        NumeroCarga = BALANCA_NUMERO_CARGA,
        BALANCA_PESAGEM = 11,
        TransacaoRealizada = BALANCA_PESAGEM,
        BALANCA_ENVIA_LOTE_TRANSACOES = 12,
        TransacaoOutroTerminal = BALANCA_ENVIA_LOTE_TRANSACOES,
        BALANCA_PESAGEM_COM_ITEM_LOTE = 13,
        PesagemRealizada = BALANCA_PESAGEM_COM_ITEM_LOTE,
        OPERADOR_LOGIN = 14,
        PedidoLogin = OPERADOR_LOGIN,
        OPERADOR_LOGOFF = 15,
        PedidoLogoff = OPERADOR_LOGOFF,
        BALANCA_ESTADO_CARGA_PESAGEM = 16,
        EstadoBalanca = BALANCA_ESTADO_CARGA_PESAGEM,
        TESTE_CONEXAO = 17,
        TesteConexao = TESTE_CONEXAO,
        SOLICITACAO_COMANDA = 18,
        SolicitaComanda = SOLICITACAO_COMANDA,
        SOLICITACAO_FECHAMENTO_COMANDA = 19,
        FechaComanda = SOLICITACAO_FECHAMENTO_COMANDA,
        CANCELAMENTO_COMANDA = 20,
        CancelaComanda = CANCELAMENTO_COMANDA,
        IOT_ENVIAR_MENSAGEM = 21
    }
}
