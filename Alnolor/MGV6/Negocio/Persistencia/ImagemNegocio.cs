/*
 * Loads the images linked to a scale and writes label images to a pipe-separated export file.
 * ConsultaImagensAssociadasBalanca takes a key into Consultas rather than SQL text, so an unknown
 * key throws KeyNotFoundException before any query runs. The export joins each entry's byte blocks
 * back together, for example the list that EditaImagemParaTransmissao returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ImagemNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public ImagemNegocio()
        {
        }

        public ImagemNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        /// <summary>Consultas nomeadas: as imagens associadas à balança.</summary>
        private static readonly Dictionary<string, string> Consultas = new Dictionary<string, string>
        {
            { "selecionarImagensAssociadasTX", "SELECT I.IMG_CODIGO, I.IMG_DESCRICAO, I.IMG_POSICIONAMENTO, I.IMG_ARQUIVO FROM TBIMAGEM I INNER JOIN TBSUPERVISAOBALIMAGEM B ON B.IMG_CODIGO = I.IMG_CODIGO WHERE B.BAL_CODIGO = @BAL_CODIGO ORDER BY 1" }
        };

        public List<AbstractTO> ConsultaImagensAssociadasBalanca(int codigoBalanca, string sql)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // Columns are read by position in SELECT order: code, description, positioning (an
            // integer cast to the enum) and file. No linked rows gives an empty list.
            foreach (DataRow linha in Consulta(Consultas[sql], new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new ImagemTO { Codigo = Convert.ToString(linha[0]), Descricao = Convert.ToString(linha[1]), Posicionamento = (PosicionamentoImagemEnum)Convert.ToInt32(linha[2]), Arquivo = Convert.ToString(linha[3]) });
            return lista;
        }

        /// <summary>
        /// Cast&lt;ImagemEtiquetaTO&gt; throws InvalidCastException if any entry is another TO
        /// type. The blocks are concatenated before base 64 encoding, so the 1024-byte split does
        /// not show in the file.
        /// </summary>
        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            // Uma linha por imagem de etiqueta: imagem|etiqueta|posicionamento|x|y|largura|altura|dados em base 64.
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<ImagemEtiquetaTO>().Select(i => string.Join("|", i.ImagemCodigo, i.EtiquetaCodigo, (int)i.TipoImagem, i.PosX, i.PosY, i.Largura, i.Altura,
                Convert.ToBase64String(i.DadosTransmissao.SelectMany(b => b).ToArray()))));
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
