using System;

namespace Controle.Controller
{
    partial class LojaController
    {
        /// <summary>
        /// Monta balancasPrix com as balanças da comunicação em andamento, marca dataPreparacao e liga os
        /// eventos das balanças e dos pedidos da rede Fast aos tratadores desta classe.
        /// </summary>
        private bool PreparaBalancas()
        {
            throw new NotImplementedException();
        }
    }
}
