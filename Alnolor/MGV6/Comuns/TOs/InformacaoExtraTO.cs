namespace Alnolor.MGV6.Comuns.TOs
{
    public class InformacaoExtraTO : AbstractTO
    {
        public string Texto { get; set; }
    }
}
