namespace Alnolor.MGV6.Comuns.TOs
{
    public class InformacoesDMPTO
    {
        /// <summary>Loja dona dos dados que a balança guarda (0: nenhuma).</summary>
        public int Loja { get; set; }
    }
}
