using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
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
            Tabela = "ITEM";
            ChavePrimaria = "CODIGO";
        }

        private ItemTO item;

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
            item = new ItemTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new[] { new SqlParameter("@CODIGO", int.Parse(item.Codigo)), Parametro("@DESCRICAO", item.Descricao), new SqlParameter("@PRECO", item.Preco) };
        }

        /// <summary>Itens pelo código (texto).</summary>
        public IDictionary<string, AbstractTO> SelecionaDicionarioTOs(bool todos)
        {
            return Consulta("SELECT CODIGO, DESCRICAO, PRECO FROM ITEM").Tables[0].Rows.Cast<DataRow>()
                .ToDictionary(l => Texto(l, "CODIGO"), l => (AbstractTO)new ItemTO { Codigo = Texto(l, "CODIGO"), Descricao = Texto(l, "DESCRICAO"), Preco = Convert.ToDecimal(l["PRECO"]) });
        }

        public void AtualizaDados(ItemTO item)
        {
            this.item = item;
        }
    }
}
