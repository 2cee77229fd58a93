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

        /// <summary>
        /// Os dados do aviso de validade; sem registro, tudo desligado.
        /// </summary>
        public ConfiguracaoAplicacaoTO CarregaDadosValidade(SqlTransaction transacao)
        {
            CarregaConfiguracaoAtual();
            return FConfiguracaoAplicacaoTO;
        }

        public ConfiguracaoAplicacaoTO CarregaDadosEncoding(SqlTransaction transacao)
        {
            throw new NotImplementedException();
        }

        public ConfiguracaoAplicacaoTO CarregaDadosIntegracaoMIT(SqlTransaction transacao)
        {
            throw new NotImplementedException();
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
            FConfiguracaoAplicacaoTO.IntevaloEmMinutosParaAplicarValidade = Convert.ToInt32(linha["CAP_INTERVALO_VALIDADE"]);
            FConfiguracaoAplicacaoTO.AvisaVencimentoPorEmail = Convert.ToInt32(linha["CAP_AVISA_VENCIMENTO_EMAIL"]) == 1;
            FConfiguracaoAplicacaoTO.CodigoEmailAvisoProdVencido = linha["CAP_EMAIL_AVISO_VENCIDO"] as int?;
            FConfiguracaoAplicacaoTO.EnviaEmailProdVencidoParSupervisor = Convert.ToInt32(linha["CAP_ENVIA_EMAIL_VENCIDO_SUPERVISOR"]) == 1;
            FConfiguracaoAplicacaoTO.CodigoEmailAvisoProdVencidoSupervisor = linha["CAP_EMAIL_VENCIDO_SUPERVISOR"] as int?;
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
