using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Funcionalidades adquiridas (TBFUNCIONALIDADE): ativa quando o registro dela tem FUN_ATIVA = 1.
    /// </summary>
    public class FuncionalidadesSistemaNegocio : AbstractNegocio
    {
        public FuncionalidadesSistemaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public bool FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum funcionalidade)
        {
            lock (this)
            {
                DataTable dados = Consulta("SELECT FUN_ATIVA FROM TBFUNCIONALIDADE WHERE FUN_CODIGO = @FUN_CODIGO", new SqlParameter("@FUN_CODIGO", (int)funcionalidade)).Tables[0];
                return dados.Rows.Count > 0 && Convert.ToInt32(dados.Rows[0][0]) == 1;
            }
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
