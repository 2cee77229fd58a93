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
    /// Classe que realiza a sincronização do fracionador
    /// </summary>
    public class SincronizacaoFracionador : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// Only CarregaDados fills this; while it is null, Sincroniza reports success and sends
        /// nothing.
        /// </summary>
        protected IEnumerable<FracionadorTO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoFracionador()
            : base(null)
        {
        }
        
        /// <summary>
        /// Contrutor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoFracionador(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            // The fractioner has Ordem 150, after suppliers (140) and before tares (160).
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaFracionador;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            // If the data is missing or empty, or the kind is not selected, the method returns
            // true and makes no service call.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.Fracionador))
            {
                IEnumerable<ERetornoImp> retorno = null;

                // The store service, when present, receives an array; otherwise the global service
                // receives the sequence.
                if (Parametro.MGVServiceLoja == null)
                    retorno = Parametro.MGVServiceGlobal.ImportaFracionador(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retorno = Parametro.MGVServiceLoja.ImportaFracionador(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // Any entry returned counts as failure, and Mensagem is replaced by these errors.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.Fracionador))
            {
                Parametro.MGVServiceGlobal.ExportaFracionador(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Reset first so that a null or empty export leaves Total at 0 instead of the
                // previous count.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
