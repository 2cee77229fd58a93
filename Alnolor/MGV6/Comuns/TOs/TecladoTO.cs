namespace Alnolor.MGV6.Comuns.TOs
{
    public class TecladoTO : AbstractTO
    {
        public string Descricao { get; set; }
    }
}
