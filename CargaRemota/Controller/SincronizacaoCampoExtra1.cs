/*
 * Moves CampoExtra1TO records from a source store to the target. CarregaDados exports them through
 * the global service into _dadosDaImportacao and counts them in Total. Sincroniza then imports
 * that same set through the store service, or through the global service when no store service is
 * set. CarregaDados must run first: while the set is null or empty, Sincroniza imports nothing and
 * still reports success.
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
    /// 1:Campo Extra 1
    /// </summary>
    public class SincronizacaoCampoExtra1 : SincronizacaoDados
    {
        /// <summary>
        /// Filled by the out argument of ExportaCampoExtra1 in CarregaDados, and null until then.
        /// </summary>
        protected IEnumerable<CampoExtra1TO> _dadosDaImportacao = null;

        #region construtor
        private SincronizacaoCampoExtra1() : base(null) { }
        public SincronizacaoCampoExtra1(ParametroDaSincronizacao parametro) : base(parametro)
        {
            // Places this step in the run order given by OrdemDeSincronizacaoEnum.
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaCampoExtra1;
        }
        #endregion

        public override bool Sincroniza()
        {
            bool processouComSucesso = true;
            if ((_dadosDaImportacao != null) &&
                _dadosDaImportacao.Any() &&
                Parametro.VerificaTipo(TipoDadoEnum.Campoextra1))
            {
                // The store service takes an array, so the sequence is materialized with ToArray
                // only on that branch.
                var retorno = (Parametro.MGVServiceLoja == null) ?
                              Parametro.MGVServiceGlobal.ImportaCampoExtra1(Parametro.NumeroDaImportacao, _dadosDaImportacao) :
                                Parametro.MGVServiceLoja.ImportaCampoExtra1(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());
                // A non-empty result holds errors; ObtemErro turns them into Mensagem and the step
                // reports failure.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.Campoextra1))
            {
                Parametro.MGVServiceGlobal.ExportaCampoExtra1(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                // Reset first, so an export that yields null or no records leaves Total at 0
                // rather than an old count.
                Total = 0;
                if ((_dadosDaImportacao != null) && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
