/*
 * Debug event data; GerenciadorRede stamps DataMensagem with local DateTime.Now.
 */
using System;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class DebugMessage : EventArgs
    {
        public DateTime DataMensagem { get; set; }

        public string Mensagem { get; set; }
    }
}
