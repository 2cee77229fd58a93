/*
 * An AbstractTO that adds a maximum line count.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class LimiteDadoTO : AbstractTO
    {
        public int NumMaxLinhas { get; set; }
    }
}
