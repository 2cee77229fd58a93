/*
 * Holds a Percentual value on top of the AbstractTO base.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class PercentualGlaciamentoTO : AbstractTO
    {
        public decimal Percentual { get; set; }
    }
}
