using System;
using System.Data;
using System.IO;
using System.Linq;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Textos por número de tag do Traducao.XML da pasta de dados comum (colunas TAG, IDIOMA, TEXTO); sem o texto
    /// traduzido vale o padrão dado.
    /// </summary>
    public class TraducaoAlnolor
    {
        private static DataTable textos;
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
            return TraduzTagCache(tag, "Tag " + tag + ": {0}");
        }

        public static string TraduzTagCache(int tag, string padrao)
        {
            if (textos == null)
            {
                DataSet dados = new DataSet();
                string caminho = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), "Traducao.XML");
                if (File.Exists(caminho))
                    dados.ReadXml(caminho);
                textos = dados.Tables.Count > 0 ? dados.Tables[0] : new DataTable();
            }
            string idioma = ObtemInstancia().IdiomaPadrao.ToString();
            DataRow linha = textos.Columns.Contains("TAG") ? textos.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r["TAG"]) == tag.ToString() && Convert.ToString(r["IDIOMA"]) == idioma) : null;
            return linha == null ? padrao : Convert.ToString(linha["TEXTO"]);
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
