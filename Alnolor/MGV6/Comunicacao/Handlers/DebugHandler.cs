/*
 * Delegate for debug events; GerenciadorRede raises OnDebugMsg through it.
 */
namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public delegate void DebugHandler(object sender, DebugMessage e);
}
