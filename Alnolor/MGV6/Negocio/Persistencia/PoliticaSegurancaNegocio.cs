using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Política de segurança (TBPOLITICASEGURANCA, um registro).
    /// </summary>
    public class PoliticaSegurancaNegocio : AbstractNegocio
    {
        public PoliticaSegurancaNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBPOLITICASEGURANCA";
            ChavePrimaria = "PSE_CODIGO";
        }

        public PoliticaSegurancaTO FPoliticaSegurancaTO { get; private set; }

        public PoliticaSegurancaTO CarregaPoliticaSegurancaAtual()
        {
            if (!Localiza("PSE_CODIGO", 1))
                LimpaCampos();
            return FPoliticaSegurancaTO;
        }

        public override void LimpaCampos()
        {
            FPoliticaSegurancaTO = new PoliticaSegurancaTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            FPoliticaSegurancaTO = new PoliticaSegurancaTO { AtivaCargaRemotaTCP = Convert.ToInt32(dados.Tables[0].Rows[0]["PSE_ATIVA_CARGA_REMOTA_TCP"]) == 1 };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
