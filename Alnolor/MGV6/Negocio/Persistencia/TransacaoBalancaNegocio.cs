using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TransacaoBalancaNegocio : AbstractNegocio
    {
        public TransacaoBalancaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        /// <summary>Apaga as transações recebidas por FTP com mais de 30 dias.</summary>
        public void LimpaTransacoesBalancaFTP()
        {
            Executa("DELETE FROM TBTRANSACAOBALANCAFTP WHERE TBF_DATA < @LIMITE", new SqlParameter("@LIMITE", DateTime.Now.AddDays(-30)));
        }

        /// <summary>Apaga as transações das balanças da loja com mais de 90 dias.</summary>
        public void FazLimpezaPeriodica(int codigoLoja)
        {
            Executa("DELETE FROM TBTRANSACAOBALANCA WHERE TRB_DATA < @LIMITE", new SqlParameter("@LIMITE", DateTime.Now.AddDays(-90)));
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

        public TransacaoBalancaNegocio(short codigoLoja)
            : base(codigoLoja)
        {
        }

        public void TrataRecepcaoDadosBalancasFTP(int codigoBalanca, string pasta, bool formatoZip)
        {
            throw new NotImplementedException();
        }

        public List<TransacaoBalancaTO> RetornaTransacoesQueEstaoParaVencer()
        {
            throw new NotImplementedException();
        }

        public void MarcaTransacoesComoVencidas()
        {
            throw new NotImplementedException();
        }

        public List<TransacaoBalancaTO> RetornaTransacoesVencidasSemEnvioEmail()
        {
            throw new NotImplementedException();
        }

        public void MarcaFlagEmailEnviadoNasTransacoes()
        {
            throw new NotImplementedException();
        }
    }
}
