namespace Alnolor.MGV6.Comuns.TOs
{
    /// <summary>Transação como a balança a enviou.</summary>
    public class TransacaoBalancaRawTO : AbstractTO
    {
        public string DadoOriginal { get; set; }
    }
}
