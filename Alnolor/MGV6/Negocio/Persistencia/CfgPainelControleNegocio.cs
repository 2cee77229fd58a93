using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Configuração do painel de controle da loja: o registro único de TBCFGPAINELCONTROLE.</summary>
    public class CfgPainelControleNegocio : AbstractNegocio
    {
        public CfgPainelControleNegocioTO cfgPainelControleNegocioTO { get; set; }

        public CfgPainelControleNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBCFGPAINELCONTROLE";
            ChavePrimaria = "CPC_CODIGO";
        }

        public CfgPainelControleNegocioTO CarregaConfiguracaoAtual()
        {
            if (!Localiza("CPC_CODIGO", 1))
                Novo();
            return cfgPainelControleNegocioTO;
        }

        public override void LimpaCampos()
        {
            cfgPainelControleNegocioTO = new CfgPainelControleNegocioTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow r = dados.Tables[0].Rows[0];
            cfgPainelControleNegocioTO = new CfgPainelControleNegocioTO
            {
                EndIpComGerencWeb = r["CPC_ENDIPCOMGERENCWEB"] as string,
                PortaComBalEth = Convert.ToInt32(r["CPC_PORTACOMBALETH"])
            };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new[]
            {
                new SqlParameter("@CPC_CODIGO", 1),
                new SqlParameter("@CPC_ENDIPCOMGERENCWEB", (object)cfgPainelControleNegocioTO.EndIpComGerencWeb ?? DBNull.Value) { SqlDbType = SqlDbType.NVarChar },
                new SqlParameter("@CPC_PORTACOMBALETH", cfgPainelControleNegocioTO.PortaComBalEth)
            };
        }
    }
}
