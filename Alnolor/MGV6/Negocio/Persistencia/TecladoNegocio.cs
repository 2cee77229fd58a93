/*
 * Writes a list of keys to the export file named by the ExportaArquivoTO, one
 * "layer|position|item" line per key. The persistence overrides are empty.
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
    public class TecladoNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public TecladoNegocio()
        {
        }

        public TecladoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            // OfType skips entries that are not TeclaTO instead of throwing, so a mixed list
            // exports only its keys.
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.OfType<TeclaTO>().Select(t => t.Layer + "|" + t.Posicao + "|" + t.CodItem));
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
