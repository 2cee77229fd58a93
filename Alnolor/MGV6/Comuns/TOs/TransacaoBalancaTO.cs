/*
 * One scale transaction: the scale, the item and its department, the store, the operator, and the
 * transaction date. It also holds the tare, quantity, weight, unit and total price, and a
 * translated status.
 */
using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class TransacaoBalancaTO
    {
        public int Codigo { get; set; }

        public long CodigoDaTransacao { get; set; }
        /// <summary>
        /// Nullable, so a transaction may carry no validity date.
        /// </summary>
        public DateTime? DataValidade { get; set; }

        public int Balanca { get; set; }

        public int Item { get; set; }

        public string Descritivo { get; set; }

        public string LojaID { get; set; }

        public DateTime Data { get; set; }


        public decimal PesoTara { get; set; }

        public int Quantidade { get; set; }

        public decimal Peso { get; set; }

        public decimal Preco { get; set; }

        public decimal PrecoTotal { get; set; }

        public string CodigoDoOperador { get; set; }

        public string Operador { get; set; }
        /// <summary>
        /// Nullable, so a transaction may lack a scale sequence number.
        /// </summary>
        public int? SequenciaBalanca { get; set; }

        public int CodigoDeptoItem { get; set; }

        public string DescricaoDeptoItem { get; set; }

        public string SituacaoTransacaoTraduzida { get; set; }
    }
}
