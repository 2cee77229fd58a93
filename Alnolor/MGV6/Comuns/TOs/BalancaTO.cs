using System;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class BalancaTO : AbstractTO
    {
        public EstadoBalancaControleEnum EstadoUltimaCom { get; set; }

        public DateTime? DataUltimaComunicacaoGW { get; set; }
    }
}
