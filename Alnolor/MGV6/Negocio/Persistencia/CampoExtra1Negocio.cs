/*
 * Binds the shared text-per-scale base logic to the first extra field. The constructor gives the
 * base its table, prefixes, state column and three query names. The public methods forward a scale
 * code and a query name to Registros, or a scale code to MarcaAtualizados.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class CampoExtra1Negocio : TextoBalancaNegocio<CampoExtraTO>
    {
        public CampoExtra1Negocio()
            : base("TBCAMPOEXTRA1", "CE1", "BALCE1", "BCE_ESTADO", "selecionarCamposExtra1AssociadosTX", "selecionarCamposExtra1AlteradosAssociadosTX", "selecionarCamposExtra1ExcluidosTX")
        {
        }

        /// <summary>
        /// Chains to this() so the base names are in place before the store number is assigned.
        /// </summary>
        public CampoExtra1Negocio(int codigoLoja)
            : this()
        {
            NumeroUnidadeNegocio = codigoLoja;
        }

        public List<AbstractTO> ConsultaCamposExtras1AssociadosBalanca(int codigoBalanca, string sql)
        {
            return Registros(codigoBalanca, sql);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql, bool alterados)
        {
            return Registros(codigoBalanca, sql);
        }

        public void MarcaCamposExtra1ParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            MarcaAtualizados(codigoBalanca);
        }
    }
}
