namespace Alnolor.MGV6.Comuns.TOs
{
    public class ConfiguracaoMonitorTO
    {
        public bool Ativo { get; set; }

        public string ComputadorResponsavelIoT { get; set; }
    }
}
