using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ItemNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public ItemNegocio()
        {
        }

        public ItemNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public TipoVendaEnum TipoVenda { get; set; }

        public List<AbstractTO> SelecionaTOs()
        {
            throw new NotImplementedException();
        }

        public List<AbstractTO> ConsultaItensBalanca(int codigoBalanca, string sql, bool alterados = false)
        {
            throw new NotImplementedException();
        }

        public int ConsultaQtdItensBalanca(int codigoBalanca, string sql)
        {
            throw new NotImplementedException();
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql, bool alterados)
        {
            throw new NotImplementedException();
        }

        public void MarcaItensParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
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
