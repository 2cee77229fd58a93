using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class MetodosBD : AbstractNegocio
    {
        public MetodosBD(int codigoLoja)
            : base(codigoLoja)
        {
        }

        /// <summary>Apaga os e-mails enviados com mais de 30 dias.</summary>
        public void LimpaFilaEmail()
        {
            Executa("DELETE FROM TBFILAEMAIL WHERE FEM_ENVIADO = 1 AND FEM_DATA < @LIMITE", new SqlParameter("@LIMITE", DateTime.Now.AddDays(-30)));
        }

        /// <summary>Apaga o log de mensagens TCP com mais de 7 dias.</summary>
        public void LimpaLogMsgTCP()
        {
            Executa("DELETE FROM TBLOGMSGTCP WHERE LMT_DATA < @LIMITE", new SqlParameter("@LIMITE", DateTime.Now.AddDays(-7)));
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
