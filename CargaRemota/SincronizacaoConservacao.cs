using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.TOs;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns;

namespace CargaRemota
{
    /// <summary>
    /// Classe que realiza a sincronização da conservação
    /// </summary>
    public class SincronizacaoConservacao : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// Filled only by CarregaDados; while it is null, Sincroniza returns true without importing
        /// anything.
        /// </summary>
        protected IEnumerable<ConservacaoTO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoConservacao()
            : base(null)
        {
        }

        /// <summary>
        /// Construtor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoConservacao(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            // Preservation has Ordem 130, between extra information (120) and suppliers (140).
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaConservacao;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            // Null data, an empty export or an unselected kind all return true and make no service
            // call.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.Conservacao))
            {
                IEnumerable<ERetornoImp> retorno = null;

                // The global service is used only when no store service is set; the store service
                // gets an array copy of the sequence.
                if (Parametro.MGVServiceLoja == null)
                    retorno = Parametro.MGVServiceGlobal.ImportaConservacao(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retorno = Parametro.MGVServiceLoja.ImportaConservacao(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // Any returned entry marks failure and replaces Mensagem with this import's
                // errors.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.Conservacao))
            {
                Parametro.MGVServiceGlobal.ExportaConservacao(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Cleared before counting so a stale total is not kept when the export yields null
                // or nothing.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
