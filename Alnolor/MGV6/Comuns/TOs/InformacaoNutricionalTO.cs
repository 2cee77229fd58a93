namespace Alnolor.MGV6.Comuns.TOs
{
    public class InformacaoNutricionalTO : AbstractTO
    {
        public string Descricao { get; set; }

        public string Porcao { get; set; }

        public decimal ValorEnergetico { get; set; }

        /// <summary>Porcentagem do valor diário de referência (2000 kcal).</summary>
        public int ValorDiario { get; set; }
    }
}
