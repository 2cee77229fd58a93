using System;
using System.Data;
using System.IO;
using System.Linq;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Textos por número de tag do Traducao.XML da pasta de dados comum (colunas TAG, IDIOMA, TEXTO; idioma 1).
    /// </summary>
    public class TraducaoAlnolor
    {
        private static DataTable textos;

        public static string TraduzTagCache(int tag)
        {
            if (textos == null)
            {
                DataSet dados = new DataSet();
                string caminho = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), "Traducao.XML");
                if (File.Exists(caminho))
                    dados.ReadXml(caminho);
                textos = dados.Tables.Count > 0 ? dados.Tables[0] : new DataTable();
            }
            DataRow linha = textos.Columns.Contains("TAG") ? textos.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r["TAG"]) == tag.ToString() && Convert.ToString(r["IDIOMA"]) == "1") : null;
            return linha == null ? "Tag " + tag + ": {0}" : Convert.ToString(linha["TEXTO"]);
        }
    }
}
