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
    /// Classe que realiza a sincronização da informação extra
    /// </summary>
    public class SincronizacaoInformacaoExtra : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// Set only by CarregaDados; Sincroniza treats null as nothing to import and reports
        /// success.
        /// </summary>
        protected IEnumerable<InformacaoExtraTO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoInformacaoExtra()
            : base(null)
        {
        }
        
        /// <summary>
        /// Construtor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoInformacaoExtra(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            // Extra information has Ordem 120, right after extra field 4 (110).
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaInformacaoExtra;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            // If the data is null or empty, or the kind is not selected, the result is true and no
            // service is called.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.InformacaoExtra))
            {
                IEnumerable<ERetornoImp> retorno = null;
                
                // If a store service is set it gets an array copy; otherwise the global service
                // imports the sequence directly.
                if (Parametro.MGVServiceLoja == null)
                    retorno = Parametro.MGVServiceGlobal.ImportaInformacaoExtra(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retorno = Parametro.MGVServiceLoja.ImportaInformacaoExtra(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // Any returned entry is a failure, and Mensagem is overwritten with the errors
                // from this call.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.InformacaoExtra))
            {
                Parametro.MGVServiceGlobal.ExportaInformacaoExtra(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Zeroed before counting, so an export returning null or nothing leaves Total at 0
                // rather than a stale value.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
