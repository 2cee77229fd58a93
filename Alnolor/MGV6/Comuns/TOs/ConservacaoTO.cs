namespace Alnolor.MGV6.Comuns.TOs
{
    public class ConservacaoTO : AbstractTO
    {
        public string Texto { get; set; }
    }
}
