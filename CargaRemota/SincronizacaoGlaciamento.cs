using System.Collections.Generic;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using System;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns;

namespace CargaRemota
{
    /// <summary>
    /// Classe que realiza a sincronização do percentual de glaciamento
    /// </summary>
    public class SincronizacaoGlaciamento : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// Null until CarregaDados loads it; while null, Sincroniza sends nothing and returns true.
        /// </summary>
        protected IEnumerable<PercentualGlaciamentoTO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoGlaciamento()
            : base(null)
        {
        }
        
        /// <summary>
        /// Contrutor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoGlaciamento(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaPercentualGlaciamento;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            // Missing data, an empty export or an unselected PercentualGlaciamento kind all give
            // true without any import call.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.PercentualGlaciamento))
            {
                IEnumerable<ERetornoImp> retorno = null;

                // The global service imports only when no store service is set; the store service
                // is given an array.
                if (Parametro.MGVServiceLoja == null)
                    retorno = Parametro.MGVServiceGlobal.ImportaPercentualGlaciamento(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retorno = Parametro.MGVServiceLoja.ImportaPercentualGlaciamento(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());
            
                // One or more returned entries mean failure; Mensagem keeps only the errors from
                // this import.
                if (retorno.Any())
                {
                    sincronizacaoComSucesso = false;
                    Mensagem = ObtemErro(retorno);
                }
            }

            return sincronizacaoComSucesso;
        }

         /// <summary>
        /// Comando para realizar carregamento dos dados
        /// </summary>
        public override void CarregaDados()
        {
            if (Parametro.VerificaTipo(TipoDadoEnum.PercentualGlaciamento))
            {
                Parametro.MGVServiceGlobal.ExportaPercentualGlaciamento(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Cleared before counting so a null or empty export does not leave the count from
                // an earlier load.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
