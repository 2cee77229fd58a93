using System;
using System.Collections.Generic;

namespace Alnolor.MGV6.Comuns.TOs
{
    /// <summary>Exportação diária dos relatórios acumulados (gerenciais).</summary>
    public class OpcoesAgendamentoExportacaoAcumuladosTO
    {
        public DateTime DataUltimaExportacao { get; set; }

        /// <summary>Hora do dia, "HH:mm".</summary>
        public string HoraParaExportar { get; set; }

        /// <summary>Códigos dos relatórios a exportar.</summary>
        public List<int> ListaRelatorios { get; set; }

        /// <summary>Pasta onde os relatórios são gravados.</summary>
        public string PastaExportacao { get; set; }
    }
}
