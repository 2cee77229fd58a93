/*
 * Copies departments from the global service's export into either the store service or the global
 * service import. CarregaDados fills _dadosDaImportacao and Total when the requested types include
 * Departamento or ProdutoGenerico. Sincroniza reads that field, so it must be called after
 * CarregaDados.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;

namespace CargaRemota.Controller
{
	public class SincronizacaoDepartamento : SincronizacaoDados
	{
		protected IEnumerable<DepartamentoTO> _dadosDaImportacao = null;

        private SincronizacaoDepartamento() : base(null) { }

		public SincronizacaoDepartamento(ParametroDaSincronizacao parametro) : base(parametro)
		{
			this.Ordem = (int)OrdemDeSincronizacaoEnum.ImportaDepartamento;
		}

		public override bool Sincroniza()
		{
			bool OK = true;
			// Returns true without importing when nothing was loaded or neither type was
			// requested.
			if (_dadosDaImportacao != null && _dadosDaImportacao.Any() &&
				(Parametro.VerificaTipo(TipoDadoEnum.ProdutoGenerico) || Parametro.VerificaTipo(TipoDadoEnum.Departamento)))
			{
				IEnumerable<ERetornoImp> erros = null;

				// With MGVServiceLoja null, the global service receives the data as loaded;
				// otherwise the store service receives it as an array.
				if (Parametro.MGVServiceLoja == null)
					erros = Parametro.MGVServiceGlobal.ImportaDepartamento(Parametro.NumeroDaImportacao, _dadosDaImportacao);
				else
					erros = Parametro.MGVServiceLoja.ImportaDepartamento(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

				// Any returned error makes the result false and puts ObtemErro's text in Mensagem.
				if (erros.Any())
				{
					OK = false;
					Mensagem = ObtemErro(erros);
				}
			}

			return OK;
		}

		/// <summary>
		/// Departments are also loaded for a generic-product request, as they are sent. Total is 0 on
		/// an empty export.
		/// </summary>
		public override void CarregaDados()
		{
			if (Parametro.VerificaTipo(TipoDadoEnum.Departamento) ||
				Parametro.VerificaTipo(TipoDadoEnum.ProdutoGenerico))
			{
				Parametro.MGVServiceGlobal.ExportaDepartamento(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
				// When neither type is requested, the loaded data and Total keep their previous
				// values.
				Total = 0;
				if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
					Total = _dadosDaImportacao.Count();
			}
		}
	}
}
