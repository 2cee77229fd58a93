using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ConfComunicacaoBalancaNegocio : AbstractNegocio
    {
        public ConfComunicacaoBalancaNegocio()
        {
        }

        public ConfComunicacaoBalancaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public string Codigo { get; set; }

        public int CodigoBalanca { get; set; }

        public EstadoComunicacaoBalancaEnum CodigoEstadoBalanca { get; set; }

        public int NumeroTentativas { get; set; }

        public int PercentualProgresso { get; set; }

        public List<ConfComunicacaoBalancaNegocio> ConsultaConfComunicacaoBalanca(ConfiguracaoComunicacaoTO configuracao)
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
