using System.Collections.Generic;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Enums;
using System;
using Alnolor.MGV6.Comuns;

namespace CargaRemota
{
    /// <summary>
    /// Classe que realiza a sincronização da informação nutricional
    /// </summary>
    public class SincronizacaoInformacoesNutricionais : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// Remains null until CarregaDados runs; Sincroniza then sends nothing and returns true.
        /// </summary>
        protected IEnumerable<InformacaoNutricionalTO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoInformacoesNutricionais()
            : base(null)
        {
        }
        
        /// <summary>
        /// Construtor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoInformacoesNutricionais(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            // Nutrition facts have Ordem 170, between tares (160) and glazing percentage (180).
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaInformacaoNutricional;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            // Null or empty data, or an unselected InformacaoNutricional kind, gives success
            // without any service call.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.InformacaoNutricional))
            {
                IEnumerable<ERetornoImp> retorno = null;
                
                // The global service handles the import only when no store service is set; the
                // store service receives an array.
                if (Parametro.MGVServiceLoja == null)
                    retorno = Parametro.MGVServiceGlobal.ImportaInformacaoNutricional(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retorno = Parametro.MGVServiceLoja.ImportaInformacaoNutricional(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // Any returned entry marks this kind as failed and replaces Mensagem with the
                // errors returned.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.InformacaoNutricional))
            {
                Parametro.MGVServiceGlobal.ExportaInformacaoNutricional(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Reset before counting so that a null or empty export cannot leave the count from
                // a previous load in place.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
