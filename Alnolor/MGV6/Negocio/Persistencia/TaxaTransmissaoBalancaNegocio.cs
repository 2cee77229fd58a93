/*
 * Records one transmission measurement for a scale, in bytes and milliseconds, in
 * TBTAXATRANSMISSAOBALANCA. The store constructor marks the instance as a new record, and
 * ObtemParametros takes the values from FTaxaTransmissaoBalancaTO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TaxaTransmissaoBalancaNegocio : AbstractNegocio
    {
        public TaxaTransmissaoBalancaNegocio()
        {
        }

        public TaxaTransmissaoBalancaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBTAXATRANSMISSAOBALANCA";
            // Only this constructor sets NovoRegistro; the parameterless one leaves it as the base
            // class has it.
            NovoRegistro = true;
        }

        /// <summary>
        /// Initialized so callers can fill its fields without creating the TO first.
        /// </summary>
        public TaxaTransmissaoBalancaTO FTaxaTransmissaoBalancaTO { get; set; } = new TaxaTransmissaoBalancaTO();

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            // TTB_DATA is the moment the parameters are built, not a value taken from the TO.
            return new SqlParameter[]
            {
                new SqlParameter("@BAL_CODIGO", FTaxaTransmissaoBalancaTO.CodBalanca),
                new SqlParameter("@TTB_DATA", DateTime.Now),
                new SqlParameter("@TTB_MILISSEGUNDOS", FTaxaTransmissaoBalancaTO.Milissegundos),
                new SqlParameter("@TTB_BYTES", FTaxaTransmissaoBalancaTO.Bytes)
            };
        }
    }
}
