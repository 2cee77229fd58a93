/*
 * Replaces the stored communication options of one configuration. All of its TBOPCOESCOMUNICACAO
 * rows are deleted, then one row is inserted per dictionary entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class OpcoesComunicacaoNegocio : AbstractNegocio
    {
        public OpcoesComunicacaoNegocio()
        {
        }

        public OpcoesComunicacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        /// <summary>Regrava as opções por tipo de dado da configuração de comunicação dada (TBOPCOESCOMUNICACAO).</summary>
        public void SalvaOpcoes(Dictionary<TipoDadoEnum, OpcoesComunicacaoEnum> opcoes, int codigoConfiguracao)
        {
            // The configuration code is sent as text in both the DELETE and the INSERT. An empty
            // dictionary leaves the configuration with no option rows.
            Executa("DELETE FROM TBOPCOESCOMUNICACAO WHERE CFC_CODIGO = @CODIGO", new SqlParameter("@CODIGO", codigoConfiguracao.ToString()));
            // Dictionary keys are unique, so each data type gets one row, with both enums stored
            // as their integer values.
            foreach (KeyValuePair<TipoDadoEnum, OpcoesComunicacaoEnum> opcao in opcoes)
                Executa("INSERT INTO TBOPCOESCOMUNICACAO (CFC_CODIGO, OPC_TIPODADO, OPC_OPCAO) VALUES (@CODIGO, @TIPO, @OPCAO)",
                    new SqlParameter("@CODIGO", codigoConfiguracao.ToString()), new SqlParameter("@TIPO", (int)opcao.Key), new SqlParameter("@OPCAO", (int)opcao.Value));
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
    }
}
