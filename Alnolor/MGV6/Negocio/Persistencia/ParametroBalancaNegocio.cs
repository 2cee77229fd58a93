/*
 * Looks up one scale parameter by its integer code in TBPARAMETROBALANCA and returns its code, as
 * text, along with its description.
 */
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
            DataRow linha = ConsultaLinha("SELECT PBA_CODIGO, PBA_DESCRICAO FROM TBPARAMETROBALANCA WHERE PBA_CODIGO = @PBA_CODIGO", new SqlParameter("@PBA_CODIGO", codigo));
            // A null row from ConsultaLinha yields null rather than an empty TO, so callers test
            // the result. Both columns pass through Convert.ToString.
            return linha == null ? null : new ParametroBalancaTO { Codigo = Convert.ToString(linha[0]), Descricao = Convert.ToString(linha[1]) };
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
