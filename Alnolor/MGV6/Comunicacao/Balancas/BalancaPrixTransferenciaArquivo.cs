using System;
using Alnolor.MGV6.Comunicacao.RedeFast;

namespace Alnolor.MGV6.Comunicacao.Balancas
{
    public class BalancaPrixTransferenciaArquivo : BalancaPrix
    {
        public bool AcumuladosFormatoZip { get; set; }

        public DadosRedeFast DadosFast { get; set; }
    }
}
