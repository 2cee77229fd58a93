/*
 * Maps one CONFIGURACAO_WIZARD row, keyed by TIPO_APP, to two properties: AtualizaDados reads the
 * first row of a loaded DataSet into TipoApp and Configuracoes, and ObtemParametros hands both
 * back as SQL parameters for the base class to write.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configurações do assistente de configuração (tabela CONFIGURACAO_WIZARD): um texto por tipo de aplicativo.
    /// </summary>
    public class ConfiguracaoWizardNegocio : AbstractNegocio
    {
        public TipoAppEnum TipoApp { get; set; }

        public string Configuracoes { get; set; }

        public ConfiguracaoWizardNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "CONFIGURACAO_WIZARD";
            ChavePrimaria = "TIPO_APP";
        }

        public override void LimpaCampos()
        {
            // Only the text is cleared, so TipoApp keeps whatever value it held before.
            Configuracoes = string.Empty;
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            // TIPO_APP is stored as an integer and cast straight to the enum, so a number with no
            // matching member still gives an enum value instead of an error.
            TipoApp = (TipoAppEnum)Convert.ToInt32(linha["TIPO_APP"]);
            Configuracoes = linha["CONFIGURACOES"].ToString();
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[] { new SqlParameter("@TIPO_APP", (int)TipoApp), new SqlParameter("@CONFIGURACOES", Configuracoes) };
        }
    }
}
