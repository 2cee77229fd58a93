/*
 * Carries one validated PTOL frame: the complete frame bytes, the payload between header and
 * checksum, the parsed opcode, the payload length and the sender.
 */
using System;
using System.Collections.Generic;

namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    public class DadosProntosPTOLEventArgs : EventArgs
    {
        public IEnumerable<byte> DadoOriginal { get; set; }

        public IEnumerable<byte> DadoPronto { get; set; }

        public string EnderecoRemetente { get; set; }

        public int HandleRemetente { get; set; }

        public int Opcode { get; set; }

        public int QtdBytes { get; set; }
    }
}
