/*
 * Looks up a scale model in TBTIPOBALANCA by TBA_CODIGO and exposes its name through
 * FTipoBalancaTO. LimpaCampos resets it to an empty TO.
 */
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Modelos de balança (TBTIPOBALANCA).
    /// </summary>
    public class TipoBalancaNegocio : AbstractNegocio
    {
        public TipoBalancaNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBTIPOBALANCA";
            ChavePrimaria = "TBA_CODIGO";
        }

        /// <summary>
        /// The setter is private, so only LimpaCampos and AtualizaDados replace this object.
        /// </summary>
        public TipoBalancaTO FTipoBalancaTO { get; private set; }

        public bool Localiza(int codigo, SqlTransaction transacao)
        {
            return Localiza("TBA_CODIGO", codigo);
        }

        public override void LimpaCampos()
        {
            FTipoBalancaTO = new TipoBalancaTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            // Only TBA_NOME is copied from the first row; the other columns are not kept.
            FTipoBalancaTO = new TipoBalancaTO { Nome = dados.Tables[0].Rows[0]["TBA_NOME"].ToString() };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
