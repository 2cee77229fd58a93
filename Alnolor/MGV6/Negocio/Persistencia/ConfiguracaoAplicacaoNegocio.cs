using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configuração da aplicação na loja (TBCONFIGURACAOAPLICACAO, um registro).
    /// </summary>
    public class ConfiguracaoAplicacaoNegocio : AbstractNegocio
    {
        private ConfiguracaoAplicacaoTO configuracao;

        public ConfiguracaoAplicacaoNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBCONFIGURACAOAPLICACAO";
            ChavePrimaria = "CAP_CODIGO";
        }

        /// <summary>
        /// Os dados do aviso de validade; sem registro, tudo desligado.
        /// </summary>
        public ConfiguracaoAplicacaoTO CarregaDadosValidade(SqlTransaction transacao)
        {
            if (!Localiza("CAP_CODIGO", 1))
                LimpaCampos();
            return configuracao;
        }

        public override void LimpaCampos()
        {
            configuracao = new ConfiguracaoAplicacaoTO { ArquivoSomParaAvisoVencimento = string.Empty };
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            configuracao = new ConfiguracaoAplicacaoTO
            {
                IntevaloEmMinutosParaAplicarValidade = Convert.ToInt32(linha["CAP_INTERVALO_VALIDADE"]),
                EmiteAvisoSonoroVencimento = Convert.ToInt32(linha["CAP_AVISO_SONORO_VENCIMENTO"]) == 1,
                ArquivoSomParaAvisoVencimento = linha["CAP_ARQUIVO_SOM_VENCIMENTO"].ToString(),
                EmiteAvisoVencimentoMonitor = Convert.ToInt32(linha["CAP_AVISO_VENCIMENTO_MONITOR"]) == 1
            };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
