/*
 * Nutrition-information standards numbered 0 to 2; ConfiguracaoAplicacaoTO stores one per store.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EnumPadraoInfoNutricional
    {
        Anvisa,
        Anvisa_RDC_359_Para_360,
        Anvisa_RDC_360
    }
}
