/*
 * Ties TBFRACIONADOR texts to scales through TextoBalancaNegocio with its table, the BALFRA link
 * table, the BFR_ESTADO state column and three row queries, but no count queries. The public
 * methods forward to Registros or, for the update flag, to MarcaAtualizados with only the scale
 * code.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class FracionadorNegocio : TextoBalancaNegocio<FracionadorTO>
    {
        public FracionadorNegocio()
            : base("TBFRACIONADOR", "FRA", "BALFRA", "BFR_ESTADO", "selecionarFracionadoresAssociadosTX", "selecionarFracionadoresAlteradosAssociadosTX", "selecionarFracionadoresExcluidosTX")
        {
        }

        public FracionadorNegocio(int codigoLoja)
            : this()
        {
            NumeroUnidadeNegocio = codigoLoja;
        }

        public List<AbstractTO> ConsultaFracionadoresAssociadasBalanca(int codigoBalanca, string sql)
        {
            // Both query methods behave the same; the sql passed in decides which rows come back.
            return Registros(codigoBalanca, sql);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql)
        {
            return Registros(codigoBalanca, sql);
        }

        public void MarcaFracionadoresParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            MarcaAtualizados(codigoBalanca);
        }
    }
}
