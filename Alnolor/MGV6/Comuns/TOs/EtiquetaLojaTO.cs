/*
 * Pairs a label code with its description.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class EtiquetaLojaTO
    {
        public int CodigoEtiqueta { get; set; }

        public string DescricaoEtiqueta { get; set; }
    }
}
