/*
 * Copies generic texts from the global service's export into the store or global service import,
 * only when TextoGenerico is among the requested types. CarregaDados loads _dadosDaImportacao and
 * sets Total, and Sincroniza, which imports that field, must run after it.
 */
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;

namespace CargaRemota.Controller
{
	public class SincronizacaoTextoGenerico : SincronizacaoDados
	{
		protected IEnumerable<TextoGenericoTO> _dadosDaImportacao = null;

        private SincronizacaoTextoGenerico() : base(null) { }

		public SincronizacaoTextoGenerico(ParametroDaSincronizacao parametro) : base(parametro)
		{
			this.Ordem = (int)OrdemDeSincronizacaoEnum.ImportaTextoGenerico;
		}

		public override bool Sincroniza()
		{
			bool OK = true;
			// When nothing was loaded or TextoGenerico was not requested, this returns true
			// without importing.
			if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.TextoGenerico))
			{
				IEnumerable<ERetornoImp> erros = null;

				// The store service is used, with the data as an array, when MGVServiceLoja is
				// set; otherwise the global service is used.
				if (Parametro.MGVServiceLoja == null)
					erros = Parametro.MGVServiceGlobal.ImportaTextoGenerico(Parametro.NumeroDaImportacao, _dadosDaImportacao);
				else
					erros = Parametro.MGVServiceLoja.ImportaTextoGenerico(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

				if (erros.Any())
				{
					OK = false;
					Mensagem = ObtemErro(erros);
				}
			}

			return OK;
		}

		public override void CarregaDados()
		{
			if (Parametro.VerificaTipo(TipoDadoEnum.TextoGenerico))
			{
				Parametro.MGVServiceGlobal.ExportaTextoGenerico(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
				// Total is reset first, so a null or empty export leaves it at 0.
				Total = 0;
				if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
					Total = _dadosDaImportacao.Count();
			}
		}
	}
}
