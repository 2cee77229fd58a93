namespace Alnolor.MGV6.Comuns.TOs
{
    public class ItemTO : AbstractTO
    {
        public string Descricao { get; set; }

        public decimal Preco { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
