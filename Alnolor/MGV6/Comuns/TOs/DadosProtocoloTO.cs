using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnolor.MGV6.Comuns.TOs
{
    /// <summary>Uma mensagem recebida de uma balança: o pacote, os dados prontos, o opcode e o remetente.</summary>
    public class DadosProtocoloTO : IDisposable
    {
        public List<byte> DadoOriginal { get; set; }

        public List<byte> DadoPronto { get; set; }

        public string EnderecoRemetente { get; set; }

        public int HandleRemetente { get; set; }

        public int Opcode { get; set; }

        public int QtdBytes { get; set; }

        /// <summary>Os dados prontos, um caractere por byte.</summary>
        public string DadoProntoAsString
        {
            get { return new string(DadoPronto.Select(b => (char)b).ToArray()); }
        }

        public void Dispose()
        {
            DadoOriginal = null;
            DadoPronto = null;
        }
    }
}
