using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Configuração do monitor (e do IoT): o registro único de TBCONFIGURACAOMONITOR.</summary>
    public class ConfiguracaoMonitorNegocio : AbstractNegocio
    {
        public ConfiguracaoMonitorTO Entidade { get; private set; }

        public ConfiguracaoMonitorNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBCONFIGURACAOMONITOR";
            ChavePrimaria = "CMO_CODIGO";
        }

        /// <summary>Falso quando a loja não tem configuração.</summary>
        public bool CarregaConfiguracaoAtualMonitor(bool criaSeNaoExistir)
        {
            return Localiza("CMO_CODIGO", 1);
        }

        public override void LimpaCampos()
        {
            Entidade = new ConfiguracaoMonitorTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow r = dados.Tables[0].Rows[0];
            Entidade = new ConfiguracaoMonitorTO { Ativo = Convert.ToInt32(r["CMO_ATIVO"]) != 0, ComputadorResponsavelIoT = r["CMO_COMPUTADORRESPONSAVELIOT"] as string };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
