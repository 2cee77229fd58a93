/*
 * Record holding the inherited Codigo plus a Texto string.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class CampoExtraTO : AbstractTO
    {
        public string Texto { get; set; }
    }
}
