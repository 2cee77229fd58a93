using System;
using System.Data;
using System.Data.SqlClient;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Idiomas do sistema (tabela TBIDIOMA; IDM_DEFAULT marca o idioma em uso).</summary>
    public class IdiomaNegocio : AbstractNegocio
    {
        public IdiomaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBIDIOMA";
            ChavePrimaria = "IDM_CODIGO";
        }

        /// <summary>Verdadeiro para usar o banco da central em vez do da loja.</summary>
        public bool UtilizaConexaoMatriz
        {
            set { NumeroUnidadeNegocio = value ? -1 : NumeroUnidadeNegocio; }
        }

        /// <summary>
        /// Torna padrão o idioma de código dado.
        /// </summary>
        public void DefineIdioma(string codigo)
        {
            Executa("UPDATE TBIDIOMA SET IDM_DEFAULT = CASE WHEN IDM_CODIGO = @CODIGO THEN 1 ELSE 0 END", new SqlParameter("@CODIGO", Convert.ToInt32(codigo)));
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
