/*
 * Reads a store's alert e-mail settings for one communication type. SelecionaPorTipoDeComunicacao
 * returns the raw rows, and AtualizaDados maps the first row into Entidade, starting from a blank
 * EmailAlertaTO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>E-mails de alerta da loja por tipo de comunicação (TBCONFIGURACAOEMAILALERTA).</summary>
    public class ConfiguracaoEmailAlertaNegocio : AbstractNegocio
    {
        public ConfiguracaoEmailAlertaNegocio()
        {
        }

        public ConfiguracaoEmailAlertaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public EmailAlertaTO Entidade { get; set; }

        /// <summary>
        /// Returns every row for the type, but AtualizaDados uses only the first.
        /// </summary>
        public DataSet SelecionaPorTipoDeComunicacao(EnumTipoEmailComunicao tipo)
        {
            return Consulta("SELECT * FROM TBCONFIGURACAOEMAILALERTA WHERE CEA_TIPOCOMUNICACAO = @tipo", new SqlParameter("@tipo", (int)tipo));
        }

        public override void LimpaCampos()
        {
            Entidade = new EmailAlertaTO();
        }

        /// <summary>Sem configuração, um alerta de tipo 0 (nenhum e-mail).</summary>
        public override void AtualizaDados(DataSet dados)
        {
            // LimpaCampos runs first, so an empty result leaves a fresh EmailAlertaTO instead of
            // values from an earlier load.
            LimpaCampos();
            if (dados.Tables[0].Rows.Count == 0)
                return;
            DataRow linha = dados.Tables[0].Rows[0];
            Entidade.TipoEmailAlerta = Convert.ToInt32(linha["CEA_TIPOEMAILALERTA"]);
            Entidade.CodContaEmail = Convert.ToInt32(linha["CEM_CODIGO"]);
            Entidade.Assunto = Convert.ToString(linha["CEA_ASSUNTO"]);
            Entidade.Mensagem = Convert.ToString(linha["CEA_MENSAGEM"]);
            // These flags are true only when stored as exactly 1; 2 or any other value reads as
            // false.
            Entidade.CargaManual = Convert.ToInt32(linha["CEA_CARGAMANUAL"]) == 1;
            Entidade.CargaRemota = Convert.ToInt32(linha["CEA_CARGAREMOTA"]) == 1;
            Entidade.CargaAutomatica = Convert.ToInt32(linha["CEA_CARGAAUTOMATICA"]) == 1;
            // A NULL leaves ZonaCriticaCapturaZero at the TO's default, because Convert.ToDecimal
            // throws on DBNull.
            if (linha["CEA_ZONACRITICACAPTURAZERO"] != DBNull.Value)
                Entidade.ZonaCriticaCapturaZero = Convert.ToDecimal(linha["CEA_ZONACRITICACAPTURAZERO"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
