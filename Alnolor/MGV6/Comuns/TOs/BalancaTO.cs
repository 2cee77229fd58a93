namespace Alnolor.MGV6.Comuns.TOs
{
    public class BalancaTO : AbstractTO
    {
        public int NumeroCargaPrograma { get; set; }

        public int CodTipoBalanca { get; set; }

        public string DeviceId { get; set; }

        public string SharedKey { get; set; }
    }
}
