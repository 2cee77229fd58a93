/*
 * Reads a label image file from disk and splits it into 1024-byte blocks for transmission. It
 * reports the bitmap's width and height through out parameters. The database overrides are empty,
 * so the class stores nothing of its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ImagemEtiquetaNegocio : AbstractNegocio
    {
        public ImagemEtiquetaNegocio()
        {
        }

        public ImagemEtiquetaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<byte[]> EditaImagemParaTransmissao(ImagemTO imagem, EtiquetaTO etiqueta, out int largura, out int altura)
        {
            // O arquivo da imagem (caminho absoluto ou relativo à pasta de dados comum) vai em blocos de 1024 bytes; largura e
            // altura vêm do cabeçalho quando é um bitmap (BMP), senão ficam 0.
            string arquivo = System.IO.Path.Combine(Alnolor.Componentes.InfoProduto.AreaSalvacaoDadosComum(), imagem.Arquivo);
            byte[] dados = System.IO.File.ReadAllBytes(arquivo);
            // Requires at least 26 bytes so that both header reads stay in range. A shorter file,
            // or one that does not start with BM, reports a size of 0 by 0.
            bool bitmap = dados.Length >= 26 && dados[0] == 'B' && dados[1] == 'M';
            largura = bitmap ? BitConverter.ToInt32(dados, 18) : 0;
            // Takes the absolute value because a BMP header stores a negative height for images
            // whose rows run top-down.
            altura = bitmap ? Math.Abs(BitConverter.ToInt32(dados, 22)) : 0;
            List<byte[]> blocos = new List<byte[]>();
            for (int inicio = 0; inicio < dados.Length; inicio += 1024)
            {
                // The last block is shorter than the others. A 2500-byte file gives blocks of
                // 1024, 1024 and 452 bytes, and an empty file gives an empty list.
                byte[] bloco = new byte[Math.Min(1024, dados.Length - inicio)];
                Array.Copy(dados, inicio, bloco, 0, bloco.Length);
                blocos.Add(bloco);
            }
            return blocos;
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
