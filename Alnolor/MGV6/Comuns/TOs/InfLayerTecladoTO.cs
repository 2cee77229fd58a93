/*
 * Describes one keyboard layer: its number, description and a best-seller flag.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class InfLayerTecladoTO : AbstractTO
    {
        public int Layer { get; set; }

        public string Descricao { get; set; }

        public bool MaisVendido { get; set; }
    }
}
