using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comunicacao.Handlers;

namespace Alnolor.MGV6.Comunicacao
{
    /// <summary>Gerenciador de rede serial das balanças.</summary>
    public class GerenciadorRede
    {
        public bool GeraLogDebug { get; set; }

        public event DebugHandler OnDebugMsg;

        public event LogComunicacaoHandler OnLogComunicacao;

        public void Inicializa(bool utiliza, int portaSerial)
        {
            throw new NotImplementedException();
        }

        public string SolicitaVersao()
        {
            throw new NotImplementedException();
        }

        public void Encerra()
        {
            throw new NotImplementedException();
        }

        public void Fecha()
        {
            throw new NotImplementedException();
        }

        public List<int> ObtemBalancasParaAtualizar()
        {
            throw new NotImplementedException();
        }

        public void AtualizaNumeroCarga(System.Collections.Hashtable numerosCarga)
        {
            throw new NotImplementedException();
        }
    }
}
