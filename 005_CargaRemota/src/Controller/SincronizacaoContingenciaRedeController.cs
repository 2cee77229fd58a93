using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Negocio.TOs;

namespace CargaRemota.Controller
{
    /// <summary>
    /// Sincronização via contingência de rede: o que faz é do próximo passo da carga remota.
    /// </summary>
    public class SincronizacaoContingenciaRedeController : SincronizacaoController
    {
        public SincronizacaoContingenciaRedeController(PedidoSincronizacaoTO pedidoSincronizacao, ConfiguracaoContingenciaRedeTO configuracao, ConfiguracaoSistemaNegocio configuracaoSistemaNegocio)
            : base(pedidoSincronizacao, configuracaoSistemaNegocio)
        {
        }

        public override bool SincronizaDadosDasLojas(IEnumerable<PedidoSincronizacaoDetalheTO> detalhes, bool sincronizaManual = false)
        {
            throw new NotImplementedException();
        }

        protected override void SincronizaDadosDaLoja(SincronizacaoDeLojaArgument argument)
        {
            throw new NotImplementedException();
        }
    }
}
