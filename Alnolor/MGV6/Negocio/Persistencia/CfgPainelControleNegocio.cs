/*
 * Loads and saves the single control-panel configuration. CarregaConfiguracaoAtual resets with
 * LimpaCampos, fills the existing TO from the first row with AtualizaDados and clears
 * NovoRegistro. ObtemParametros maps the TO back, using codigo as the key. The TO must exist
 * before AtualizaDados runs, because it writes into it instead of creating one.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Configuração do painel de controle da loja (tabela TBCFGPAINELCONTROLE, um registro).</summary>
    public class CfgPainelControleNegocio : AbstractNegocio
    {
        public CfgPainelControleNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCFGPAINELCONTROLE";
            ChavePrimaria = "CPC_CODIGO";
        }

        public CfgPainelControleNegocioTO cfgPainelControleNegocioTO { get; set; }

        /// <summary>
        /// Key for ObtemParametros. LimpaCampos sets it to 1, so a configuration saved from an
        /// empty table gets code 1.
        /// </summary>
        private int codigo;

        /// <summary>
        /// Carrega o registro da configuração; sem ele, uma configuração nova e vazia.
        /// </summary>
        public CfgPainelControleNegocioTO CarregaConfiguracaoAtual()
        {
            // Must come before AtualizaDados, which writes into the TO created here; any field not
            // read from the row keeps these defaults.
            LimpaCampos();
            NovoRegistro = true;
            DataSet dados = Consulta("SELECT * FROM TBCFGPAINELCONTROLE ORDER BY CPC_CODIGO");
            if (dados.Tables[0].Rows.Count > 0)
            {
                AtualizaDados(dados);
                NovoRegistro = false;
            }
            return cfgPainelControleNegocioTO;
        }

        public override void LimpaCampos()
        {
            codigo = 1;
            cfgPainelControleNegocioTO = new CfgPainelControleNegocioTO { EndIpControle = string.Empty, VersaoGerenciadorRede = string.Empty };
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            codigo = Convert.ToInt32(linha["CPC_CODIGO"]);
            cfgPainelControleNegocioTO.EndIpControle = Convert.ToString(linha["CPC_ENDIPCONTROLE"]).Trim();
            // Only a value of exactly 1 counts as true.
            cfgPainelControleNegocioTO.UtilizaGerencRede = Convert.ToInt32(linha["CPC_UTILIZAGERENCREDE"]) == 1;
            cfgPainelControleNegocioTO.PortaSerialGerencRede = Convert.ToInt32(linha["CPC_PORTASERIALGERENCREDE"]);
            cfgPainelControleNegocioTO.VersaoGerenciadorRede = Convert.ToString(linha["CPC_VERSAOGERENCIADORREDE"]);
            // The as-cast gives null for a NULL column; ObtemParametros sends that null back as
            // DBNull.
            cfgPainelControleNegocioTO.EndIpComGerencWeb = linha["CPC_ENDIPCOMGERENCWEB"] as string;
            cfgPainelControleNegocioTO.PortaComBalEth = Convert.ToInt32(linha["CPC_PORTACOMBALETH"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            // Null texts go as empty strings, except EndIpComGerencWeb, which goes as NULL. Its
            // SqlDbType is set explicitly because a DBNull value carries no type.
            return new SqlParameter[]
            {
                new SqlParameter("@CPC_CODIGO", codigo),
                new SqlParameter("@CPC_ENDIPCONTROLE", cfgPainelControleNegocioTO.EndIpControle ?? string.Empty),
                new SqlParameter("@CPC_UTILIZAGERENCREDE", cfgPainelControleNegocioTO.UtilizaGerencRede ? 1 : 0),
                new SqlParameter("@CPC_PORTASERIALGERENCREDE", cfgPainelControleNegocioTO.PortaSerialGerencRede),
                new SqlParameter("@CPC_VERSAOGERENCIADORREDE", cfgPainelControleNegocioTO.VersaoGerenciadorRede ?? string.Empty),
                new SqlParameter("@CPC_ENDIPCOMGERENCWEB", (object)cfgPainelControleNegocioTO.EndIpComGerencWeb ?? DBNull.Value) { SqlDbType = SqlDbType.NVarChar },
                new SqlParameter("@CPC_PORTACOMBALETH", cfgPainelControleNegocioTO.PortaComBalEth)
            };
        }
    }
}
