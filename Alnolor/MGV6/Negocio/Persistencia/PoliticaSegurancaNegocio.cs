using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using System.Collections.Generic;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Política de segurança: o registro único de TBPOLITICASEGURANCA.</summary>
    public class PoliticaSegurancaNegocio : AbstractNegocio
    {
        public PoliticaSegurancaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public PoliticaSegurancaTO CarregaPoliticaSegurancaAtual()
        {
            DataTable linhas = Consulta("SELECT * FROM TBPOLITICASEGURANCA WHERE PSE_CODIGO = 1").Tables[0];
            FPoliticaSegurancaTO = new PoliticaSegurancaTO();
            if (linhas.Rows.Count > 0)
            {
                FPoliticaSegurancaTO.AlgoritimoCriptografia = (TipoCriptografiaEnum)Convert.ToInt32(linhas.Rows[0]["PSE_ALGORITIMOCRIPTOGRAFIA"]);
                FPoliticaSegurancaTO.AtivaCargaRemotaTCP = Convert.ToInt32(linhas.Rows[0]["PSE_ATIVA_CARGA_REMOTA_TCP"]) == 1;
            }
            return FPoliticaSegurancaTO;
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

        public PoliticaSegurancaNegocio()
        {
        }

        public PoliticaSegurancaTO FPoliticaSegurancaTO { get; set; }
    }
}
