namespace Alnolor.MGV6.Comuns.TOs
{
    public class ConfiguracaoMonitorTO
    {
        public bool Ativo { get; set; }

        /// <summary>Minutos entre as verificações dos serviços.</summary>
        public int TempoAlertaServicos { get; set; }
    }
}
