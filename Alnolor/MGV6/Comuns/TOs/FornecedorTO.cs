namespace Alnolor.MGV6.Comuns.TOs
{
    public class FornecedorTO : AbstractTO
    {
        public string Texto { get; set; }
    }
}
