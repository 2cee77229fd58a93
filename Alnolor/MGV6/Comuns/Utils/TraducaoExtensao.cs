namespace Alnolor.MGV6.Comuns.Utils
{
    public static class TraducaoExtensao
    {
        /// <summary>Texto da tag escrita como número; texto que não é número volta como está.</summary>
        public static string TraduzTagCache(this string tag)
        {
            int numero;
            return int.TryParse(tag, out numero) ? TraducaoAlnolor.TraduzTagCache(numero) : tag;
        }
    }
}
