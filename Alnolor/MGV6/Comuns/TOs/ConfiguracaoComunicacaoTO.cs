/*
 * Carries one communication request: its code, who asked for it and when, its type, the scales
 * involved and, for each data type, which communication option applies.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class ConfiguracaoComunicacaoTO
    {
        public string Codigo { get; set; }

        public DateTime Data { get; set; }

        public int PortaSerialGerencRede { get; set; }

        public string Programa { get; set; }

        public bool Simultaneidade { get; set; }

        public string Solicitante { get; set; }

        public TipoConfiguracaoComunicacaoEnum Tipo { get; set; }

        /// <summary>
        /// Starts empty, so callers can add entries without creating the dictionary. Each data type
        /// maps to at most one option.
        /// </summary>
        public Dictionary<TipoDadoEnum, OpcoesComunicacaoEnum> ListaOpcoesComunicacao { get; set; } = new Dictionary<TipoDadoEnum, OpcoesComunicacaoEnum>();

        /// <summary>Códigos das balanças do pedido.</summary>
        public List<int> Balancas { get; set; } = new List<int>();
    }
}
