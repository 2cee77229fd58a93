using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class SobrecargaNegocio : AbstractNegocio
    {
        public SobrecargaNegocio()
        {
        }

        public SobrecargaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public int CodBalanca { get; set; }

        public DateTime Data { get; set; }

        public decimal Peso { get; set; }

        public void DefineFiltroDataBalanca(DateTime data)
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
