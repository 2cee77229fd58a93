/*
 * Gives each sync step a number. The controller sorts the steps by this number, so lower values
 * are imported first. Most values are ten apart, with 185 and 215 sitting between their neighbours
 * and no value at 70.
 */
namespace CargaRemota
{
    public enum OrdemDeSincronizacaoEnum : int
    {
        ImportaConfiguracaoMGV = 10,
        ImportaDepartamento = 20,
        ImportaParametrosBalanca = 30,
        ImportaMensagensPromocionais = 40,
        ImportaExclusaoMidias = 50,
        ImportaMidia = 60,
        ImportaCampoExtra1 = 80,
        ImportaCampoExtra2 = 90,
        ImportaCampoExtra3 = 100,
        ImportaCampoExtra4 = 110,
        ImportaInformacaoExtra = 120,
        ImportaConservacao = 130,
        ImportaFornecedor = 140,
        ImportaFracionador = 150,
        ImportaTaraPre = 160,
        ImportaInformacaoNutricional = 170,
        ImportaPercentualGlaciamento = 180,
        /// <summary>
        /// Coming just below ImportaItem, images are sent before the items.
        /// </summary>
        ImportaImagem = 185,
        ImportaItem = 190,
        ImportaPrecoPromocional = 200,
        ImportaTeclado = 210,
        ImportaTextoGenerico = 215,
        ImportaBalanca = 220,
        ImportaTransacoesComercializadas = 230,
        ImportaWizardGlobal = 240,
        ImportaOperador = 250
    }
}
