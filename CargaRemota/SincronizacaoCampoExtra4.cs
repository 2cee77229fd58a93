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
    /// Classe que realiza a sincronização dos campos extra 4
    /// </summary>
    public class SincronizacaoCampoExtra4 : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// Filled only by CarregaDados. Until then it stays null, so Sincroniza does nothing and
        /// returns true.
        /// </summary>
        protected IEnumerable<CampoExtra4TO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoCampoExtra4()
            : base(null)
        {
        }
       
        /// <summary>
        /// Contrutor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoCampoExtra4(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaCampoExtra4;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            // If nothing was loaded, the export came back empty, or the kind is not selected, this
            // counts as success and no service is called.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.CampoExtra4))
            {
                IEnumerable<ERetornoImp> retorno = null;
                
                // When set, the store service takes precedence and gets an array; otherwise the
                // global service gets the sequence.
                if (Parametro.MGVServiceLoja != null)
                    retorno = Parametro.MGVServiceLoja.ImportaCampoExtra4(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());
                else
                    retorno = Parametro.MGVServiceGlobal.ImportaCampoExtra4(Parametro.NumeroDaImportacao, _dadosDaImportacao);

                // Any returned entry means failure; Mensagem then holds only this call's errors.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.CampoExtra4))
            {
                Parametro.MGVServiceGlobal.ExportaCampoExtra4(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Reset first so that a count from an earlier load does not survive an export that
                // returns nothing.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
