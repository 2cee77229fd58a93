using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configuração do monitor (TBCONFIGURACAOMONITOR, um registro; a global no banco da central).
    /// </summary>
    public class ConfiguracaoMonitorNegocio : AbstractNegocio
    {
        private bool carregada;

        public ConfiguracaoMonitorNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBCONFIGURACAOMONITOR";
            ChavePrimaria = "CMO_CODIGO";
            LimpaCampos();
        }

        public ConfiguracaoMonitorTO Entidade { get; private set; }

        /// <summary>
        /// Lê a configuração (sempre, com recarregar; senão só a primeira vez). Sem banco ou sem registro
        /// fica a configuração vazia, com tudo desligado.
        /// </summary>
        public bool CarregaConfiguracaoAtualMonitor(bool recarregar = false)
        {
            if (carregada && !recarregar)
                return true;
            try
            {
                carregada = Localiza("CMO_CODIGO", 1);
            }
            catch (Exception)
            {
                carregada = false;
            }
            if (!carregada)
                LimpaCampos();
            FinalizaConexao();
            return carregada;
        }

        public override void LimpaCampos()
        {
            Entidade = new ConfiguracaoMonitorTO { ArquivoSom = string.Empty };
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            Entidade = new ConfiguracaoMonitorTO
            {
                Ativo = Convert.ToInt32(linha["CMO_ATIVO"]) == 1,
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
