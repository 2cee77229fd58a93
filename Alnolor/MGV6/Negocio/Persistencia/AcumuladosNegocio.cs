using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class AcumuladosNegocio : AbstractNegocio
    {
        public AcumuladosNegocio()
        {
        }

        public AcumuladosNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public int CodBalanca { get; set; }

        public int CodItem { get; set; }

        public decimal Preco { get; set; }

        public decimal Quantidade { get; set; }

        public decimal Peso { get; set; }

        public int Transacoes { get; set; }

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
