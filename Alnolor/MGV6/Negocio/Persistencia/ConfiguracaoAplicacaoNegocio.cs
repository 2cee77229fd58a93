using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Configuração do aplicativo na loja (tabela TBCONFIGURACAOAPLICACAO).</summary>
    public class ConfiguracaoAplicacaoNegocio : AbstractNegocio
    {
        public ConfiguracaoAplicacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCONFIGURACAOAPLICACAO";
        }

        public ConfiguracaoAplicacaoTO FConfiguracaoAplicacaoTO { get; set; }

        public void CarregaConfiguracaoAtual()
        {
            LimpaCampos();
            AtualizaDados(Consulta("SELECT * FROM TBCONFIGURACAOAPLICACAO"));
        }

        public ConfiguracaoAplicacaoTO CarregaDadosValidade(SqlTransaction transacao)
        {
            throw new NotImplementedException();
        }

        /// <summary>A codificação dos arquivos de texto (a do sistema).</summary>
        public ConfiguracaoAplicacaoTO CarregaDadosEncoding(SqlTransaction transacao)
        {
            return new ConfiguracaoAplicacaoTO { EncodingAlnolor = System.Text.Encoding.Default };
        }

        /// <summary>Codificação e uso do preço promocional (CAP_PRECOPROMOCIONAL) para os arquivos do MIT Manager.</summary>
        public ConfiguracaoAplicacaoTO CarregaDadosIntegracaoMIT(SqlTransaction transacao)
        {
            ConfiguracaoAplicacaoTO configuracao = CarregaDadosEncoding(transacao);
            DataTable linhas = Consulta("SELECT CAP_PRECOPROMOCIONAL FROM TBCONFIGURACAOAPLICACAO").Tables[0];
            if (linhas.Rows.Count > 0)
                configuracao.PrecoPromocional = (Comuns.Enums.PrecoPromocionalEnum)Convert.ToInt32(linhas.Rows[0][0]);
            return configuracao;
        }

        public static List<CampoEtiquetaTO> ObtemOrdemCamposEtiqueta(string ordemCamposEtiqueta)
        {
            throw new NotImplementedException();
        }

        public override void LimpaCampos()
        {
            FConfiguracaoAplicacaoTO = new ConfiguracaoAplicacaoTO { PastaComunicacaoComMitManager = string.Empty };
        }

        public override void AtualizaDados(DataSet dados)
        {
            if (dados.Tables[0].Rows.Count == 0)
                return;
            DataRow linha = dados.Tables[0].Rows[0];
            FConfiguracaoAplicacaoTO.TempoVerificaCargaAutomatica = Convert.ToInt32(linha["CAP_TEMPOVERIFICACARGAAUTOMATICA"]);
            FConfiguracaoAplicacaoTO.PastaComunicacaoComMitManager = Convert.ToString(linha["CAP_PASTACOMUNICACAOMITMANAGER"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
