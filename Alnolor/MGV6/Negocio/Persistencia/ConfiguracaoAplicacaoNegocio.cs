/*
 * Reads the store's application configuration into ConfiguracaoAplicacaoTO. ObtemTO maps a row,
 * parsing text lists into report codes, time windows and an encoding. The Carrega methods reach
 * the configuration through LimpaCampos plus AtualizaDados, or through Localiza, and fall back to
 * defaults when there is no row. Writes are narrow: ObtemParametros carries only the code and the
 * remote load address, and SalvaDadosAgendamentoExportacaoAcumulados updates only the last export
 * date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configuração do aplicativo na loja (tabela TBCONFIGURACAOAPLICACAO, uma linha de CAP_CODIGO 1): pastas de
    /// importação e integração, carga remota, AutoManager, log Alnolor e exportação dos relatórios acumulados.
    /// </summary>
    public class ConfiguracaoAplicacaoNegocio : AbstractNegocio
    {
        public ConfiguracaoAplicacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCONFIGURACAOAPLICACAO";
            ChavePrimaria = "CAP_CODIGO";
        }

        public ConfiguracaoAplicacaoTO FConfiguracaoAplicacaoTO { get; set; }

        public void CarregaConfiguracaoAtual()
        {
            // LimpaCampos runs first, so when there is no row AtualizaDados returns early and the
            // empty defaults stay.
            LimpaCampos();
            // When the table has several rows, only the first is used.
            AtualizaDados(Consulta("SELECT * FROM TBCONFIGURACAOAPLICACAO"));
        }

        /// <summary>
        /// Os dados do aviso de validade; sem registro, tudo desligado.
        /// </summary>
        public ConfiguracaoAplicacaoTO CarregaDadosValidade(SqlTransaction transacao)
        {
            // Reloads the whole configuration; no validity column is read separately.
            CarregaConfiguracaoAtual();
            return FConfiguracaoAplicacaoTO;
        }

        /// <summary>A codificação dos arquivos de texto (a do sistema).</summary>
        public ConfiguracaoAplicacaoTO CarregaDadosEncoding(SqlTransaction transacao)
        {
            // Built fresh on each call without reading the table.
            return new ConfiguracaoAplicacaoTO { EncodingAlnolor = System.Text.Encoding.Default };
        }

        /// <summary>Codificação e uso do preço promocional (CAP_PRECOPROMOCIONAL) para os arquivos do MIT Manager.</summary>
        public ConfiguracaoAplicacaoTO CarregaDadosIntegracaoMIT(SqlTransaction transacao)
        {
            // Starts from the encoding-only TO, so every field other than the price setting keeps
            // its TO default.
            ConfiguracaoAplicacaoTO configuracao = CarregaDadosEncoding(transacao);
            DataTable linhas = Consulta("SELECT CAP_PRECOPROMOCIONAL FROM TBCONFIGURACAOAPLICACAO").Tables[0];
            // With no row, the price setting stays at the enum's default value.
            if (linhas.Rows.Count > 0)
                configuracao.PrecoPromocional = (Comuns.Enums.PrecoPromocionalEnum)Convert.ToInt32(linhas.Rows[0][0]);
            return configuracao;
        }

        public static List<CampoEtiquetaTO> ObtemOrdemCamposEtiqueta(string ordemCamposEtiqueta)
        {
            // A ordem é a lista dos códigos dos tipos de dado separados por ';'.
            List<CampoEtiquetaTO> campos = new List<CampoEtiquetaTO>();
            // For example, "3;1;;7" gives three fields with types 3, 1 and 7 in that order. Empty
            // entries are dropped, null gives an empty list, and non-numeric text throws
            // FormatException.
            foreach (string codigo in (ordemCamposEtiqueta ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                campos.Add(new CampoEtiquetaTO { TipoDado = (TipoDadoEnum)Convert.ToInt32(codigo) });
            return campos;
        }

        public override void LimpaCampos()
        {
            // Sem a linha da loja: nada agendado (sem horários de carga remota nem relatórios a exportar).
            FConfiguracaoAplicacaoTO = new ConfiguracaoAplicacaoTO
            {
                PastaComunicacaoComMitManager = string.Empty,
                ListaHorariosCargaRemota = new List<HorarioCargaRemotaTO>(),
                OpcoesAgendamentoExportacaoAcumulados = new OpcoesAgendamentoExportacaoAcumuladosTO { ListaRelatorios = new List<int>() }
            };
        }

        public override void AtualizaDados(DataSet dados)
        {
            // With no row, whatever LimpaCampos set is kept.
            if (dados.Tables[0].Rows.Count == 0)
                return;
            FConfiguracaoAplicacaoTO = ObtemTO(dados.Tables[0].Rows[0]);
        }

        /// <summary>Só o endereço da carga remota é gravado pelo serviço.</summary>
        protected override SqlParameter[] ObtemParametros()
        {
            // The code is always 1, matching the row that the other methods address.
            return new[] { new SqlParameter("@CAP_CODIGO", 1), Parametro("@CAP_ENDIPCARGAREMOTA", FConfiguracaoAplicacaoTO.EndIpCargaRemota) };
        }

        public List<AbstractTO> SelecionaTOs()
        {
            // Returns one TO per row, each built by ObtemTO.
            return Consulta("SELECT * FROM TBCONFIGURACAOAPLICACAO").Tables[0].Rows.Cast<DataRow>().Select(l => (AbstractTO)ObtemTO(l)).ToList();
        }

        /// <summary>Configuração atual, ou padrao quando a loja não tem a linha.</summary>
        public ConfiguracaoAplicacaoTO CarregaDadosAutoManager(ConfiguracaoAplicacaoTO padrao)
        {
            // Returns FConfiguracaoAplicacaoTO when Localiza finds CAP_CODIGO 1; otherwise the
            // caller's padrao is returned unchanged.
            return Localiza("CAP_CODIGO", 1) ? FConfiguracaoAplicacaoTO : padrao;
        }

        public ConfiguracaoAplicacaoTO CarregaDadosLogAlnolor(ConfiguracaoAplicacaoTO padrao)
        {
            // Same lookup and fallback as CarregaDadosAutoManager.
            return CarregaDadosAutoManager(padrao);
        }

        public bool SalvaDadosAgendamentoExportacaoAcumulados()
        {
            // Only the date column is written. The result is false when no row is updated, for
            // example when no row has CAP_CODIGO 1.
            return Executa("UPDATE TBCONFIGURACAOAPLICACAO SET CAP_DATAULTIMAEXPORTACAOACUMULADOS = @DATA WHERE CAP_CODIGO = 1",
                new SqlParameter("@DATA", FConfiguracaoAplicacaoTO.OpcoesAgendamentoExportacaoAcumulados.DataUltimaExportacao)) > 0;
        }

        private static ConfiguracaoAplicacaoTO ObtemTO(DataRow linha)
        {
            // The encoding defaults to iso-8859-1 when the column is NULL, and an unknown name
            // makes GetEncoding throw. The as int? casts give null for NULL. A NULL last export
            // date becomes MinValue. Report codes "1;4" become [1, 4], and int.Parse throws on
            // non-numeric entries.
            ConfiguracaoAplicacaoTO to = new ConfiguracaoAplicacaoTO
            {
                Codigo = Texto(linha, "CAP_CODIGO"),
                TempoVerificaCargaAutomatica = Inteiro(linha, "CAP_TEMPOVERIFICACARGAAUTOMATICA"),
                PastaComunicacaoComMitManager = Texto(linha, "CAP_PASTACOMUNICACAOMITMANAGER") ?? string.Empty,
                PastaImportacaoArquivos = Texto(linha, "CAP_PASTAIMPORTACAOARQUIVOS"),
                PastaImportacaoImagens = Texto(linha, "CAP_PASTAIMPORTACAOIMAGENS"),
                PastaIntegracaoValidade = Texto(linha, "CAP_PASTAINTEGRACAOVALIDADE"),
                PastaLogAlnolor = Texto(linha, "CAP_PASTALOGALNOLOR"),
                ArquivoAutoManager = Texto(linha, "CAP_ARQUIVOAUTOMANAGER"),
                NomeArqLockAutomanager = Texto(linha, "CAP_NOMEARQLOCKAUTOMANAGER"),
                UsaArquivoLockAutomanager = Flag(linha, "CAP_USAARQUIVOLOCKAUTOMANAGER"),
                EndIpCargaRemota = Texto(linha, "CAP_ENDIPCARGAREMOTA"),
                CargaRemotaArqSinalizacao = Flag(linha, "CAP_CARGAREMOTAARQSINALIZACAO"),
                ListaHorariosCargaRemota = new List<HorarioCargaRemotaTO>(),
                ExportarValidades = Flag(linha, "CAP_EXPORTARVALIDADES"),
                TempoEntreExportacoesValidades = Inteiro(linha, "CAP_TEMPOENTREEXPORTACOESVALIDADES"),
                EncodingAlnolor = Encoding.GetEncoding(Texto(linha, "CAP_ENCODINGALNOLOR") ?? "iso-8859-1"),
                IntevaloEmMinutosParaAplicarValidade = Inteiro(linha, "CAP_INTERVALO_VALIDADE"),
                EmiteAvisoSonoroVencimento = Flag(linha, "CAP_AVISO_SONORO_VENCIMENTO"),
                ArquivoSomParaAvisoVencimento = Texto(linha, "CAP_ARQUIVO_SOM_VENCIMENTO") ?? string.Empty,
                EmiteAvisoVencimentoMonitor = Flag(linha, "CAP_AVISO_VENCIMENTO_MONITOR"),
                AvisaVencimentoPorEmail = Flag(linha, "CAP_AVISA_VENCIMENTO_EMAIL"),
                CodigoEmailAvisoProdVencido = linha["CAP_EMAIL_AVISO_VENCIDO"] as int?,
                EnviaEmailProdVencidoParSupervisor = Flag(linha, "CAP_ENVIA_EMAIL_VENCIDO_SUPERVISOR"),
                CodigoEmailAvisoProdVencidoSupervisor = linha["CAP_EMAIL_VENCIDO_SUPERVISOR"] as int?,
                OpcoesAgendamentoExportacaoAcumulados = new OpcoesAgendamentoExportacaoAcumuladosTO
                {
                    HoraParaExportar = Texto(linha, "CAP_HORAEXPORTACAOACUMULADOS"),
                    DataUltimaExportacao = linha["CAP_DATAULTIMAEXPORTACAOACUMULADOS"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(linha["CAP_DATAULTIMAEXPORTACAOACUMULADOS"]),
                    ListaRelatorios = (Texto(linha, "CAP_RELATORIOSACUMULADOS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList(),
                    PastaExportacao = Texto(linha, "CAP_PASTAEXPORTACAOACUMULADOS")
                }
            };
            // Janelas "HH:mm-HH:mm" separadas por ';'.
            foreach (string janela in (Texto(linha, "CAP_HORARIOSCARGAREMOTA") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // For example, "08:00-10:00;14:00-15:30" gives two windows. Convert.ToDateTime of
                // a time alone fills in the current date, so only the time of day is meaningful.
                string[] horas = janela.Split('-');
                // A window without '-' leaves horas with one element, and horas[1] then throws
                // IndexOutOfRangeException.
                to.ListaHorariosCargaRemota.Add(new HorarioCargaRemotaTO { HoraInicio = Convert.ToDateTime(horas[0]), HoraTermino = Convert.ToDateTime(horas[1]) });
            }
            return to;
        }
    }
}
