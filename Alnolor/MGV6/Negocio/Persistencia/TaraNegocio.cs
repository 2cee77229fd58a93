using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TaraNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public TaraNegocio()
        {
        }

        public TaraNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<AbstractTO> ConsultaTarasAssociadasBalanca(int codigoBalanca)
        {
            throw new NotImplementedException();
        }

        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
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
