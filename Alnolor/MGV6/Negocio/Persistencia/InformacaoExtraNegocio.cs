/*
 * Handles extra information texts for scales on top of the generic TextoBalancaNegocio, which
 * receives a table name, column strings and six query names. The public methods forward to the
 * base class's Registros, Quantidade and MarcaAtualizados.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class InformacaoExtraNegocio : TextoBalancaNegocio<InformacaoExtraTO>
    {
        public InformacaoExtraNegocio()
            : base("TBINFOEXTRA", "IE", "BALIE", "BIE_ESTADO", "selecionarInfoExtraAssociadasTx", "selecionarInfoExtraAlteradasAssociadasTx", "selecionarInfoExtraExcluidasTx", "selecionarQtdInfoExtraAssociadasTx", "selecionarQtdInfoExtraAlteradasAssociadasTx", "selecionarQtdInfoExtraExcluidasTx")
        {
        }

        public InformacaoExtraNegocio(int codigoLoja)
            : this()
        {
            // Chains to the parameterless constructor so the base gets its table and query
            // configuration. The store number is then set afterwards instead of being passed to a
            // base constructor.
            NumeroUnidadeNegocio = codigoLoja;
        }

        public List<AbstractTO> ConsultaInformacoesExtrasBalanca(int codigoBalanca, string sql)
        {
            return Registros(codigoBalanca, sql);
        }

        public int ConsultaQtdInformacoesExtrasBalanca(int codigoBalanca, string sql)
        {
            return Quantidade(codigoBalanca, sql);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql, bool alterados)
        {
            return Registros(codigoBalanca, sql);
        }

        public void MarcaIEsParaAtualizadas(int codigoBalanca, DateTime dataPreparacao)
        {
            MarcaAtualizados(codigoBalanca);
        }
    }
}
