using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ParametroBalancaNegocio : AbstractNegocio
    {
        public ParametroBalancaNegocio()
        {
        }

        public ParametroBalancaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public ParametroBalancaTO SelecionaPorCodigo(int codigo)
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
