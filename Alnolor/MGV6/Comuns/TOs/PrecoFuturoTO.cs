using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    /// <summary>Preço que o item passa a ter na data dada.</summary>
    public class PrecoFuturoTO : AbstractTO
    {
        public int CodigoItem { get; set; }

        public decimal Preco { get; set; }

        public DateTime Data { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
