using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TransacoesNegocio : AbstractNegocio
    {
        public TransacoesNegocio()
        {
        }

        public TransacoesNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public int CodBalanca { get; set; }

        public DateTime Data { get; set; }

        public int Transacoes { get; set; }

        public int Hora { get; set; }

        public void DefineFiltroDataHora(DateTime data, int hora)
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
