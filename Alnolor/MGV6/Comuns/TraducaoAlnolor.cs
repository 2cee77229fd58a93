using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Textos por número de tag do Traducao.XML da pasta do programa (colunas TAG, IDIOMA, TEXTO): o do idioma
    /// instalado, senão o português, senão o padrão dado.
    /// </summary>
    public class TraducaoAlnolor
    {
        private static TraducaoAlnolor instancia;

        private readonly Traducao portugues = new Traducao { Idioma = 1 };

        private readonly Traducao idioma = new Traducao();

        public int IdiomaPadrao { get; set; } = 1;

        private TraducaoAlnolor()
        {
            string arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Traducao.XML");
            DataSet textos = new DataSet();
            if (File.Exists(arquivo))
                textos.ReadXml(arquivo);
            portugues.DataSetTextoIdioma = idioma.DataSetTextoIdioma = textos;
            idioma.Idioma = Funcoes.GetCodigoIdiomaInstalacao(Funcoes.GetLanguageMGV6());
        }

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
            return ObtemInstancia().PegaTexto(tag.ToString(), padrao);
        }

        public string TraduzTag(int tag)
        {
            return TraduzTagCache(tag);
        }

        public string PegaMensagem(int tag)
        {
            return TraduzTagCache(tag);
        }

        public string PegaTexto(string tag, string padrao)
        {
            return idioma.PegaTexto(tag, portugues.PegaTexto(tag, padrao));
        }

        /// <summary>
        /// Troca o texto de cada controle (e item de menu) cujo Tag é um número de tag.
        /// </summary>
        public void RealizaTraducao(Control controle)
        {
            int tag;
            if (controle.Tag != null && int.TryParse(controle.Tag.ToString(), out tag))
                controle.Text = PegaTexto(tag.ToString(), controle.Text);
            foreach (Control filho in controle.Controls)
                RealizaTraducao(filho);
        }

        /// <summary>
        /// O cabeçalho de cada coluna traz a tag do seu texto.
        /// </summary>
        public void TraduzDataGridView(DataGridView grade)
        {
            foreach (DataGridViewColumn coluna in grade.Columns)
                coluna.HeaderText = PegaTexto(coluna.HeaderText, coluna.HeaderText);
        }
    }
}
