using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Configuração do sistema na central (tabela TBCONFIGURACAOSISTEMA).</summary>
    public class ConfiguracaoSistemaNegocio : AbstractNegocio
    {
        public ConfiguracaoSistemaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCONFIGURACAOSISTEMA";
        }

        public bool UtilizaCfgServidoresCentralizada { get; set; }

        public string IPControle { get; set; }

        public void CarregaConfiguracaoAtual()
        {
            LimpaCampos();
            AtualizaDados(Consulta("SELECT * FROM TBCONFIGURACAOSISTEMA"));
        }

        /// <summary>
        /// No modo central carrega em cfg a configuração da central; fora dele cfg fica nulo.
        /// Verdadeiro quando os servidores são configurados na central.
        /// </summary>
        public static bool VerificaControleCentralizado(ref ConfiguracaoSistemaNegocio cfg)
        {
            cfg = null;
            if (!InformacoesMGV.ModoCentral || InformacoesMGV.LojaCentral == null)
                return false;
            using (ConfiguracaoSistemaNegocio central = new ConfiguracaoSistemaNegocio(-1))
            {
                central.CarregaConfiguracaoAtual();
                cfg = central;
            }
            return cfg.UtilizaCfgServidoresCentralizada;
        }

        /// <summary>
        /// A mesma verificação, para quem recebe a configuração por out.
        /// </summary>
        public static bool VerificaControleCentralizado(out ConfiguracaoSistemaNegocio cfg, bool recarrega = true)
        {
            cfg = null;
            return VerificaControleCentralizado(ref cfg);
        }

        public override void LimpaCampos()
        {
            UtilizaCfgServidoresCentralizada = false;
            IPControle = string.Empty;
        }

        public override void AtualizaDados(DataSet dados)
        {
            if (dados.Tables[0].Rows.Count == 0)
                return;
            DataRow linha = dados.Tables[0].Rows[0];
            UtilizaCfgServidoresCentralizada = Convert.ToInt32(linha["CSI_UTILIZACFGSERVIDORESCENTRALIZADA"]) == 1;
            IPControle = Convert.ToString(linha["CSI_IPCONTROLE"]).Trim();
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }

        public string UnidadeMassa { get; set; }

        public string UnidadeMonetaria { get; set; }

        public EnumPadraoInfoNutricional PadraoDeInformacaoNutricional { get; set; }

        public bool UtilizaLegendaPersonalisadaPesoLiquido { get; set; }

        public string TextoLegendaPersonalizadaPesoLiquido { get; set; }

        public int PortaGerenciadorWeb { get; set; }

        public bool AtualizaIgPorta { get; set; }

        public string EnderecoIpGw_Balancas { get; set; }

        public bool AtualizaCfgMitManager { get; set; }

        public string EnderecoIpMitManager { get; set; }

        public int? PortaMitManager { get; set; }

        public string ChaveCriptoControle { get; set; }

        public bool AtualizaPortaTCPServer { get; set; }

        public int? PortaTCPServerBalanca { get; set; }
    }
}
