/*
 * Groups the network data settings. They cover whether data is sent to the GerWeb and MIT manager
 * endpoints, with their IPs and ports, and the TCP Prix5 port. They also hold the IoT device
 * identifiers and key, the encryption key, serial and lot numbers, and a custom net-weight legend.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class DadosParaRedeFastTO
    {
        public bool EnviaDadosGerWeb { get; set; }

        public string IPGerWeb { get; set; }

        public int PortaGerWeb { get; set; }

        public bool EnviadadosMIT { get; set; }

        public string IpMITManager { get; set; }

        public int PortaMitManager { get; set; }

        public string ChaveCriptografia { get; set; }

        public bool EnviaDadoTCPPrix5 { get; set; }

        public int PortaTCPPrix5 { get; set; }

        public string IdDispositivoPaiIOT { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until it is assigned.
        /// </summary>
        public ConfiguracaoMonitorTO ConfiguracaoMonitor { get; set; }

        public string IdDispositivoIOT { get; set; }

        public string ChaveDispositivoIOT { get; set; }

        public string NumeroSerie { get; set; }

        public string LoteFabricacao { get; set; }

        public bool UtilizaLegendaPersonalisadaPesoLiquido { get; set; }

        public string TextoLegendaPersonalizadaPesoLiquido { get; set; }
    }
}
