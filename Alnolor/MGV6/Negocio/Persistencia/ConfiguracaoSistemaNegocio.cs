using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configuração do sistema (tabela CONFIGURACAO_SISTEMA, uma linha de CODIGO 1): servidor de carga remota,
    /// serviço web local (WS) e MGV 6 Global.
    /// </summary>
    public class ConfiguracaoSistemaNegocio : AbstractNegocio
    {
        public ConfiguracaoSistemaNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "CONFIGURACAO_SISTEMA";
            ChavePrimaria = "CODIGO";
        }

        public bool UtilizaCfgServidoresCentralizada { get; set; }

        public string IPCargaRemota { get; set; }

        public int PortaWS { get; set; }

        /// <summary>Minutos.</summary>
        public int TimeOutWS { get; set; }

        public string PalavraChaveWS { get; set; }

        public EnumProtocolo TipoProtocoloWS { get; set; }

        public bool SincronizacaoGlobalHabilitada { get; set; }

        public string EnderecoWSGlobal { get; set; }

        public int PortaContingencia { get; set; }

        public EnumProtocolo TipoProtocoloContingencia { get; set; }

        public string PalavraChaveContingencia { get; set; }

        public DateTime DataUltimaVerificaoWSGlobal { get; set; }

        public void CarregaConfiguracaoAtual()
        {
            Localiza("CODIGO", 1);
        }

        /// <summary>Carrega a configuração da central (ou da loja, fora do modo central); falso quando não há.</summary>
        public static bool VerificaControleCentralizado(ref ConfiguracaoSistemaNegocio configuracao)
        {
            configuracao = new ConfiguracaoSistemaNegocio(InformacoesMGV.CodigoLojaOuMatriz());
            if (configuracao.Localiza("CODIGO", 1))
                return true;
            configuracao.Dispose();
            configuracao = null;
            return false;
        }

        public static bool SincronizacaoGlobalAtiva()
        {
            using (ConfiguracaoSistemaNegocio configuracao = new ConfiguracaoSistemaNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
                return configuracao.Localiza("CODIGO", 1) && configuracao.SincronizacaoGlobalHabilitada;
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            UtilizaCfgServidoresCentralizada = Flag(linha, "UTILIZA_CFG_SERVIDORES_CENTRALIZADA");
            IPCargaRemota = Texto(linha, "IP_CARGA_REMOTA") ?? "";
            PortaWS = Inteiro(linha, "PORTA_WS");
            TimeOutWS = Inteiro(linha, "TIMEOUT_WS");
            PalavraChaveWS = Texto(linha, "PALAVRA_CHAVE_WS");
            TipoProtocoloWS = (EnumProtocolo)Inteiro(linha, "TIPO_PROTOCOLO_WS");
            SincronizacaoGlobalHabilitada = Flag(linha, "SINCRONIZACAO_GLOBAL_HABILITADA");
            EnderecoWSGlobal = Texto(linha, "ENDERECO_WS_GLOBAL");
            PortaContingencia = Inteiro(linha, "PORTA_CONTINGENCIA");
            TipoProtocoloContingencia = (EnumProtocolo)Inteiro(linha, "TIPO_PROTOCOLO_CONTINGENCIA");
            PalavraChaveContingencia = Texto(linha, "PALAVRA_CHAVE_CONTINGENCIA");
            DataUltimaVerificaoWSGlobal = linha["DATA_ULTIMA_VERIFICACAO_WS_GLOBAL"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(linha["DATA_ULTIMA_VERIFICACAO_WS_GLOBAL"]);
        }

        /// <summary>O serviço grava só a data da última verificação do Global.</summary>
        protected override SqlParameter[] ObtemParametros()
        {
            return new[] { new SqlParameter("@CODIGO", 1), new SqlParameter("@DATA_ULTIMA_VERIFICACAO_WS_GLOBAL", DataUltimaVerificaoWSGlobal) };
        }
    }
}
