/*
 * An image record: its description, its positioning kind and the file it comes from.
 */
using System;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class ImagemTO : AbstractTO
    {
        public string Descricao { get; set; }

        public PosicionamentoImagemEnum Posicionamento { get; set; }

        public string Arquivo { get; set; }
    }
}
