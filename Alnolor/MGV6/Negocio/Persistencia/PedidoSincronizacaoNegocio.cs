using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class PedidoSincronizacaoNegocio : AbstractNegocio
    {
        public PedidoSincronizacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBPEDIDOSINCRONIZACAO";
        }

        /// <summary>Apaga os pedidos de sincronização com mais de 30 dias.</summary>
        public void Limpa()
        {
            ApagaAnteriores("PSI_DATA", 30);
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
