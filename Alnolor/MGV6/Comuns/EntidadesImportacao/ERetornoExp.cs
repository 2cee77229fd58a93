/*
 * Result object whose single member is a free-text message, Msg.
 */
namespace Alnolor.MGV6.Comuns.EntidadesImportacao
{
    public class ERetornoExp
    {
        public string Msg { get; set; }
    }
}
