using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configuração do monitor (tabela CONFIGURACAO_MONITOR, uma linha de CODIGO 1).
    /// </summary>
    public class ConfiguracaoMonitorNegocio : AbstractNegocio
    {
        public ConfiguracaoMonitorNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "CONFIGURACAO_MONITOR";
        }

        public ConfiguracaoMonitorTO Entidade { get; private set; }

        public bool CarregaConfiguracaoAtualMonitor(bool mostraMensagem = false)
        {
            return Localiza("CODIGO", 1);
        }

        public override void LimpaCampos()
        {
            Entidade = null;
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            Entidade = new ConfiguracaoMonitorTO { Ativo = Flag(linha, "ATIVO"), TempoAlertaServicos = Inteiro(linha, "TEMPO_ALERTA_SERVICOS") };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
