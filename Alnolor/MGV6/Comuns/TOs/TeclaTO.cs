/*
 * One key on a keyboard: its layer, its position and the item code it points to.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class TeclaTO : AbstractTO
    {
        public int Layer { get; set; }

        public int Posicao { get; set; }

        public int CodItem { get; set; }
    }
}
