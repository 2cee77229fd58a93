using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class FilaMailNegocio : AbstractNegocio
    {
        public FilaMailNegocio()
        {
        }

        public FilaMailNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public FilaMailTO Entidade { get; set; } = new FilaMailTO();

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
