/*
 * Log message outcomes, numbered implicitly from 0 to 3 in the order listed.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum RetornoMsgLogEnum
    {
        Insucesso,
        MensagemEnviada,
        OK,
        Sucesso
    }
}
