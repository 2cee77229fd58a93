/*
 * Holds the monitor settings: whether it is active, the refresh and service-alert times, IoT
 * device data, and the sound, opening and store-error display choices.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class ConfiguracaoMonitorTO
    {
        public bool Ativo { get; set; }

        public string ComputadorResponsavelIoT { get; set; }
        public int TempoAlertaServicos { get; set; }

        public int IntervaloRefresh { get; set; }

        public string DeviceId { get; set; }

        public bool CfgIoTAtiva { get; set; }

        public string ArquivoSom { get; set; }

        public bool TocarSom { get; set; }

        public bool AbrirMonitor { get; set; }

        public bool ExibirErroLoja { get; set; }
    }
}
