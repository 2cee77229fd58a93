/*
 * Numbers the exported entities. Each entity from 1 to 14 has two names with the same value: a
 * readable one and a TABELA_ one. So Item and TABELA_PLU compare equal, and ToString may return
 * either name. The values 15 to 24 have a single name each. DadosValidadeProdutosVendidos follows
 * implicitly as 25 and carries a file-name format in its Description.
 */
using System.ComponentModel;

namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EntidadeExportacaoEnum
    {
        Item = 1,
        TABELA_PLU = 1,
        InformacaoExtra = 2,
        TABELA_ITENS_ETIQUETA = 2,
        CampoExtra1 = 3,
        TABELA_CONF_ETIQUETA_1 = 3,
        CampoExtra2 = 4,
        TABELA_CONF_ETIQUETA_2 = 4,
        CampoExtra3 = 5,
        TABELA_CONF_ETIQUETA_3 = 5,
        CampoExtra4 = 6,
        TABELA_CONF_ETIQUETA_4 = 6,
        Fornecedor = 7,
        TABELA_FORMACAO_NOME = 7,
        Fracionador = 8,
        TABELA_FRACAO = 8,
        InformacaoNutricional = 9,
        TABELA_INFORMACAO_NUTRICIONAL = 9,
        Conservacao = 10,
        TABELA_CONSERVACAO = 10,
        Tara = 11,
        TABELA_TARA = 11,
        Teclado = 12,
        TABELA_TECLADO = 12,
        Midia = 13,
        TABELA_MIDIAS = 13,
        Imagem = 14,
        TABELA_IMAGENS = 14,
        /// <summary>
        /// Single-name values start here at 15.
        /// </summary>
        ArquivosGerais = 15,
        ConfiguracaoBalanca = 16,
        Configuracoes = 17,
        Departamento = 18,
        Etiqueta = 19,
        LojaCfg = 20,
        ModeloPecas = 21,
        NumeroCarga = 22,
        ValidadeDepto = 23,
        ValidadeProduto = 24,
        /// <summary>Nome do arquivo: {0} = data e hora da exportação.</summary>
        [Description("VALIDADE_PRODUTOS_VENDIDOS_{0:yyyyMMdd_HHmmss}.TXT")]
        DadosValidadeProdutosVendidos
    }
}
