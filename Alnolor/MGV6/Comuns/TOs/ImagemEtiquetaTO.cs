/*
 * Places an image on a label: its width and height, position and positioning kind, and the label
 * and image codes it links.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class ImagemEtiquetaTO : AbstractTO
    {
        public int Largura { get; set; }

        public int Altura { get; set; }

        public int CodigoDaImagemNaTabelaImagem { get; set; }

        public int EtiquetaCodigo { get; set; }

        public int ImagemCodigo { get; set; }

        public int PosX { get; set; }

        public int PosY { get; set; }

        public PosicionamentoImagemEnum TipoImagem { get; set; }

        /// <summary>
        /// Starts as an empty list of byte blocks, so chunks can be appended without creating the
        /// list first.
        /// </summary>
        public List<byte[]> DadosTransmissao { get; set; } = new List<byte[]>();
    }
}
