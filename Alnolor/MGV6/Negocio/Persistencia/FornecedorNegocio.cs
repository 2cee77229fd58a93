/*
 * Ties TBFORNECEDOR texts to scales through TextoBalancaNegocio, giving the base three count
 * queries in addition to the three row queries. Every public method only forwards: the row queries
 * to Registros, the count to Quantidade, and the update flag to MarcaAtualizados with the scale
 * code alone.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class FornecedorNegocio : TextoBalancaNegocio<FornecedorTO>
    {
        public FornecedorNegocio()
            : base("TBFORNECEDOR", "FOR", "BALFOR", "BFO_ESTADO", "selecionarFornecedoresAssociadosTX", "selecionarFornecedoresAlteradosAssociadosTX", "selecionarFornecedoresExcluidosTX", "selecionarQtdFornecedoresAssociadosTX", "selecionarQtdFornecedoresAlteradosAssociadosTX", "selecionarQtdFornecedoresExcluidosTX")
        {
        }

        public FornecedorNegocio(int codigoLoja)
            : this()
        {
            // The loja is set after this(), so the base table settings stay as the parameterless
            // constructor left them.
            NumeroUnidadeNegocio = codigoLoja;
        }

        public List<AbstractTO> ConsultaFornecedoresAssociadosBalanca(int codigoBalanca, string sql)
        {
            return Registros(codigoBalanca, sql);
        }

        public int ConsultaQtdInformacoesAssociadasBalanca(int codigoBalanca, string sql)
        {
            return Quantidade(codigoBalanca, sql);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql)
        {
            return Registros(codigoBalanca, sql);
        }

        public void MarcaFornsParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            MarcaAtualizados(codigoBalanca);
        }
    }
}
