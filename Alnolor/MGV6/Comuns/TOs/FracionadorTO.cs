namespace Alnolor.MGV6.Comuns.TOs
{
    public class FracionadorTO : AbstractTO
    {
        public string Texto { get; set; }
    }
}
