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
    /// Classe que realiza a sincronização das taras
    /// </summary>
    public class SincronizacaoTara : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// Stays null until CarregaDados runs; while it is null, Sincroniza imports nothing and
        /// returns true.
        /// </summary>
        protected IEnumerable<TaraTO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoTara()
            : base(null)
        {
        }

        /// <summary>
        /// Construtor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoTara(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            // Tares have Ordem 160, between the fractioner (150) and nutrition facts (170).
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaTaraPre;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            // Null or empty data, or an unselected Tara kind, returns true without calling
            // ImportaTaraPre.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.Tara))
            {
                IEnumerable<ERetornoImp> retorno = null;
                
                // With no store service set, the global service imports the sequence; otherwise
                // the store service gets an array.
                if (Parametro.MGVServiceLoja == null)
                    retorno = Parametro.MGVServiceGlobal.ImportaTaraPre(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retorno = Parametro.MGVServiceLoja.ImportaTaraPre(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // Any returned entry means failure, and Mensagem is overwritten with these errors.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.Tara))
            {
                Parametro.MGVServiceGlobal.ExportaTaraPre(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Reset before counting so a null or empty export does not keep an earlier total.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
