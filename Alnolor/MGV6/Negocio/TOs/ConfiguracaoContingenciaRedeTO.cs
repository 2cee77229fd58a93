using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.TOs
{
    public class ConfiguracaoContingenciaRedeTO
    {
        public ConfiguracaoBasicaDeContingenciaTO ConfiguracaoBasicaDeContingencia { get; set; }

        public bool HabilitaConfiguracaoDeContingenciaDeRede { get; set; }

        /// <summary>Tipos de dados (TipoDadoTO) que a contingência de rede envia às lojas.</summary>
        public IEnumerable<AbstractTO> TipoDeDados { get; set; } = new List<AbstractTO>();
    }
}
