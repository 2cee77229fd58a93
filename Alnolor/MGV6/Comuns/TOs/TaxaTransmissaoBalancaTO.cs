/*
 * Pairs a scale code with a byte count and a time in milliseconds.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class TaxaTransmissaoBalancaTO
    {
        public int CodBalanca { get; set; }

        public int Milissegundos { get; set; }

        public int Bytes { get; set; }
    }
}
