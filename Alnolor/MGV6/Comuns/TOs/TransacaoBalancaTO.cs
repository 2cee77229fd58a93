using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class TransacaoBalancaTO
    {
        public DateTime? DataValidade { get; set; }
    }
}
