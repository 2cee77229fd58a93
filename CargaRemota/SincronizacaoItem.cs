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
    /// Classe que realiza a sincronização do item
    /// </summary>
    public class SincronizacaoItem : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// Set by CarregaDados and only read here; the import is given the Clone results, not these
        /// objects.
        /// </summary>
        protected IEnumerable<ItemTO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoItem()
            : base(null)
        {
        }

        /// <summary>
        /// Construtor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoItem(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaItem;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            // If nothing was loaded, the export was empty, or the kind is not selected, the method
            // returns true and imports nothing.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.Item))
            {
                // Each call builds a new list from Clone, so the objects held in _dadosDaImportacao
                // are not the ones passed to the import. If Clone returns something other than an
                // ItemTO, the cast adds null.
                List<ItemTO> dados = new List<ItemTO>();
                foreach (ItemTO item in _dadosDaImportacao)
                    dados.Add(item.Clone() as ItemTO);

                IEnumerable<ERetornoImp> retorno = null;
                
                // The store service, when set, gets the list as an array; otherwise the global
                // service gets the list.
                if (Parametro.MGVServiceLoja == null)
                    retorno = Parametro.MGVServiceGlobal.ImportaItem(Parametro.NumeroDaImportacao, dados);
                else
                    retorno = Parametro.MGVServiceLoja.ImportaItem(Parametro.NumeroDaImportacao, dados.ToArray());
                
                // A non-empty return is failure; Mensagem then holds only this import's errors.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.Item))
            {
                Parametro.MGVServiceGlobal.ExportaItem(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Cleared before counting so that a null or empty export leaves Total at 0.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
