using System.Collections.Generic;
using System.Text;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class ConfiguracaoAplicacaoTO : AbstractTO
    {
        public string PastaImportacaoArquivos { get; set; }

        public string PastaImportacaoImagens { get; set; }

        public string PastaIntegracaoValidade { get; set; }

        public string PastaLogAlnolor { get; set; }

        public string ArquivoAutoManager { get; set; }

        public string NomeArqLockAutomanager { get; set; }

        public bool UsaArquivoLockAutomanager { get; set; }

        public string EndIpCargaRemota { get; set; }

        public bool CargaRemotaArqSinalizacao { get; set; }

        public List<HorarioCargaRemotaTO> ListaHorariosCargaRemota { get; set; }

        public bool ExportarValidades { get; set; }

        /// <summary>Minutos entre exportações de validades.</summary>
        public int TempoEntreExportacoesValidades { get; set; }

        public OpcoesAgendamentoExportacaoAcumuladosTO OpcoesAgendamentoExportacaoAcumulados { get; set; }

        public Encoding EncodingAlnolor { get; set; }
    }
}
