using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class FilaMsgIoTNegocio : AbstractNegocio
    {
        public FilaMsgIoTNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBFILAMSGIOT";
        }

        /// <summary>Apaga as mensagens IoT com mais de 7 dias.</summary>
        public void LimpaMensagensVelhas()
        {
            ApagaAnteriores("FMI_DATA", 7);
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
