using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class TransacaoBalancaTO
    {
        public DateTime? DataValidade { get; set; }

        public int Balanca { get; set; }

        public int Item { get; set; }

        public string Descritivo { get; set; }

        public int? SequenciaBalanca { get; set; }

        public int CodigoDeptoItem { get; set; }

        public string DescricaoDeptoItem { get; set; }

        public string SituacaoTransacaoTraduzida { get; set; }
    }
}
