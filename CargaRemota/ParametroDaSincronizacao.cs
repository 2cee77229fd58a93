/*
 * Carries the services, source keywords, source store code, import number and selected data types
 * that every SincronizacaoDados subclass reads.
 */
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using System.Collections.Generic;
using Alnolor.MGV6.WebService.Negocio.MGVService;
using System.Linq;
using Alnolor.MGV6.WCF;

namespace CargaRemota
{
    public class ParametroDaSincronizacao
    {
        public MGVService MGVServiceGlobal { get; set; }
        public MGVServiceClient MGVServiceLoja { get; set; }        
        public string PalavraChaveOrigem  { get; set; }
        public string PalavraChaveDestino { get; set; }
        public int CodigoDaLojaDeOrigem { get; set; }
        public List<AbstractTO> TipoDeDados { get; set; }

        /// <summary>
        /// True only if some selected item's Codigo, converted to int, equals the enum's numeric
        /// value; a null or empty list gives false.
        /// </summary>
        public bool VerificaTipo(TipoDadoEnum tipo)
        {
            var retorno = false;

            if (TipoDeDados != null && TipoDeDados.Any())
                retorno = TipoDeDados.Where(p => System.Convert.ToInt32(p.Codigo) == (int)tipo).Count() > 0;

            return retorno;
        }

        public int NumeroDaImportacao { get; set;}
    }
}
