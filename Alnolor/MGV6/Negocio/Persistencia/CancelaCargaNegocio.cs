/*
 * Answers whether a load-queue item has a cancellation request, and purges old requests. It keeps
 * no row state, so the overrides for clearing, loading and building parameters are empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class CancelaCargaNegocio : AbstractNegocio
    {
        public CancelaCargaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCANCELACARGA";
        }

        /// <summary>O pedido de cancelamento do item da fila dado; null quando não há.</summary>
        public CancelaCargaTO SelecionaPorCodigo(int codigoFila)
        {
            DataTable linhas = Consulta("SELECT CCA_CODIGO FROM TBCANCELACARGA WHERE FCO_CODIGO = @FILA", new SqlParameter("@FILA", codigoFila)).Tables[0];
            // The returned TO carries no column values; only null versus non-null matters, and
            // several requests for one item still give a single TO.
            return linhas.Rows.Count == 0 ? null : new CancelaCargaTO();
        }

        /// <summary>Apaga os pedidos de cancelamento com mais de 1 dia.</summary>
        public void Limpa()
        {
            ApagaAnteriores("CCA_DATA", 1);
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            // An empty array, since no fields are saved through the base.
            return new SqlParameter[0];
        }
    }
}
