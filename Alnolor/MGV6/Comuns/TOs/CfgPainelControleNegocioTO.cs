/*
 * Holds addresses, ports and flags. Every string starts as null, every int as 0 and every bool as
 * false, except PortaComBalEth.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class CfgPainelControleNegocioTO
    {
        public string EndIpComGerencWeb { get; set; }

        /// <summary>
        /// The only property with an initializer; 9000 holds until a caller assigns another port.
        /// </summary>
        public int PortaComBalEth { get; set; } = 9000;

        public string EndIpControle { get; set; }

        public bool UtilizaGerencRede { get; set; }

        public int PortaSerialGerencRede { get; set; }

        public string VersaoGerenciadorRede { get; set; }

        public bool AtualizaIgPorta { get; set; }

        public string EnderecoIpGw_Balancas { get; set; }

        public bool AtualizaCfgMitManager { get; set; }

        public string EnderecoIpMitManager { get; set; }

        public int PortaMitManager { get; set; }

        public string ChaveObrigBalEth { get; set; }

        public bool AtualizaPortaTCPServer { get; set; }

        public int PortaTCPServerBalanca { get; set; }
    }
}
