/*
 * Binds the shared base logic to the fourth extra field. The three query names are fixed here, so
 * callers pick a set with flags instead of passing a name. Every method forwards a scale code to
 * Registros or MarcaAtualizados.
 */
using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class CampoExtra4Negocio : TextoBalancaNegocio<CampoExtra4TO>
    {
        /// <summary>
        /// The short names passed here are the only ones the methods below can choose from.
        /// </summary>
        public CampoExtra4Negocio()
            : base("TBCAMPOEXTRA4", "CE4", "BALCE4", "BCE_ESTADO", "associados", "alterados", "excluidos")
        {
        }

        public CampoExtra4Negocio(int codigoLoja)
            : this()
        {
            NumeroUnidadeNegocio = codigoLoja;
        }

        /// <summary>Campos associados à balança; com somenteAlterados, só os alterados (estado 2).</summary>
        public List<AbstractTO> ConsultaCamposExtras4AssociadosBalanca(int codigoBalanca, bool associados, bool somenteAlterados)
        {
            // For example, somenteAlterados true reads "alterados", and false reads "associados".
            return Registros(codigoBalanca, somenteAlterados ? "alterados" : "associados");
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca)
        {
            return Registros(codigoBalanca, "excluidos");
        }

        public void MarcaCamposExtra4ParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            MarcaAtualizados(codigoBalanca);
        }
    }
}
