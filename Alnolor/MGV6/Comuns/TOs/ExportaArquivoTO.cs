using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class ExportaArquivoTO
    {
        public EntidadeExportacaoEnum EntidadeExportacao { get; set; }

        public string CaminhoArquivo { get; set; }
    }
}
