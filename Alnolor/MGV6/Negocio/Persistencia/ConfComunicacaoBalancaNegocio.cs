/*
 * Tracks the per-scale progress of one communication request. Each TBCONFCOMUNICACAOBALANCA row
 * becomes its own instance filled by Preenche, so a list of objects stands for the scales of one
 * request. Loading goes through Preenche, whether from the list query or AtualizaDados.
 * ObtemParametros writes back only state, attempts and progress, keyed by CCB_CODIGO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ConfComunicacaoBalancaNegocio : AbstractNegocio
    {
        public ConfComunicacaoBalancaNegocio()
        {
        }

        public ConfComunicacaoBalancaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCONFCOMUNICACAOBALANCA";
            ChavePrimaria = "CCB_CODIGO";
        }

        public string Codigo { get; set; }

        public int CodigoBalanca { get; set; }

        public EstadoComunicacaoBalancaEnum CodigoEstadoBalanca { get; set; }

        public int NumeroTentativas { get; set; }

        public int PercentualProgresso { get; set; }

        /// <summary>As balanças do pedido de comunicação dado, uma por registro.</summary>
        public List<ConfComunicacaoBalancaNegocio> ConsultaConfComunicacaoBalanca(ConfiguracaoComunicacaoTO configuracao)
        {
            List<ConfComunicacaoBalancaNegocio> lista = new List<ConfComunicacaoBalancaNegocio>();
            DataSet dados = Consulta("SELECT * FROM TBCONFCOMUNICACAOBALANCA WHERE CFC_CODIGO = @CODIGO ORDER BY BAL_CODIGO", new SqlParameter("@CODIGO", configuracao.Codigo));
            foreach (DataRow linha in dados.Tables[0].Rows)
            {
                // Each instance gets this object's store number, so it can be used and saved on
                // its own.
                ConfComunicacaoBalancaNegocio registro = new ConfComunicacaoBalancaNegocio(NumeroUnidadeNegocio);
                registro.Preenche(linha);
                lista.Add(registro);
            }
            return lista;
        }

        /// <summary>Localiza com o valor convertido em número: as colunas procuradas aqui (BAL_CODIGO) são INT.</summary>
        public new bool Localiza(string campo, object valor)
        {
            return base.Localiza(campo, Convert.ToInt32(valor));
        }

        private void Preenche(DataRow linha)
        {
            // The key is kept as text and converted back to int in ObtemParametros.
            Codigo = Convert.ToString(linha["CCB_CODIGO"]);
            CodigoBalanca = Convert.ToInt32(linha["BAL_CODIGO"]);
            CodigoEstadoBalanca = (EstadoComunicacaoBalancaEnum)Convert.ToInt32(linha["CCB_ESTADO"]);
            NumeroTentativas = Convert.ToInt32(linha["CCB_TENTATIVAS"]);
            PercentualProgresso = Convert.ToInt32(linha["CCB_PROGRESSO"]);
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
            Preenche(dados.Tables[0].Rows[0]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            // Convert.ToInt32 turns a null Codigo into 0, and non-numeric text throws
            // FormatException.
            return new SqlParameter[]
            {
                new SqlParameter("@CCB_CODIGO", Convert.ToInt32(Codigo)),
                new SqlParameter("@CCB_ESTADO", (int)CodigoEstadoBalanca),
                new SqlParameter("@CCB_TENTATIVAS", NumeroTentativas),
                new SqlParameter("@CCB_PROGRESSO", PercentualProgresso)
            };
        }
    }
}
