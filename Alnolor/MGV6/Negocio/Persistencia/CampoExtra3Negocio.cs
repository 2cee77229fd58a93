/*
 * Binds the shared base logic to the third extra field. The three query names are fixed here, so
 * callers pick a set with flags instead of passing a name. Every method forwards a scale code to
 * Registros or MarcaAtualizados.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class CampoExtra3Negocio : TextoBalancaNegocio<CampoExtra3TO>
    {
        /// <summary>
        /// The short names passed here are the only ones the methods below can choose from.
        /// </summary>
        public CampoExtra3Negocio()
            : base("TBCAMPOEXTRA3", "CE3", "BALCE3", "BCE_ESTADO", "associados", "alterados", "excluidos")
        {
        }

        public CampoExtra3Negocio(int codigoLoja)
            : this()
        {
            NumeroUnidadeNegocio = codigoLoja;
        }

        /// <summary>Campos associados à balança; com somenteAlterados, só os alterados (estado 2).</summary>
        public List<AbstractTO> ConsultaCamposExtras3AssociadosBalanca(int codigoBalanca, bool associados, bool somenteAlterados)
        {
            // For example, somenteAlterados true reads "alterados", and false reads "associados".
            return Registros(codigoBalanca, somenteAlterados ? "alterados" : "associados");
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca)
        {
            return Registros(codigoBalanca, "excluidos");
        }

        public void MarcaCamposExtra3ParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            MarcaAtualizados(codigoBalanca);
        }
    }
}
