/*
 * A tare record: its description and weight.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class TaraTO : AbstractTO
    {
        public string Descricao { get; set; }

        public decimal Peso { get; set; }
    }
}
