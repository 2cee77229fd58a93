/*
 * Loads the monitor settings into Entidade. CarregaConfiguracaoAtualMonitor queries all rows
 * ordered by CMO_CODIGO and AtualizaDados maps the first, so the lowest code wins. An empty table
 * or any failure falls back to LimpaCampos. QuantidadeRegistros and ApagaCfgs let a caller detect
 * and remove extra rows.
 */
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
        /// <summary>
        /// Lê a configuração; sem banco ou sem registro fica a configuração vazia, com tudo desligado.
        /// </summary>
        public bool CarregaConfiguracaoAtualMonitor(bool exibeMensagem = false)
        {
            // Any exception from the query or the mapping is swallowed. A missing database
            // therefore gives false and a blank Entidade instead of an error.
            try
            {
                DataSet dados = Consulta("SELECT * FROM TBCONFIGURACAOMONITOR ORDER BY CMO_CODIGO");
                if (dados.Tables[0].Rows.Count > 0)
                {
                    AtualizaDados(dados);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            LimpaCampos();
            return false;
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
            // With codes 1, 4 and 9, the subquery gives 1 and rows 4 and 9 are deleted. With a
            // single row or an empty table, nothing is deleted.
            Executa("DELETE FROM TBCONFIGURACAOMONITOR WHERE CMO_CODIGO > (SELECT MIN(CMO_CODIGO) FROM TBCONFIGURACAOMONITOR)");
        }

        public void FechaConexao()
        {
            FinalizaConexao();
        }

        public override void LimpaCampos()
        {
            // ArquivoSom is set to an empty string so the blank configuration never holds a null
            // sound path; every other field keeps the TO default.
            Entidade = new ConfiguracaoMonitorTO { ArquivoSom = string.Empty };
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            // NULL values come out differently by column. ComputadorResponsavelIoT uses "as
            // string", so NULL becomes null. ArquivoSom uses ToString, which turns NULL into an
            // empty string. The integer columns must hold values, and their flags are true only
            // when equal to 1.
            Entidade = new ConfiguracaoMonitorTO
            {
                Ativo = Convert.ToInt32(linha["CMO_ATIVO"]) == 1,
                TempoAlertaServicos = Convert.ToInt32(linha["CMO_TEMPOALERTASERVICOS"]),
                IntervaloRefresh = Convert.ToInt32(linha["CMO_INTERVALOREFRESH"]),
                ComputadorResponsavelIoT = linha["CMO_COMPUTADORRESPONSAVELIOT"] as string,
                ArquivoSom = linha["CMO_ARQUIVO_SOM"].ToString(),
                TocarSom = Convert.ToInt32(linha["CMO_TOCAR_SOM"]) == 1,
                AbrirMonitor = Convert.ToInt32(linha["CMO_ABRIR_MONITOR"]) == 1,
                ExibirErroLoja = Convert.ToInt32(linha["CMO_EXIBIR_ERRO_LOJA"]) == 1
            };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
