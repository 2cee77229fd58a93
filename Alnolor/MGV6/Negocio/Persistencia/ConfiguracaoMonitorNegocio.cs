using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Configuração do monitor (tabela TBCONFIGURACAOMONITOR; -1 = a da central).</summary>
    public class ConfiguracaoMonitorNegocio : AbstractNegocio
    {
        public ConfiguracaoMonitorNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCONFIGURACAOMONITOR";
        }

        public ConfiguracaoMonitorTO Entidade { get; set; }

        /// <summary>
        /// Carrega a configuração de menor código; falso quando não há nenhuma.
        /// </summary>
        public bool CarregaConfiguracaoAtualMonitor(bool exibeMensagem = false)
        {
            DataSet dados = Consulta("SELECT * FROM TBCONFIGURACAOMONITOR ORDER BY CMO_CODIGO");
            if (dados.Tables[0].Rows.Count == 0)
                return false;
            AtualizaDados(dados);
            return true;
        }

        public int QuantidadeRegistros()
        {
            return Convert.ToInt32(Consulta("SELECT COUNT(*) FROM TBCONFIGURACAOMONITOR").Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// Apaga as configurações repetidas, deixando a de menor código.
        /// </summary>
        public void ApagaCfgs()
        {
            Executa("DELETE FROM TBCONFIGURACAOMONITOR WHERE CMO_CODIGO > (SELECT MIN(CMO_CODIGO) FROM TBCONFIGURACAOMONITOR)");
        }

        public void FechaConexao()
        {
            FinalizaConexao();
        }

        public override void LimpaCampos()
        {
            Entidade = new ConfiguracaoMonitorTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            Entidade = new ConfiguracaoMonitorTO
            {
                Ativo = Convert.ToInt32(linha["CMO_ATIVO"]) == 1,
                TempoAlertaServicos = Convert.ToInt32(linha["CMO_TEMPOALERTASERVICOS"]),
                IntervaloRefresh = Convert.ToInt32(linha["CMO_INTERVALOREFRESH"]),
                ComputadorResponsavelIoT = linha["CMO_COMPUTADORRESPONSAVELIOT"] as string
            };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
