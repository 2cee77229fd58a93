using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.TOs
{
    public class ConfiguracaoContingenciaRedeTO
    {
        public ConfiguracaoBasicaDeContingenciaTO ConfiguracaoBasicaDeContingencia { get; set; }

        public bool HabilitaConfiguracaoDeContingenciaDeRede { get; set; }
    }
}
