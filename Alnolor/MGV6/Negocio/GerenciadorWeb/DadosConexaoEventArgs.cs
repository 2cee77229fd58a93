/*
 * Identifies the closed connection by the server's client handle and the remote IP.
 */
using System;

namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    public class DadosConexaoEventArgs : EventArgs
    {
        public int HandleRemetente { get; set; }

        public string EnderecoRemetente { get; set; }
    }
}
