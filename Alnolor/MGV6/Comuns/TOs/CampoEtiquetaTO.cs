using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    /// <summary>Um campo na ordem dos campos da etiqueta.</summary>
    public class CampoEtiquetaTO
    {
        public TipoDadoEnum TipoDado { get; set; }
    }
}
