using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ContaEmailNegocio : AbstractNegocio
    {
        public ContaEmailNegocio()
        {
        }

        public ContaEmailNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public string ServidorEmail { get; set; }

        public int PortaSMTP { get; set; }

        public string ContaUsuario { get; set; }

        public string SenhaUsuario { get; set; }

        public string Dominio { get; set; }

        public bool Autenticacao { get; set; }

        public bool SSL { get; set; }

        public bool CredenciaisUsuario { get; set; }

        public string EmailRemetente { get; set; }

        public string EmailDestinatario { get; set; }

        public bool NotificaEntrega { get; set; }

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
