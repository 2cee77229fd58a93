namespace Alnolor.MGV6.Comuns.TOs
{
    public abstract class AbstractTO
    {
        public string Codigo { get; set; }
    }
}
