namespace Alnolor.MGV6.Comuns.TOs
{
    public class EtiquetaLojaTO
    {
        public string DescricaoEtiqueta { get; set; }
    }
}
