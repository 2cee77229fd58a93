/*
 * Delegate for log events; GerenciadorRede raises OnLogComunicacao through it.
 */
namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public delegate void LogComunicacaoHandler(object sender, LogComunicacao e);
}
