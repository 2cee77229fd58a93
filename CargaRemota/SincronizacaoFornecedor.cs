using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns;

namespace CargaRemota
{
    /// <summary>
    /// Classe que realiza a sincronização do fornecedor
    /// </summary>
    public class SincronizacaoFornecedor : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// Stays null until CarregaDados runs; Sincroniza treats null as nothing to send and
        /// reports success.
        /// </summary>
        protected IEnumerable<FornecedorTO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoFornecedor()
            : base(null)
        {
        }

        /// <summary>
        /// Construtor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoFornecedor(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            // Suppliers have Ordem 140, after preservation (130) and before the fractioner (150).
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaFornecedor;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            // No data, an empty export or an unselected kind returns true without contacting any
            // service.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.Fornecedor))
            {
                IEnumerable<ERetornoImp> retorno = null;

                // Without a store service the global one imports the sequence; otherwise the store
                // service gets it as an array.
                if (Parametro.MGVServiceLoja == null)
                    retorno = Parametro.MGVServiceGlobal.ImportaFornecedor(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retorno = Parametro.MGVServiceLoja.ImportaFornecedor(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // A non-empty return is failure; Mensagem is overwritten with the errors from this
                // call.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.Fornecedor))
            {
                Parametro.MGVServiceGlobal.ExportaFornecedor(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Zeroed before counting so an earlier load's count does not carry over to a null
                // or empty export.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
