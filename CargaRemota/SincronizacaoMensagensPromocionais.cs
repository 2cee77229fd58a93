/*
 * Copies MensagemPublicitariaTO records for the MensagensPromocionais data type. The base
 * constructor triggers CarregaDados, which exports them from MGVServiceGlobal using the source
 * keyword and store code and sets Total to their count. Sincroniza sends the same list to
 * MGVServiceLoja when present, or back to MGVServiceGlobal, and fails only when the import returns
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace CargaRemota
{
    public class SincronizacaoMensagensPromocionais : SincronizacaoDados
    {
        /// <summary>
        /// Populated by CarregaDados during base construction; null when the type is not selected.
        /// </summary>
        protected IEnumerable<MensagemPublicitariaTO> _dadosDaImportacao = null;

        private SincronizacaoMensagensPromocionais() : base(null) { }

        public SincronizacaoMensagensPromocionais(ParametroDaSincronizacao parametro) : base(parametro) { Ordem = (int)OrdemDeSincronizacaoEnum.ImportaMensagensPromocionais; }
        
        public override bool Sincroniza()
        {
            var retorno = true;
            // Skipping returns true, so an unselected type or an empty export never counts as a
            // failure.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.MensagensPromocionais))
            {
                IEnumerable<Alnolor.MGV6.Comuns.EntidadesImportacao.ERetornoImp> retornoImportacao = null;
                if (Parametro.MGVServiceLoja == null)
                    retornoImportacao = Parametro.MGVServiceGlobal.ImportaMensagensPromocionais(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retornoImportacao = Parametro.MGVServiceLoja.ImportaMensagensPromocionais(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // The failure text is every returned Msg joined by "; ".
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
            if (Parametro.VerificaTipo(TipoDadoEnum.MensagensPromocionais))
            {
                Parametro.MGVServiceGlobal.ExportaMensagensPromocionais(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
