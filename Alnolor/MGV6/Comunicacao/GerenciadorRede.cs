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

        private bool utiliza;

        public void Inicializa(bool utiliza, int portaSerial)
        {
            this.utiliza = utiliza;
            if (utiliza)
                throw new NotSupportedException("Gerenciador de rede serial COM" + portaSerial + " não escrito");
        }

        /// <summary>Versão do gerenciador; vazia quando não há gerenciador.</summary>
        public string SolicitaVersao()
        {
            return string.Empty;
        }

        public void Encerra()
        {
        }

        public void Fecha()
        {
        }

        /// <summary>Balanças que o gerenciador viu mudar; nenhuma sem gerenciador.</summary>
        public List<int> ObtemBalancasParaAtualizar()
        {
            return new List<int>();
        }

        public void AtualizaNumeroCarga(System.Collections.Hashtable numerosCarga)
        {
        }
    }
}
