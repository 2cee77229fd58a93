using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class FuncionalidadesSistemaNegocio : AbstractNegocio
    {
        public FuncionalidadesSistemaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBFUNCIONALIDADESISTEMA";
        }

        /// <summary>Verdadeiro quando a funcionalidade está liberada e ativa na tabela de funcionalidades.</summary>
        public bool FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum funcionalidade)
        {
            DataSet dados = Consulta("SELECT FUS_ATIVA FROM TBFUNCIONALIDADESISTEMA WHERE FUS_CODIGO = @CODIGO", new SqlParameter("@CODIGO", (int)funcionalidade));
            return dados.Tables[0].Rows.Count > 0 && Convert.ToInt32(dados.Tables[0].Rows[0]["FUS_ATIVA"]) == 1;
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

        /// <summary>FuncionalidadeAtivaThsafe no banco das tabelas de gerenciamento.</summary>
        public static bool FuncionalidadeAtiva(FuncionalidadesSistemaEnum funcionalidade)
        {
            using (FuncionalidadesSistemaNegocio negocio = new FuncionalidadesSistemaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                return negocio.FuncionalidadeAtivaThsafe(funcionalidade);
        }
    }
}
