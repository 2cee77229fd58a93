using System;
using Alnolor.MGV6.Comunicacao.RedeFast;

namespace Alnolor.MGV6.Comunicacao.Balancas
{
    public class BalancaPrixRedeFast : BalancaPrix
    {
        public DadosRedeFast DadosFast { get; set; }
    }
}
