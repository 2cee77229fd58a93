/*
 * Holds the contingency update settings and turns the Horarios text into a list of times.
 * ObtemInvervalos splits Horarios on ';', dropping empty pieces, and parses each remaining piece.
 * A piece that does not parse becomes a null entry, so the list keeps one entry per non-empty
 * piece.
 */
using System;
using System.Collections.Generic;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class ConfiguracaoBasicaDeContingenciaTO
    {
        public bool AtualizaPorIntervalo { get; set; }

        public bool AtualizaAposCargaRemota { get; set; }

        public bool AtualizaAposImportacaoManualMt1 { get; set; }

        public bool EnviarEmailFalha { get; set; }

        public bool EnviarEmailSucesso { get; set; }

        public bool Simultaneidade { get; set; }

        public int QuantidadeAtualizacaoSimultanea { get; set; }

        public bool IntevaloEstaFixo { get; set; }

        /// <summary>Minutos entre pedidos quando o intervalo é fixo.</summary>
        public int IntervaloFixo { get; set; }

        public int? CodiogDoEMail { get; set; }

        /// <summary>Horários "HH:mm" separados por ';' em que um pedido é feito quando o intervalo não é fixo.</summary>
        public string Horarios { get; set; }

        public IEnumerable<DateTime?> ObtemInvervalos()
        {
            List<DateTime?> horarios = new List<DateTime?>();
            // A null Horarios is treated as an empty string and gives an empty list. For example,
            // "08:00;;x" yields two entries: a time and a null.
            foreach (string hora in (Horarios ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DateTime data;
                // A time-only string such as "08:00" parses to the current date at that time.
                horarios.Add(DateTime.TryParse(hora, out data) ? data : (DateTime?)null);
            }
            return horarios;
        }
    }
}
