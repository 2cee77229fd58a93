/*
 * Looks up one TBETIQUETALOJA row by ETL_CODIGO and returns it as an EtiquetaLojaTO held in a
 * private field. That field is set either by AtualizaDados from a loaded row or by LimpaCampos as
 * a blank label.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Etiquetas da loja (TBETIQUETALOJA).
    /// </summary>
    public class EtiquetaLojaNegocio : AbstractNegocio
    {
        private EtiquetaLojaTO etiqueta;

        public EtiquetaLojaNegocio()
        {
        }

        public EtiquetaLojaTO FEtiquetaLojaTO { get; set; }

        public EtiquetaLojaNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBETIQUETALOJA";
            ChavePrimaria = "ETL_CODIGO";
        }

        public EtiquetaLojaTO SelecionaEtiquetaLojaPorCodigo(int codigo)
        {
            // When nothing is found, the caller still gets an object with an empty description,
            // never null.
            if (!Localiza("ETL_CODIGO", codigo))
                LimpaCampos();
            return etiqueta;
        }

        public override void LimpaCampos()
        {
            etiqueta = new EtiquetaLojaTO { DescricaoEtiqueta = string.Empty };
        }

        public override void AtualizaDados(DataSet dados)
        {
            etiqueta = new EtiquetaLojaTO { DescricaoEtiqueta = dados.Tables[0].Rows[0]["ETL_DESCRICAO"].ToString(), CodigoEtiqueta = Convert.ToInt32(dados.Tables[0].Rows[0]["ETQ_CODIGO"]) };
            // FEtiquetaLojaTO is set only when a row loads, so after a miss it keeps the previous
            // label.
            FEtiquetaLojaTO = etiqueta;
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
