using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configurações da loja (tabela CONFIGURACAO_APLICACAO, uma linha de CODIGO 1): pastas de importação e
    /// integração, carga remota, AutoManager, log Alnolor e exportação dos relatórios acumulados.
    /// </summary>
    public class ConfiguracaoAplicacaoNegocio : AbstractNegocio
    {
        public ConfiguracaoAplicacaoNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "CONFIGURACAO_APLICACAO";
            ChavePrimaria = "CODIGO";
        }

        public ConfiguracaoAplicacaoTO FConfiguracaoAplicacaoTO { get; set; }

        public void CarregaConfiguracaoAtual()
        {
            Localiza("CODIGO", 1);
        }

        public List<AbstractTO> SelecionaTOs()
        {
            return Consulta("SELECT * FROM CONFIGURACAO_APLICACAO").Tables[0].Rows.Cast<DataRow>().Select(l => (AbstractTO)ObtemTO(l)).ToList();
        }

        /// <summary>Configuração atual, ou padrao quando a loja não tem a linha.</summary>
        public ConfiguracaoAplicacaoTO CarregaDadosAutoManager(ConfiguracaoAplicacaoTO padrao)
        {
            return Localiza("CODIGO", 1) ? FConfiguracaoAplicacaoTO : padrao;
        }

        public ConfiguracaoAplicacaoTO CarregaDadosLogAlnolor(ConfiguracaoAplicacaoTO padrao)
        {
            return CarregaDadosAutoManager(padrao);
        }

        public bool SalvaDadosAgendamentoExportacaoAcumulados()
        {
            return Executa("UPDATE CONFIGURACAO_APLICACAO SET DATA_ULTIMA_EXPORTACAO_ACUMULADOS = @DATA WHERE CODIGO = 1",
                new SqlParameter("@DATA", FConfiguracaoAplicacaoTO.OpcoesAgendamentoExportacaoAcumulados.DataUltimaExportacao)) > 0;
        }

        private static ConfiguracaoAplicacaoTO ObtemTO(DataRow linha)
        {
            ConfiguracaoAplicacaoTO to = new ConfiguracaoAplicacaoTO
            {
                Codigo = Texto(linha, "CODIGO"),
                PastaImportacaoArquivos = Texto(linha, "PASTA_IMPORTACAO_ARQUIVOS"),
                PastaImportacaoImagens = Texto(linha, "PASTA_IMPORTACAO_IMAGENS"),
                PastaIntegracaoValidade = Texto(linha, "PASTA_INTEGRACAO_VALIDADE"),
                PastaLogAlnolor = Texto(linha, "PASTA_LOG_ALNOLOR"),
                ArquivoAutoManager = Texto(linha, "ARQUIVO_AUTO_MANAGER"),
                NomeArqLockAutomanager = Texto(linha, "NOME_ARQ_LOCK_AUTOMANAGER"),
                UsaArquivoLockAutomanager = Flag(linha, "USA_ARQUIVO_LOCK_AUTOMANAGER"),
                EndIpCargaRemota = Texto(linha, "END_IP_CARGA_REMOTA"),
                CargaRemotaArqSinalizacao = Flag(linha, "CARGA_REMOTA_ARQ_SINALIZACAO"),
                ListaHorariosCargaRemota = new List<HorarioCargaRemotaTO>(),
                ExportarValidades = Flag(linha, "EXPORTAR_VALIDADES"),
                TempoEntreExportacoesValidades = Inteiro(linha, "TEMPO_ENTRE_EXPORTACOES_VALIDADES"),
                EncodingAlnolor = Encoding.GetEncoding(Texto(linha, "ENCODING_ALNOLOR") ?? "iso-8859-1"),
                OpcoesAgendamentoExportacaoAcumulados = new OpcoesAgendamentoExportacaoAcumuladosTO
                {
                    HoraParaExportar = Texto(linha, "HORA_EXPORTACAO_ACUMULADOS"),
                    DataUltimaExportacao = linha["DATA_ULTIMA_EXPORTACAO_ACUMULADOS"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(linha["DATA_ULTIMA_EXPORTACAO_ACUMULADOS"]),
                    ListaRelatorios = (Texto(linha, "RELATORIOS_ACUMULADOS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList(),
                    PastaExportacao = Texto(linha, "PASTA_EXPORTACAO_ACUMULADOS")
                }
            };
            // Janelas "HH:mm-HH:mm" separadas por ';'.
            foreach (string janela in (Texto(linha, "HORARIOS_CARGA_REMOTA") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] horas = janela.Split('-');
                to.ListaHorariosCargaRemota.Add(new HorarioCargaRemotaTO { HoraInicio = Convert.ToDateTime(horas[0]), HoraTermino = Convert.ToDateTime(horas[1]) });
            }
            return to;
        }

        public override void LimpaCampos()
        {
            FConfiguracaoAplicacaoTO = new ConfiguracaoAplicacaoTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            FConfiguracaoAplicacaoTO = ObtemTO(dados.Tables[0].Rows[0]);
        }

        /// <summary>Só o endereço da carga remota é gravado pelo serviço.</summary>
        protected override SqlParameter[] ObtemParametros()
        {
            return new[] { new SqlParameter("@CODIGO", 1), Parametro("@END_IP_CARGA_REMOTA", FConfiguracaoAplicacaoTO.EndIpCargaRemota) };
        }
    }
}
