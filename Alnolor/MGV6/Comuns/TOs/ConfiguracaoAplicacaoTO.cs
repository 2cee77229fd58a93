namespace Alnolor.MGV6.Comuns.TOs
{
    public class ConfiguracaoAplicacaoTO : AbstractTO
    {
        public int IntevaloEmMinutosParaAplicarValidade { get; set; }

        public bool EmiteAvisoSonoroVencimento { get; set; }

        public string ArquivoSomParaAvisoVencimento { get; set; }

        public bool EmiteAvisoVencimentoMonitor { get; set; }
    }
}
