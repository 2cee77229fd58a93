using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class LimiteDadosNegocio : AbstractNegocio
    {
        public LimiteDadosNegocio()
        {
        }

        public LimiteDadosNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<AbstractTO> ConsultaPorTipoDadoECodTipoBalanca(TipoDadoEnum tipoDado, int codTipoBalanca)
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
