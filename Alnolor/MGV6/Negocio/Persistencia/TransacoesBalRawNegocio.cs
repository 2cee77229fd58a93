using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TransacoesBalRawNegocio : AbstractNegocio
    {
        public TransacoesBalRawNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBTRANSACAOBALRAW";
        }

        /// <summary>Apaga as transações brutas já enviadas com mais de 7 dias.</summary>
        public void LimpaTransacaoesBalancaRaw()
        {
            ApagaAnteriores("TBR_DATA", 7, "TBR_ENVIADA = 1");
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
