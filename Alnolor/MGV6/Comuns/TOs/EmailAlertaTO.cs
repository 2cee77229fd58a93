/*
 * Describes an alert email: subject, message, account code and alert type. It also flags the load
 * kinds it covers and holds an optional zero-capture critical zone.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class EmailAlertaTO
    {
        public string Assunto { get; set; }

        public int CodContaEmail { get; set; }

        public string Mensagem { get; set; }

        public int TipoEmailAlerta { get; set; }

        public bool CargaManual { get; set; }

        public bool CargaRemota { get; set; }

        public bool CargaAutomatica { get; set; }

        public decimal? ZonaCriticaCapturaZero { get; set; }
    }
}
