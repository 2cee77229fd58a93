/*
 * Writes the expiry dates of sold, not yet exported weighings to a file, then marks each as
 * exported. RealizaExportacao reads the pending rows for the given store and formats each row's
 * transaction code, item and expiry. Fields are fixed width or joined by SeparadorEscolhido. The
 * method overwrites exporta.CaminhoArquivo and only then marks the rows. With no pending rows no
 * file is written.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Negocio.Exportacao
{
    /// <summary>
    /// Exportação da validade dos produtos vendidos: uma linha por transação rastreável vendida e ainda não exportada,
    /// "codigo da transação;item;validade dd/MM/yyyy" (sem separador: 12 + 6 + 8 posições).
    /// </summary>
    public class ExportacaoArquivo
    {
        public string SeparadorEscolhido { get; set; }

        public int NumeroUnidadeNegocio { get; set; }

        public void RealizaExportacao(ExportaArquivoTO exporta, int codigoLoja)
        {
            using (TransacaoBalancaNegocio negocio = new TransacaoBalancaNegocio(codigoLoja))
            {
                DataTable vendidas = negocio.SelecionaVendidasNaoExportadas();
                // Returning here leaves any earlier file at the path as it was.
                if (vendidas.Rows.Count == 0)
                    return;
                // Fixed width: transaction 123 and item 45 give "000000000123000045" and then
                // ddMMyyyy; with separator ";" the same row gives "123;45;" and then dd/MM/yyyy.
                string formato = string.IsNullOrEmpty(SeparadorEscolhido) ? "{0:000000000000}{1:000000}{2:ddMMyyyy}" : "{0}" + SeparadorEscolhido + "{1}" + SeparadorEscolhido + "{2:dd/MM/yyyy}";
                File.WriteAllLines(exporta.CaminhoArquivo, vendidas.Rows.Cast<DataRow>().Select(l => string.Format(formato, Convert.ToInt64(l[0]), Convert.ToInt32(l[1]), Convert.ToDateTime(l[2]))));
                // Rows are marked only after the write succeeds; if the write throws, none are
                // marked and all are picked up again next time.
                foreach (DataRow linha in vendidas.Rows)
                    negocio.MarcaValidadeExportada(Convert.ToInt64(linha[0]));
            }
        }
    }
}
