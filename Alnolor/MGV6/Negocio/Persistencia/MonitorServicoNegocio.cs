using System;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Vigia os serviços do MGV6 da loja (ou da central).</summary>
    public class MonitorServicoNegocio
    {
        private readonly int codigoLoja;

        public MonitorServicoNegocio(int codigoLoja)
        {
            this.codigoLoja = codigoLoja;
        }

        /// <summary>
        /// Registra no log cada serviço do MGV6 instalado e parado.
        /// </summary>
        public void MonitoraTodosOsServicos(ref bool emExecucao)
        {
            Funcoes.MonitoraServicosMGV6(ref emExecucao, 0);
        }
    }
}
