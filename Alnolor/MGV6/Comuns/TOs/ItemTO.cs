/*
 * An item record with price, promotional price, department code and description.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class ItemTO : AbstractTO
    {
        public decimal Preco { get; set; }

        public int CodDepartamento { get; set; }

        public string Descricao { get; set; }

        public decimal PrecoPromocional { get; set; }

        /// <summary>
        /// Returns a shallow MemberwiseClone copy typed as object, which the caller must cast.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
