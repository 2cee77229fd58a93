using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ConsultaEstadoBalancaNegocio : AbstractNegocio
    {
        public ConsultaEstadoBalancaNegocio()
        {
        }

        public ConsultaEstadoBalancaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public void ConsultaDetalhesBalanca(List<int> balancas, string origem)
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
