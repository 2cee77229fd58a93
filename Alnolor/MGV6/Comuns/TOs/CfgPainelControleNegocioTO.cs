namespace Alnolor.MGV6.Comuns.TOs
{
    public class CfgPainelControleNegocioTO
    {
        public string EndIpComGerencWeb { get; set; }

        public int PortaComBalEth { get; set; } = 9000;
    }
}
