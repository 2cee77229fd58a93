/*
 * Reads the keyboard layers flagged as best sellers for one keyboard, in layer order, into
 * transfer objects. The other overrides do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class InfLayerTecladoNegocio : AbstractNegocio
    {
        public InfLayerTecladoNegocio()
        {
        }

        public InfLayerTecladoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<InfLayerTecladoTO> SelecionaLayersMaisVendidos(int codTeclado)
        {
            List<InfLayerTecladoTO> lista = new List<InfLayerTecladoTO>();
            // Each TO gets the keyboard code as its Codigo, so all TOs in the list share it.
            // MaisVendido is set to true because the query returns only rows with ILT_MAISVENDIDO
            // = 1. No matching rows gives an empty list.
            foreach (DataRow linha in Consulta("SELECT ILT_LAYER, ILT_DESCRICAO FROM TBINFLAYERTECLADO WHERE TEC_CODIGO = @TEC_CODIGO AND ILT_MAISVENDIDO = 1 ORDER BY ILT_LAYER",
                new SqlParameter("@TEC_CODIGO", codTeclado)).Tables[0].Rows)
                lista.Add(new InfLayerTecladoTO { Codigo = Convert.ToString(codTeclado), Layer = Convert.ToInt32(linha[0]), Descricao = Convert.ToString(linha[1]), MaisVendido = true });
            return lista;
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
