/*
 * Reads and writes scale items in TBSUPERVISAOITENS. Scale reads pick a query by key from
 * Consultas and leave out items deactivated on that scale. MarcaItensParaAtualizados then sets the
 * links to state 1 and clears pending deletions. Saving goes through the base class:
 * AtualizaDados(ItemTO) sets the current item, and ObtemParametros builds the code, description
 * and price parameters from it, so the item must be set before Salva.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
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
            // The table and key are set only by this constructor; the parameterless one leaves
            // them as the base class has them.
            Tabela = "TBSUPERVISAOITENS";
            ChavePrimaria = "ITN_CODIGO";
        }

        /// <summary>
        /// This is the item being saved. It stays null until LimpaCampos or AtualizaDados(ItemTO)
        /// runs, and ObtemParametros throws NullReferenceException while it is null.
        /// </summary>
        private ItemTO item;

        public TipoVendaEnum TipoVenda { get; set; }

        /// <summary>
        /// Ends in a WHERE clause so that the state filters can be appended with AND. The NOT
        /// EXISTS drops items listed in TBBALITEMDESATIVADO for the same scale.
        /// </summary>
        private const string ItensDaBalanca = "SELECT I.* FROM TBSUPERVISAOITENS I INNER JOIN TBSUPERVISAOITEMBALANCA IB ON IB.ITN_CODIGO = I.ITN_CODIGO WHERE IB.BAL_CODIGO = @BAL_CODIGO AND NOT EXISTS (SELECT BID.BID_CODIGO FROM TBBALITEMDESATIVADO BID WHERE BID.BAL_CODIGO = IB.BAL_CODIGO AND BID.ITN_CODIGO = IB.ITN_CODIGO)";

        /// <summary>Consultas nomeadas dos itens por balança: todos os associados, os alterados (estado 2) e os de preço alterado (estado 3).</summary>
        private static readonly Dictionary<string, string> Consultas = new Dictionary<string, string>
        {
            { "itensAssociadosBalancaTx", ItensDaBalanca },
            { "itensAlteradosBalancaTx", ItensDaBalanca + " AND IB.ITB_ESTADO = 2" },
            { "precosAlteradosBalancaTx", ItensDaBalanca + " AND IB.ITB_ESTADO = 3" },
            { "itensExcluidosBalancaTx", "SELECT ITN_CODIGO FROM TBEXCLUSAOITEMBALANCA WHERE BAL_CODIGO = @BAL_CODIGO" }
        };

        /// <summary>Localiza o item da supervisão (TBSUPERVISAOITENS) pela coluna dada, com o código em texto, e carrega o tipo de venda.</summary>
        public new bool Localiza(string campo, string valor, SqlTransaction transacao)
        {
            // The value is converted with Convert.ToInt32, so non-numeric text throws
            // FormatException before any query runs. The column name goes into the SQL text as
            // given, so it must be a column of the table.
            DataRow linha = ConsultaLinha("SELECT * FROM TBSUPERVISAOITENS WHERE " + campo + " = @VALOR", new SqlParameter("@VALOR", Convert.ToInt32(valor)));
            if (linha == null)
                return false;
            TipoVenda = (TipoVendaEnum)Inteiro(linha, "ITN_TIPOVENDA");
            return true;
        }

        public List<AbstractTO> SelecionaTOs()
        {
            return Itens(Consulta("SELECT * FROM TBSUPERVISAOITENS ORDER BY ITN_CODIGO"));
        }

        public List<AbstractTO> ConsultaItensBalanca(int codigoBalanca, string sql, bool alterados = false)
        {
            return Itens(Consulta(Consultas[sql] + " ORDER BY I.ITN_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca)));
        }

        public int ConsultaQtdItensBalanca(int codigoBalanca, string sql)
        {
            // Unlike the other methods here, sql is the SQL text itself, not a key into Consultas.
            // The first cell of the first row is the count.
            return Convert.ToInt32(Consulta(sql, new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows[0][0]);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql, bool alterados)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            foreach (DataRow linha in Consulta(Consultas[sql], new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new ItemTO { Codigo = Convert.ToString(linha[0]) });
            return lista;
        }

        /// <summary>Marca os itens da balança como enviados (estado 1) e esquece as exclusões já enviadas.</summary>
        public void MarcaItensParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            // Every link of the scale gets the same send time, which is the preparation date
            // passed in.
            Executa("UPDATE TBSUPERVISAOITEMBALANCA SET ITB_ESTADO = 1, ITB_DATAENVIO = @DATA WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@DATA", dataPreparacao), new SqlParameter("@BAL_CODIGO", codigoBalanca));
            Executa("DELETE FROM TBEXCLUSAOITEMBALANCA WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
        }

        private static List<AbstractTO> Itens(DataSet dados)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // A NULL in any numeric column makes Convert throw, because DBNull converts to no
            // number.
            foreach (DataRow linha in dados.Tables[0].Rows)
                lista.Add(new ItemTO
                {
                    Codigo = Convert.ToString(linha["ITN_CODIGO"]),
                    Descricao = Convert.ToString(linha["ITN_DESCRITIVO"]),
                    Preco = Convert.ToDecimal(linha["ITN_PRECO"]),
                    PrecoPromocional = Convert.ToDecimal(linha["ITN_PRECOPROMOCIONAL"]),
                    CodDepartamento = Convert.ToInt32(linha["DEP_CODIGO"])
                });
            return lista;
        }

        /// <summary>Grava os itens no arquivo da exportação, um por linha: "código|departamento|preço|promoção|descrição".</summary>
        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            // Prices are written in the invariant culture, so 12.5 appears as 12.5 whatever the
            // machine's locale. The description comes last, so a | inside it only adds trailing
            // fields.
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<ItemTO>().Select(i => string.Join("|", i.Codigo, i.CodDepartamento,
                i.Preco.ToString(System.Globalization.CultureInfo.InvariantCulture), i.PrecoPromocional.ToString(System.Globalization.CultureInfo.InvariantCulture), i.Descricao)));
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
            // int.Parse throws if the current item's code is not numeric.
            return new[] { new SqlParameter("@ITN_CODIGO", int.Parse(item.Codigo)), Parametro("@ITN_DESCRITIVO", item.Descricao), new SqlParameter("@ITN_PRECO", item.Preco) };
        }

        /// <summary>Itens pelo código (texto).</summary>
        public IDictionary<string, AbstractTO> SelecionaDicionarioTOs(bool todos)
        {
            // Loads every item and keys it by code. ToDictionary throws ArgumentException if two
            // rows share a code.
            return SelecionaTOs().ToDictionary(i => ((ItemTO)i).Codigo);
        }

        public void AtualizaDados(ItemTO item)
        {
            // Keeps a reference to the TO, not a copy, so later changes to the TO show up in the
            // parameters of the next Salva.
            this.item = item;
        }
    }
}
