/*
 * Moves scale records from the source to the destination. The base constructor calls CarregaDados,
 * which exports scales from MGVServiceGlobal into _dadosDaImportacao and counts them in Total.
 * Sincroniza later imports that list through MGVServiceLoja if it is set, else through
 * MGVServiceGlobal.
 */
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace CargaRemota
{
    public class SincronizacaoBalanca : SincronizacaoDados
    {
        /// <summary>
        /// Filled during base construction. Its null initializer runs before the base constructor,
        /// so it does not wipe the loaded data.
        /// </summary>
        protected IEnumerable<BalancaTO> _dadosDaImportacao = null;

        private SincronizacaoBalanca() : base(null) { }

        public SincronizacaoBalanca(ParametroDaSincronizacao parametro) : base(parametro) { Ordem = (int)OrdemDeSincronizacaoEnum.ImportaBalanca; }

        public override bool Sincroniza()
        {
            var retorno = true;
            // With no data, or with Balanca not selected, nothing is sent and the result is true.
            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.Balanca))
            {
                IEnumerable<Alnolor.MGV6.Comuns.EntidadesImportacao.ERetornoImp> retornoImportacao = null;
                if (Parametro.MGVServiceLoja == null)
                    retornoImportacao = Parametro.MGVServiceGlobal.ImportaBalanca(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    retornoImportacao = Parametro.MGVServiceLoja.ImportaBalanca(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // Any returned entry counts as a failure; the entries' messages are joined into
                // Mensagem.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.Balanca))
            {
                Parametro.MGVServiceGlobal.ExportaBalanca(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
