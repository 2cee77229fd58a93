using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class PoliticaSegurancaNegocio : AbstractNegocio
    {
        public PoliticaSegurancaNegocio()
        {
        }

        public PoliticaSegurancaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public PoliticaSegurancaTO FPoliticaSegurancaTO { get; set; }

        public PoliticaSegurancaTO CarregaPoliticaSegurancaAtual()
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
