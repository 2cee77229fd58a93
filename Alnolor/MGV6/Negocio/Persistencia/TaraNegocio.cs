/*
 * Lists the tares linked to one scale by joining TBTARA with TBSUPERVISAOBALTARA. It also writes
 * such a list to the export file, one "code|description|weight" line per tare. The persistence
 * overrides are empty, so nothing is written to the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TaraNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public TaraNegocio()
        {
        }

        public TaraNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<AbstractTO> ConsultaTarasAssociadasBalanca(int codigoBalanca)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // Columns are read by position (0 code, 1 description, 2 weight). A scale with no
            // linked tares gives an empty list.
            foreach (DataRow linha in Consulta("SELECT T.TAR_CODIGO, T.TAR_DESCRICAO, T.TAR_PESO FROM TBTARA T INNER JOIN TBSUPERVISAOBALTARA B ON B.TAR_CODIGO = T.TAR_CODIGO WHERE B.BAL_CODIGO = @BAL_CODIGO ORDER BY 1", new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new TaraTO { Codigo = Convert.ToString(linha[0]), Descricao = Convert.ToString(linha[1]), Peso = Convert.ToDecimal(linha[2]) });
            return lista;
        }

        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            // The invariant culture keeps "." as the decimal separator whatever the machine
            // culture is. Cast throws InvalidCastException if the list holds anything other than
            // TaraTO.
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<TaraTO>().Select(t => t.Codigo + "|" + t.Descricao + "|" + t.Peso.ToString(System.Globalization.CultureInfo.InvariantCulture)));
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
