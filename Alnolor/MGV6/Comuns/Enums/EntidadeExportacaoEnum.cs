using System.ComponentModel;

namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EntidadeExportacaoEnum
    {
        /// <summary>Nome do arquivo: {0} = data e hora da exportação.</summary>
        [Description("VALIDADE_PRODUTOS_VENDIDOS_{0:yyyyMMdd_HHmmss}.TXT")]
        DadosValidadeProdutosVendidos
    }
}
