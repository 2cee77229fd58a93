using System.Collections.Generic;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class TecladoTO : AbstractTO
    {
        public string Descricao { get; set; }

        /// <summary>As teclas do teclado (TBTECLA), copiadas com ele entre lojas.</summary>
        public List<TeclaTO> Teclas { get; set; }

        /// <summary>As camadas do teclado (TBINFLAYERTECLADO), copiadas com ele entre lojas.</summary>
        public List<InfLayerTecladoTO> Camadas { get; set; }
    }
}
