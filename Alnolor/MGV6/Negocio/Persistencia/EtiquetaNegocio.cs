using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class EtiquetaNegocio : AbstractNegocio
    {
        public EtiquetaNegocio()
        {
        }

        public EtiquetaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public EtiquetaTO etiquetaTO { get; set; }

        public IEnumerable<AbstractTO> SelecionaEtiquetasSecundarias(int codigoEtiqueta, bool ativas)
        {
            throw new NotImplementedException();
        }

        public AbstractTO SelecionaEtqPorNumero(int numero, bool ativas)
        {
            throw new NotImplementedException();
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
