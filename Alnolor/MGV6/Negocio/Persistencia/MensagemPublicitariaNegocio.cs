using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class MensagemPublicitariaNegocio : AbstractNegocio
    {
        public MensagemPublicitariaNegocio()
        {
        }

        public MensagemPublicitariaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public int Codigo { get; set; }

        public MensagemPublicitariaTO MensagemPublicitaria { get; set; }

        public IEnumerable<MensagemLinhaTO> ListaLinha { get; set; }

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
