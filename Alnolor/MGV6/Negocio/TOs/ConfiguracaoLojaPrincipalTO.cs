/*
 * Settings for replicating data through a main store: the on/off flag, that store's code, the data
 * types to send, the stores involved and the basic contingency settings.
 */
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.TOs
{
    public class ConfiguracaoLojaPrincipalTO
    {
        public ConfiguracaoBasicaDeContingenciaTO ConfiguracaoBasicaDeContingencia { get; set; }

        public bool HabilitaReplicacaoViaLojaPrincipal { get; set; }

        public int CodigoDaLojaPrincipal { get; set; }

        public IEnumerable<AbstractTO> TipoDeDados { get; set; }

        public IEnumerable<LojaTO> Lojas { get; set; }
    }
}
