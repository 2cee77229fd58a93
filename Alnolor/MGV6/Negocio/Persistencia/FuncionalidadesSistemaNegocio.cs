using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Funcionalidades ligadas na loja: linhas de TBFUNCIONALIDADESISTEMA com FUN_ATIVA = 1.</summary>
    public class FuncionalidadesSistemaNegocio : AbstractNegocio
    {
        public FuncionalidadesSistemaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        /// <summary>Na loja das tabelas de gerenciamento.</summary>
        public static bool FuncionalidadeAtiva(FuncionalidadesSistemaEnum funcionalidade)
        {
            using (FuncionalidadesSistemaNegocio negocio = new FuncionalidadesSistemaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                return negocio.FuncionalidadeAtivaThsafe(funcionalidade);
        }

        public bool FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum funcionalidade)
        {
            lock (typeof(FuncionalidadesSistemaNegocio))
            {
                return Consulta("SELECT FUN_CODIGO FROM TBFUNCIONALIDADESISTEMA WHERE FUN_CODIGO = @codigo AND FUN_ATIVA = 1", new SqlParameter("@codigo", (int)funcionalidade)).Tables[0].Rows.Count > 0;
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
