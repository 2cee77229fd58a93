/*
 * Application-wide configuration record built on AbstractTO. It groups validity and
 * expired-product e-mail settings, folders and file names, remote-load hours and export
 * scheduling.
 */
using System.Collections.Generic;
using System;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class ConfiguracaoAplicacaoTO : AbstractTO
    {
        public int IntevaloEmMinutosParaAplicarValidade { get; set; }

        /// <summary>
        /// Encoding object that stays null until assigned.
        /// </summary>
        public System.Text.Encoding EncodingAlnolor { get; set; }

        public bool AvisaVencimentoPorEmail { get; set; }

        /// <summary>
        /// Nullable, so null is distinct from code 0.
        /// </summary>
        public int? CodigoEmailAvisoProdVencido { get; set; }

        public int? CodigoEmailAvisoProdVencidoSupervisor { get; set; }

        public bool EnviaEmailProdVencidoParSupervisor { get; set; }

        /// <summary>
        /// A new object starts at NaoUsa, the member with value 0.
        /// </summary>
        public PrecoPromocionalEnum PrecoPromocional { get; set; }

        public string PastaComunicacaoComMitManager { get; set; }

        public int TempoVerificaCargaAutomatica { get; set; }

        public string OrdemCamposEtiqueta { get; set; }

        /// <summary>
        /// A new object starts at Anvisa, the member with value 0.
        /// </summary>
        public EnumPadraoInfoNutricional PadraoDeInformacaoNutricionalDaLoja { get; set; }

        public bool EmiteAvisoSonoroVencimento { get; set; }

        public string ArquivoSomParaAvisoVencimento { get; set; }

        public bool EmiteAvisoVencimentoMonitor { get; set; }
        public string PastaImportacaoArquivos { get; set; }

        public string PastaImportacaoImagens { get; set; }

        public string PastaIntegracaoValidade { get; set; }

        public string PastaLogAlnolor { get; set; }

        public string ArquivoAutoManager { get; set; }

        public string NomeArqLockAutomanager { get; set; }

        public bool UsaArquivoLockAutomanager { get; set; }

        public string EndIpCargaRemota { get; set; }

        public bool CargaRemotaArqSinalizacao { get; set; }

        /// <summary>
        /// Starts as null, not as an empty list, so it must be created before items are added.
        /// </summary>
        public List<HorarioCargaRemotaTO> ListaHorariosCargaRemota { get; set; }

        public bool ExportarValidades { get; set; }

        public int TempoEntreExportacoesValidades { get; set; }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public OpcoesAgendamentoExportacaoAcumuladosTO OpcoesAgendamentoExportacaoAcumulados { get; set; }
    }
}
