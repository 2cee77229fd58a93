/*
 * Scale record that adds to AbstractTO's Codigo a network address and port, department and label
 * codes, device credentials and the last communication state.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class BalancaTO : AbstractTO
    {
        public int NumeroCargaPrograma { get; set; }

        public int CodTipoBalanca { get; set; }

        public string DeviceId { get; set; }

        public string SharedKey { get; set; }
        public bool Ativa { get; set; }

        public int CodDepartamento { get; set; }

        /// <summary>
        /// Nullable, so null means no value, unlike the int codes around it, which default to 0.
        /// </summary>
        public int? CodEtiquetLoja { get; set; }

        public int CodParametro { get; set; }

        public string EnderecoIP { get; set; }

        public int MeioComunicacao { get; set; }

        public string Observacao { get; set; }


        public InformacoesDMPTO InformacoesDMP { get; set; }

        public bool PossuiDadosDMP { get; set; }

        /// <summary>
        /// A new object starts at DESCONHECIDA, the member with value 0.
        /// </summary>
        public EstadoBalancaControleEnum EstadoUltimaCom { get; set; }

        /// <summary>
        /// Null until a time is assigned.
        /// </summary>
        public DateTime? DataUltimaComunicacaoGW { get; set; }
        public int Porta { get; set; }
    }
}
