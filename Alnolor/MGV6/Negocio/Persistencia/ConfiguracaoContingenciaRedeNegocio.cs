using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configuração da contingência de rede (tabela TBCONFIGURACAOCONTINGENCIAREDE, registro 1): a central envia às
    /// lojas, pelo serviço web de cada uma, os tipos de dados escolhidos (códigos de TipoDadoEnum separados por ';'),
    /// com gatilhos, agenda, simultaneidade e e-mails. Sem registro, fica desligada.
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
            DataRow linha = ConsultaLinha("SELECT * FROM TBCONFIGURACAOCONTINGENCIAREDE WHERE CCR_CODIGO = 1");
            if (linha == null)
                return;
            Entidade.HabilitaConfiguracaoDeContingenciaDeRede = Flag(linha, "CCR_HABILITA");
            Entidade.TipoDeDados = ConfiguracaoLojaPrincipalNegocio.TiposDeDados(linha, "CCR");
            Entidade.ConfiguracaoBasicaDeContingencia = ConfiguracaoLojaPrincipalNegocio.ConfiguracaoBasica(linha, "CCR");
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
