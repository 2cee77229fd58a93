/*
 * Binds the shared text-per-scale base logic to the second extra field. The constructor gives the
 * base its table, prefixes, state column and three query names. The public methods forward a scale
 * code and a query name to Registros, or a scale code to MarcaAtualizados.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class CampoExtra2Negocio : TextoBalancaNegocio<CampoExtra2TO>
    {
        public CampoExtra2Negocio()
            : base("TBCAMPOEXTRA2", "CE2", "BALCE2", "BCE_ESTADO", "selecionarCamposExtra2AssociadosTX", "selecionarCamposExtra2AlteradosAssociadosTX", "selecionarCamposExtra2ExcluidosTX")
        {
        }

        /// <summary>
        /// Chains to this() so the base names are in place before the store number is assigned.
        /// </summary>
        public CampoExtra2Negocio(int codigoLoja)
            : this()
        {
            NumeroUnidadeNegocio = codigoLoja;
        }

        public List<AbstractTO> ConsultaCamposExtras2AssociadosBalanca(int codigoBalanca, string sql)
        {
            return Registros(codigoBalanca, sql);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql, bool alterados)
        {
            return Registros(codigoBalanca, sql);
        }

        public void MarcaCamposExtra2ParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            MarcaAtualizados(codigoBalanca);
        }
    }
}
