/*
 * Importable entity kinds, numbered implicitly from Item (0) to TransacoesRastreaveis (4).
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EntidadeImportacaoEnum
    {
        Item,
        TarifasCentral,
        TarifasGrupoVenda,
        TransacoesBalancaRaw,
        TransacoesRastreaveis
    }
}
