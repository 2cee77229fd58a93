/*
 * A media record: its description and file.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class MidiaTO : AbstractTO
    {
        public string Descricao { get; set; }

        public string Arquivo { get; set; }
    }
}
