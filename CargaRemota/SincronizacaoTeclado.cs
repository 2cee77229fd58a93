/*
 * Copies TecladoTO records for the Teclado data type. The base constructor runs CarregaDados,
 * which exports them from MGVServiceGlobal for the source keyword and store and stores the list,
 * with its count in Total. Sincroniza then imports the list through MGVServiceLoja if set, else
 * through MGVServiceGlobal, and returns false with joined messages when the import returns
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Interfaces;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace CargaRemota
{
    public class SincronizacaoTeclado : SincronizacaoDados
    {
        /// <summary>
        /// Loaded before this class's constructor body runs; null if Teclado is not selected.
        /// </summary>
        protected IEnumerable<TecladoTO> _dadosDaImportacao = null;

        private SincronizacaoTeclado() : base(null) { }

        public SincronizacaoTeclado(ParametroDaSincronizacao parametro) : base(parametro) { Ordem = (int)OrdemDeSincronizacaoEnum.ImportaTeclado; }

        public override bool Sincroniza()
        {
            var retorno = true;
            // Nothing is sent for empty data or an unselected type, and the result stays true.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.Teclado))
            {
                IEnumerable<Alnolor.MGV6.Comuns.EntidadesImportacao.ERetornoImp> retornoImportacao = null;
                if (Parametro.MGVServiceLoja == null)
                    retornoImportacao = Parametro.MGVServiceGlobal.ImportaTeclado(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retornoImportacao = Parametro.MGVServiceLoja.ImportaTeclado(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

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
            if (Parametro.VerificaTipo(TipoDadoEnum.Teclado))
            {
                Parametro.MGVServiceGlobal.ExportaTeclado(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
