/*
 * Copies CampoExtra3 records from the source service to the destination in two steps.
 * CarregaDados, run by the base constructor, exports them for the source keyword and store into
 * _dadosDaImportacao and sets Total. Sincroniza imports them only when CampoExtra3 is selected,
 * through the store client if present, else through MGVServiceGlobal.
 */
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace CargaRemota
{
    public class SincronizacaoCampoExtra3 : SincronizacaoDados
    {
        protected IEnumerable<CampoExtra3TO> _dadosDaImportacao = null;
        
        private SincronizacaoCampoExtra3() : base(null) { }

        /// <summary>
        /// Ordem is assigned after loading, since the base constructor runs CarregaDados first.
        /// </summary>
        public SincronizacaoCampoExtra3(ParametroDaSincronizacao parametro) : base(parametro) { Ordem = (int)OrdemDeSincronizacaoEnum.ImportaCampoExtra3; }
        
        public override bool Sincroniza()
        {
            var retorno = true;
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.CampoExtra3))
            {
                IEnumerable<Alnolor.MGV6.Comuns.EntidadesImportacao.ERetornoImp> retornoImportacao = null;
                // The store client receives an array; the global service takes the sequence as is.
                if (Parametro.MGVServiceLoja == null)
                    retornoImportacao = Parametro.MGVServiceGlobal.ImportaCampoExtra3(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retornoImportacao = Parametro.MGVServiceLoja.ImportaCampoExtra3(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // A non-empty result means the import reported problems: Sincroniza returns false
                // and Mensagem holds the messages joined by "; ".
                if (retornoImportacao.Any())
                {
                    retorno = false;
                    Mensagem = ObtemErro(retornoImportacao);
                }
            }
            return retorno;
        }

        public override void CarregaDados()
        {
            if (Parametro.VerificaTipo(TipoDadoEnum.CampoExtra3))
            {
                Parametro.MGVServiceGlobal.ExportaCampoExtra3(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
