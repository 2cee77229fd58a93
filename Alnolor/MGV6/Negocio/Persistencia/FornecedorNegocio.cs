using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class FornecedorNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public FornecedorNegocio()
        {
        }

        public FornecedorNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<AbstractTO> ConsultaFornecedoresAssociadosBalanca(int codigoBalanca, string sql)
        {
            throw new NotImplementedException();
        }

        public int ConsultaQtdInformacoesAssociadasBalanca(int codigoBalanca, string sql)
        {
            throw new NotImplementedException();
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql)
        {
            throw new NotImplementedException();
        }

        public void MarcaFornsParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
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
