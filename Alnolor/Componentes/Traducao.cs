/*
 * Looks up a translated text by tag and the current Idioma in the first table of
 * DataSetTextoIdioma, falling back to the given default.
 */
using System.Data;

namespace Alnolor.Componentes
{
    /// <summary>
    /// Textos traduzidos lidos de Traducao.XML: uma tabela com as colunas TAG, IDIOMA e TEXTO.
    /// </summary>
    public class Traducao
    {
        public DataSet DataSetTextoIdioma { get; set; }

        public int Idioma { get; set; }

        public string PegaTexto(string tag, string padrao)
        {
            if (DataSetTextoIdioma == null || DataSetTextoIdioma.Tables.Count == 0)
                return padrao;
            DataTable tabela = DataSetTextoIdioma.Tables[0];
            // A table lacking any of the three columns yields the default instead of throwing.
            if (!tabela.Columns.Contains("TAG") || !tabela.Columns.Contains("IDIOMA") || !tabela.Columns.Contains("TEXTO"))
                return padrao;
            foreach (DataRow linha in tabela.Rows)
            {
                // The first matching row wins; Idioma is compared through its decimal text, so 1
                // matches an IDIOMA cell "1" but not "01".
                if (linha["TAG"].ToString() == tag && linha["IDIOMA"].ToString() == Idioma.ToString())
                    return linha["TEXTO"].ToString();
            }
            return padrao;
        }
    }
}
