/*
 * Reads departments from TBDEPARTAMENTO with plain queries instead of the base record cycle. One
 * method lists the code and description of every department; the other fetches one department by
 * code together with its audit flag. No table or key is set, and the override members do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class DepartamentoNegocio : AbstractNegocio
    {
        public DepartamentoNegocio()
        {
        }

        public DepartamentoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<AbstractTO> SelecionaTOs()
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // Columns are read by position, so they must follow the SELECT order. The code comes
            // back as text.
            foreach (DataRow linha in Consulta("SELECT DEP_CODIGO, DEP_DESCRICAO FROM TBDEPARTAMENTO ORDER BY DEP_CODIGO").Tables[0].Rows)
                lista.Add(new DepartamentoTO { Codigo = Convert.ToString(linha[0]), Descricao = Convert.ToString(linha[1]) });
            return lista;
        }

        public DepartamentoTO SelecionaPorCodigo(int codigo)
        {
            DataRow linha = ConsultaLinha("SELECT DEP_CODIGO, DEP_DESCRICAO, DEP_ATIVAMODOAUDITORIA FROM TBDEPARTAMENTO WHERE DEP_CODIGO = @DEP_CODIGO", new SqlParameter("@DEP_CODIGO", codigo));
            // A missing department returns null, and any nonzero audit value counts as on.
            return linha == null ? null : new DepartamentoTO { Codigo = Convert.ToString(linha[0]), Descricao = Convert.ToString(linha[1]), AtivaModoAuditoria = Convert.ToInt32(linha[2]) != 0 };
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
