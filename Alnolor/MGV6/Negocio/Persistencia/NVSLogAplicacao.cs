using System;
using System.Data;
using System.Data.SqlClient;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Leitura do log da aplicação (TBLOGAPLICACAO).
    /// </summary>
    public class NVSLogAplicacao : AbstractNegocio
    {
        public NVSLogAplicacao(int codigoLoja) : base(codigoLoja)
        {
        }

        /// <summary>
        /// As linhas do filtro (SQL) dos últimos dias, da mais nova para a mais antiga.
        /// </summary>
        public DataTable ListaLogAplicacao(string filtro, int dias)
        {
            return Consulta("SELECT LAP_DATA, LAP_INFO FROM TBLOGAPLICACAO WHERE " + filtro + " AND LAP_DATA >= @DESDE ORDER BY LAP_DATA DESC", new SqlParameter("@DESDE", DateTime.Now.AddDays(-dias))).Tables[0];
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
