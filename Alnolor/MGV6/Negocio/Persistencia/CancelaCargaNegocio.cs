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

        public CancelaCargaTO SelecionaPorCodigo(int codigo)
        {
            throw new NotImplementedException();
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
            return new SqlParameter[0];
        }
    }
}
