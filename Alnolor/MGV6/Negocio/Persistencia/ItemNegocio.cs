using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Itens (tabela ITEM: CODIGO, DESCRICAO, PRECO).
    /// </summary>
    public class ItemNegocio : AbstractNegocio
    {
        private ItemTO item;

        public ItemNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "ITEM";
            ChavePrimaria = "CODIGO";
        }

        /// <summary>Itens pelo código (texto).</summary>
        public IDictionary<string, AbstractTO> SelecionaDicionarioTOs(bool todos)
        {
            return Consulta("SELECT CODIGO, DESCRICAO, PRECO FROM ITEM").Tables[0].Rows.Cast<DataRow>()
                .ToDictionary(l => Texto(l, "CODIGO"), l => (AbstractTO)new ItemTO { Codigo = Texto(l, "CODIGO"), Descricao = Texto(l, "DESCRICAO"), Preco = (decimal)l["PRECO"] });
        }

        public void AtualizaDados(ItemTO item)
        {
            this.item = item;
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
    }
}
