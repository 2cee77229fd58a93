using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configuração da sincronização (pedidos e sua execução, próximo passo do serviço): por ora sempre desligada.
    /// </summary>
    public class ConfiguracaoContingenciaRedeNegocio : AbstractNegocio
    {
        public ConfiguracaoContingenciaRedeNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public ConfiguracaoContingenciaRedeTO Entidade { get; private set; }

        public void CarregaConfiguracaoAtual()
        {
            Entidade = new ConfiguracaoContingenciaRedeTO { ConfiguracaoBasicaDeContingencia = new ConfiguracaoBasicaDeContingenciaTO() };
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
