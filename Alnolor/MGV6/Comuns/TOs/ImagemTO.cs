using System;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class ImagemTO : AbstractTO
    {
        public PosicionamentoImagemEnum Posicionamento { get; set; }
    }
}
