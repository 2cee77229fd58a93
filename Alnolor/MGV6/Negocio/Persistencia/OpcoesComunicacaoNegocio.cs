using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class OpcoesComunicacaoNegocio : AbstractNegocio
    {
        public OpcoesComunicacaoNegocio()
        {
        }

        public OpcoesComunicacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public void SalvaOpcoes(Dictionary<TipoDadoEnum, OpcoesComunicacaoEnum> opcoes, int codigoBalanca)
        {
            throw new NotImplementedException();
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
