/*
 * Reads the keys of one keyboard layer from TBTECLA, ordered by position, as TeclaTO objects
 * carrying layer, position and item code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TeclaTecladoNegocio : AbstractNegocio
    {
        public TeclaTecladoNegocio()
        {
        }

        public TeclaTecladoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<TeclaTO> SelecionaTeclasAssociadas(int codTeclado, int layer)
        {
            List<TeclaTO> lista = new List<TeclaTO>();
            // Both keyboard and layer must match, so an unknown keyboard or an empty layer gives
            // an empty list. Codigo is filled from the keyboard code passed in, not from a column,
            // and the three columns are read by position.
            foreach (DataRow linha in Consulta("SELECT TCL_LAYER, TCL_POSICAO, ITN_CODIGO FROM TBTECLA WHERE TEC_CODIGO = @TEC_CODIGO AND TCL_LAYER = @LAYER ORDER BY TCL_POSICAO",
                new SqlParameter("@TEC_CODIGO", codTeclado), new SqlParameter("@LAYER", layer)).Tables[0].Rows)
                lista.Add(new TeclaTO { Codigo = Convert.ToString(codTeclado), Layer = Convert.ToInt32(linha[0]), Posicao = Convert.ToInt32(linha[1]), CodItem = Convert.ToInt32(linha[2]) });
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
