/*
 * Moves CampoExtra2TO records from a source store to the target. CarregaDados exports them through
 * the global service into _dadosDaImportacao and records their count in Total. Sincroniza then
 * imports that set through the store service when one is set, and otherwise through the global
 * service. Sincroniza must follow CarregaDados: with no data loaded, it skips the import and
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace CargaRemota.Controller
{
    /// <summary>
    /// 2:Campo Extra 2
    /// </summary>
    public class SincronizacaoCampoExtra2 : SincronizacaoDados
    {
        /// <summary>
        /// Set by the out argument of ExportaCampoExtra2 in CarregaDados; null before that call.
        /// </summary>
        protected IEnumerable<CampoExtra2TO> _dadosDaImportacao = null;

        #region construtor
        private SincronizacaoCampoExtra2() : base(null) { }
        public SincronizacaoCampoExtra2(ParametroDaSincronizacao parametro) : base(parametro)
        {
            // Position of this step in the run order, taken from OrdemDeSincronizacaoEnum.
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaCampoExtra2;
        }
        #endregion

        public override bool Sincroniza()
        {
            bool processouComSucesso = true;
            // The type check runs first, so a disabled type never enumerates the loaded set.
            if (Parametro.VerificaTipo(TipoDadoEnum.Campoextra2) &&
                (_dadosDaImportacao != null) &&
                _dadosDaImportacao.Any())
            {
                // Only the store service call needs an array, hence ToArray on that branch alone.
                var retorno = (Parametro.MGVServiceLoja == null) ?
                              Parametro.MGVServiceGlobal.ImportaCampoExtra2(Parametro.NumeroDaImportacao, _dadosDaImportacao) :
                                Parametro.MGVServiceLoja.ImportaCampoExtra2(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());
                // Any returned entry is an error: Mensagem gets the text from ObtemErro and the
                // result becomes false.
                if (retorno.Any())
                {
                    processouComSucesso = false;
                    Mensagem = ObtemErro(retorno);
                }
            }
            return processouComSucesso;
        }

        public override void CarregaDados()
        {
            if (Parametro.VerificaTipo(TipoDadoEnum.Campoextra2))
            {
                Parametro.MGVServiceGlobal.ExportaCampoExtra2(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Zeroed before counting, so a null or empty export gives Total 0 and not a stale
                // value.
                Total = 0;
                if ((_dadosDaImportacao != null) && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }

        }
    }
}
