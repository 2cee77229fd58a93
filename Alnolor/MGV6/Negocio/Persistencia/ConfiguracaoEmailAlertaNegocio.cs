using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ConfiguracaoEmailAlertaNegocio : AbstractNegocio
    {
        public ConfiguracaoEmailAlertaNegocio()
        {
        }

        public ConfiguracaoEmailAlertaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public EmailAlertaTO Entidade { get; set; }

        public DataSet SelecionaPorTipoDeComunicacao(EnumTipoEmailComunicao tipo)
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
