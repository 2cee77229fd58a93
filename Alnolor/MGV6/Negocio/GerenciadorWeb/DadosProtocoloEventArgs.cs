/*
 * Bytes from one socket read, tagged with the server's client handle and the client's IP.
 */
using System;

namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    public class DadosProtocoloEventArgs : EventArgs
    {
        public int HandleRemetente { get; set; }

        public string EnderecoRemetente { get; set; }

        public byte[] Dado { get; set; }
    }
}
