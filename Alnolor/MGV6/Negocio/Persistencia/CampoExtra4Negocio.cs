using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class CampoExtra4Negocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public CampoExtra4Negocio()
        {
        }

        public CampoExtra4Negocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<AbstractTO> ConsultaCamposExtras4AssociadosBalanca(int codigoBalanca, bool alterados, bool completa)
        {
            throw new NotImplementedException();
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca)
        {
            throw new NotImplementedException();
        }

        public void MarcaCamposExtra4ParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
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
