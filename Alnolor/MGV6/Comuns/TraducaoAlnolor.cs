namespace Alnolor.MGV6.Comuns
{
    /// <summary>Textos dos programas pelo número da tag; sem tabela de traduções carregada, o texto é a própria tag ou o padrão dado.</summary>
    public class TraducaoAlnolor
    {
        private static TraducaoAlnolor instancia;

        public int IdiomaPadrao { get; set; } = 1;

        public static TraducaoAlnolor ObtemInstancia()
        {
            if (instancia == null)
                instancia = new TraducaoAlnolor();
            return instancia;
        }

        public static string TraduzTagCache(int tag)
        {
            return TraduzTagCache(tag, tag.ToString());
        }

        public static string TraduzTagCache(int tag, string padrao)
        {
            return padrao;
        }

        public string TraduzTag(int tag)
        {
            return TraduzTagCache(tag);
        }

        public string PegaMensagem(int tag)
        {
            return TraduzTagCache(tag);
        }
    }
}
