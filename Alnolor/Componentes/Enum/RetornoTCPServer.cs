/*
 * Possible outcomes of a TCP server send: success, unknown client, or send error.
 */
namespace Alnolor.Componentes.Enum
{
    public enum RetornoTCPServer
    {
        Ok,
        ClienteNaoEncontrado,
        ErroEnvio
    }
}
