/*
 * A label record with its number and type. It also holds the X/Y positions of the header image,
 * the item image and the footer image.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class EtiquetaTO : AbstractTO
    {
        public int Numero { get; set; }

        public int NumeroEtiqueta { get; set; }

        public int Tipo { get; set; }

        public int XImgCabecalho { get; set; }

        public int YImgCabecalho { get; set; }

        public int XImgItem { get; set; }

        public int YImgItem { get; set; }

        public int XImgRodape { get; set; }

        public int YImgRodape { get; set; }
    }
}
