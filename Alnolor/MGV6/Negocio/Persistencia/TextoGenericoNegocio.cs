using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TextoGenericoNegocio : AbstractNegocio
    {
        public TextoGenericoNegocio()
        {
        }

        public TextoGenericoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public int Codigo { get; set; }

        public DateTime Data { get; set; }

        public string TextoGenerico { get; set; }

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
