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
            throw new NotImplementedException();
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
