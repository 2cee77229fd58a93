/*
 * Schedule record holding an on/off flag, the communication configuration it applies to, separate
 * execution date and time, and a PeriodoExecucao flag.
 */
using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class AgendamentoTO : AbstractTO
    {
        public bool Ativado { get; set; }

        public ConfiguracaoComunicacaoTO ConfiguracaoComunicao { get; set; }

        public DateTime DataExecucao { get; set; }

        public DateTime HoraExecucao { get; set; }

        public bool PeriodoExecucao { get; set; }
    }
}
