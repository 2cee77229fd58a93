using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Funcionalidades licenciadas (tabela FUNCIONALIDADE_SISTEMA: FUNCIONALIDADE = nome do valor de
    /// FuncionalidadesSistemaEnum, ATIVA 0/1); sem linha a funcionalidade está desligada.
    /// </summary>
    public class FuncionalidadesSistemaNegocio : AbstractNegocio
    {
        public FuncionalidadesSistemaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public static bool FuncionalidadeAtiva(FuncionalidadesSistemaEnum funcionalidade)
        {
            using (FuncionalidadesSistemaNegocio negocio = new FuncionalidadesSistemaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                return negocio.FuncionalidadeAtivaThsafe(funcionalidade);
        }

        public bool FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum funcionalidade)
        {
            DataRow linha = ConsultaLinha("SELECT ATIVA FROM FUNCIONALIDADE_SISTEMA WHERE FUNCIONALIDADE = @FUNCIONALIDADE", new SqlParameter("@FUNCIONALIDADE", funcionalidade.ToString()));
            return linha != null && Flag(linha, "ATIVA");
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
