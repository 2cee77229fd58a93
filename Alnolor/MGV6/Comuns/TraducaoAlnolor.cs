using System.Data;
using System.IO;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Textos das tags de tradução, lidos uma vez de Traducao.XML na pasta de dados comum.
    /// </summary>
    public class TraducaoAlnolor
    {
        private static TraducaoAlnolor instancia;
        private readonly Traducao traducao = new Traducao();

        private TraducaoAlnolor()
        {
            string arquivo = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), "Traducao.XML");
            traducao.DataSetTextoIdioma = new DataSet();
            if (File.Exists(arquivo))
                traducao.DataSetTextoIdioma.ReadXml(arquivo);
            traducao.Idioma = Funcoes.GetCodigoIdiomaInstalacao(Funcoes.GetLanguageMGV6());
        }

        public static TraducaoAlnolor ObtemInstancia()
        {
            if (instancia == null)
                instancia = new TraducaoAlnolor();
            return instancia;
        }

        public string TraduzTag(int tag)
        {
            return traducao.PegaTexto(tag.ToString(), tag.ToString());
        }

        public static string TraduzTagCache(int tag)
        {
            return ObtemInstancia().TraduzTag(tag);
        }

        public static string TraduzTagCache(int tag, string padrao)
        {
            return ObtemInstancia().traducao.PegaTexto(tag.ToString(), padrao);
        }
    }
}
