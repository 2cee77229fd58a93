using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class EstadoImportacaoNegocio : AbstractNegocio
    {
        public EstadoImportacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBESTADOIMPORTACAO";
        }

        /// <summary>Apaga os estados de importação com mais de 30 dias.</summary>
        public void LimpaRegistros()
        {
            ApagaAnteriores("EIM_DATA", 30);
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
