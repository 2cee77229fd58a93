/*
 * Event data for an export request: the records, the target folder, the kind of change, the entity
 * and the load number. DadosRedeFast.Exporta and ExportaNumeroCarga fill it.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Comunicacao.Handlers
{
    public class DadosExportacao : EventArgs
    {
        /// <summary>
        /// The members have no explicit values, so an unset TipoExportacao reads as
        /// CodigoListaAlnolor, as in ExportaNumeroCarga's requests.
        /// </summary>
        public enum TipoExportacaoEnum
        {
            CodigoListaAlnolor,
            INCLUSAO,
            ALTERACAO,
            EXCLUSAO
        }

        public List<AbstractTO> ListaVO { get; set; }

        public string PastaParaExportar { get; set; }

        public TipoExportacaoEnum TipoExportacao { get; set; }

        public EntidadeExportacaoEnum EntidadeExportacao { get; set; }

        public int NumeroCarga { get; set; }
    }
}
