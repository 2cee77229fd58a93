/*
 * Keeps the store's system configuration in the object's own properties, backed by the
 * TBCONFIGURACAOSISTEMA row with CSI_CODIGO 1. CarregaConfiguracaoAtual fills the properties
 * through the base Localiza and calls Novo when that row is missing. AtualizaDados maps a row into
 * the properties and LimpaCampos sets defaults. ObtemParametros turns the properties back into
 * parameters, always keyed to code 1. The static helpers create short-lived instances: one loads
 * the central configuration (store -1) in central mode, the other reads the global sync flag for
 * the code CodigoLojaOuMatriz returns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Configuração do sistema da loja: o registro único de TBCONFIGURACAOSISTEMA.</summary>
    public class ConfiguracaoSistemaNegocio : AbstractNegocio
    {
        public bool UtilizaCfgServidoresCentralizada { get; set; }
        public string IPGerenciadorWeb { get; set; }
        public int PortaGerenciadorWeb { get; set; }
        public string IdiomaWindows { get; set; }
        public bool SincronizacaoGlobalHabilitada { get; set; }
        public string EnderecoWSGlobal { get; set; }
        public int PortaContingencia { get; set; }
        public EnumProtocolo TipoProtocoloContingencia { get; set; }
        public string PalavraChaveContingencia { get; set; }
        public string IPControle { get; set; }

        /// <summary>
        /// Tabela and ChavePrimaria tell the base class which table and key Localiza uses.
        /// </summary>
        public ConfiguracaoSistemaNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBCONFIGURACAOSISTEMA";
            ChavePrimaria = "CSI_CODIGO";
        }

        public void CarregaConfiguracaoAtual()
        {
            // Looks up key 1 and calls Novo when it is absent. The connection is closed in both
            // cases before returning.
            if (!Localiza("CSI_CODIGO", 1))
                Novo();
            FinalizaConexao();
        }

        /// <summary>
        /// No modo central carrega em cfg a configuração da central; fora dele cfg fica nulo.
        /// Verdadeiro quando os servidores são configurados na central.
        /// </summary>
        public static bool VerificaControleCentralizado(ref ConfiguracaoSistemaNegocio cfg)
        {
            // cfg is cleared first, so a caller outside central mode, or with no central store,
            // gets null together with false.
            cfg = null;
            if (!InformacoesMGV.ModoCentral || InformacoesMGV.LojaCentral == null)
                return false;
            // Store code -1 selects the central's configuration.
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
            // cfg must be assigned before it can be passed by ref to the other overload, which
            // sets it again.
            cfg = null;
            return VerificaControleCentralizado(ref cfg);
        }

        public static bool SincronizacaoGlobalAtiva()
        {
            // The instance is loaded, its flag read and the instance disposed when the method
            // returns.
            using (ConfiguracaoSistemaNegocio configuracao = new ConfiguracaoSistemaNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
            {
                configuracao.CarregaConfiguracaoAtual();
                return configuracao.SincronizacaoGlobalHabilitada;
            }
        }

        public override void LimpaCampos()
        {
            // Defaults are web manager port 9000, WS port 9300, WS timeout 1 minute and Tcp for
            // the WS protocol. The contingency port and protocol default to 0, and
            // DateTime.MinValue marks that no global WS verification has been done.
            UtilizaCfgServidoresCentralizada = false;
            IPGerenciadorWeb = string.Empty;
            PortaGerenciadorWeb = 9000;
            IdiomaWindows = string.Empty;
            SincronizacaoGlobalHabilitada = false;
            EnderecoWSGlobal = string.Empty;
            PortaContingencia = 0;
            TipoProtocoloContingencia = 0;
            PalavraChaveContingencia = string.Empty;
            IPControle = string.Empty;
            IPCargaRemota = string.Empty;
            PortaWS = 9300;
            TimeOutWS = 1;
            PalavraChaveWS = string.Empty;
            TipoProtocoloWS = EnumProtocolo.Tcp;
            DataUltimaVerificaoWSGlobal = DateTime.MinValue;
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow r = dados.Tables[0].Rows[0];
            // These flags read as true for any non-zero value. Convert.ToInt32 throws on NULL,
            // while Convert.ToString turns NULL into an empty string.
            UtilizaCfgServidoresCentralizada = Convert.ToInt32(r["CSI_UTILIZACFGSERVIDORESCENTRALIZADA"]) != 0;
            IPGerenciadorWeb = Convert.ToString(r["CSI_IPGERENCIADORWEB"]);
            PortaGerenciadorWeb = Convert.ToInt32(r["CSI_PORTAGERENCIADORWEB"]);
            IdiomaWindows = Convert.ToString(r["CSI_IDIOMAWINDOWS"]);
            SincronizacaoGlobalHabilitada = Convert.ToInt32(r["CSI_SINCRONIZACAOGLOBALATIVA"]) != 0;
            EnderecoWSGlobal = Convert.ToString(r["CSI_ENDERECOWSGLOBAL"]);
            PortaContingencia = Convert.ToInt32(r["CSI_PORTACONTINGENCIA"]);
            TipoProtocoloContingencia = (EnumProtocolo)Convert.ToInt32(r["CSI_TIPOPROTOCOLOCONTINGENCIA"]);
            PalavraChaveContingencia = Convert.ToString(r["CSI_PALAVRACHAVECONTINGENCIA"]);
            IPControle = Convert.ToString(r["CSI_IPCONTROLE"]).Trim();
            // The later columns go through the base helpers Texto and Inteiro. IPCargaRemota falls
            // back to an empty string when Texto gives null, but PalavraChaveWS keeps whatever
            // Texto returns.
            IPCargaRemota = Texto(r, "CSI_IPCARGAREMOTA") ?? "";
            PortaWS = Inteiro(r, "CSI_PORTAWS");
            TimeOutWS = Inteiro(r, "CSI_TIMEOUTWS");
            PalavraChaveWS = Texto(r, "CSI_PALAVRACHAVEWS");
            TipoProtocoloWS = (EnumProtocolo)Inteiro(r, "CSI_TIPOPROTOCOLOWS");
            // A NULL date becomes DateTime.MinValue, the same marker LimpaCampos uses.
            // ObtemParametros sends that marker back as null, so an unset date stays NULL across a
            // load and save.
            DataUltimaVerificaoWSGlobal = r["CSI_DATAULTIMAVERIFICACAOWSGLOBAL"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(r["CSI_DATAULTIMAVERIFICACAOWSGLOBAL"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            // CSI_CODIGO is always 1, so saving always targets the single record. The first text
            // fields send null as an empty string, while IPCargaRemota, PalavraChaveWS and the
            // date go through Parametro.
            return new[]
            {
                new SqlParameter("@CSI_CODIGO", 1),
                new SqlParameter("@CSI_UTILIZACFGSERVIDORESCENTRALIZADA", UtilizaCfgServidoresCentralizada ? 1 : 0),
                new SqlParameter("@CSI_IPGERENCIADORWEB", IPGerenciadorWeb ?? string.Empty),
                new SqlParameter("@CSI_PORTAGERENCIADORWEB", PortaGerenciadorWeb),
                new SqlParameter("@CSI_IDIOMAWINDOWS", IdiomaWindows ?? string.Empty),
                new SqlParameter("@CSI_SINCRONIZACAOGLOBALATIVA", SincronizacaoGlobalHabilitada ? 1 : 0),
                new SqlParameter("@CSI_ENDERECOWSGLOBAL", EnderecoWSGlobal ?? string.Empty),
                new SqlParameter("@CSI_PORTACONTINGENCIA", PortaContingencia),
                new SqlParameter("@CSI_TIPOPROTOCOLOCONTINGENCIA", (int)TipoProtocoloContingencia),
                new SqlParameter("@CSI_PALAVRACHAVECONTINGENCIA", PalavraChaveContingencia ?? string.Empty),
                new SqlParameter("@CSI_IPCONTROLE", IPControle ?? string.Empty),
                Parametro("@CSI_IPCARGAREMOTA", IPCargaRemota),
                new SqlParameter("@CSI_PORTAWS", PortaWS),
                new SqlParameter("@CSI_TIMEOUTWS", TimeOutWS),
                Parametro("@CSI_PALAVRACHAVEWS", PalavraChaveWS),
                new SqlParameter("@CSI_TIPOPROTOCOLOWS", (int)TipoProtocoloWS),
                Parametro("@CSI_DATAULTIMAVERIFICACAOWSGLOBAL", DataUltimaVerificaoWSGlobal == DateTime.MinValue ? (object)null : DataUltimaVerificaoWSGlobal)
            };
        }

        public string UnidadeMassa { get; set; }

        public string UnidadeMonetaria { get; set; }

        public EnumPadraoInfoNutricional PadraoDeInformacaoNutricional { get; set; }

        public bool UtilizaLegendaPersonalisadaPesoLiquido { get; set; }

        public string TextoLegendaPersonalizadaPesoLiquido { get; set; }

        public bool AtualizaIgPorta { get; set; }

        public string EnderecoIpGw_Balancas { get; set; }

        public bool AtualizaCfgMitManager { get; set; }

        public string EnderecoIpMitManager { get; set; }

        public int? PortaMitManager { get; set; }

        public string ChaveCriptoControle { get; set; }

        public bool AtualizaPortaTCPServer { get; set; }

        public int? PortaTCPServerBalanca { get; set; }

        public string IPCargaRemota { get; set; }

        public int PortaWS { get; set; }

        /// <summary>Minutos.</summary>
        public int TimeOutWS { get; set; }

        public string PalavraChaveWS { get; set; }

        public EnumProtocolo TipoProtocoloWS { get; set; }

        /// <summary>
        /// DateTime.MinValue means no global WS verification has been done yet, and it is stored as
        /// NULL.
        /// </summary>
        public DateTime DataUltimaVerificaoWSGlobal { get; set; }
    }
}
