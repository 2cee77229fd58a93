/*
 * Manages TBPRECOFUTURO rows. It deletes rows dated before a given day, lists the rows of one
 * calendar day, and deletes one row by the code held in Entidade. It also supplies item, price and
 * date parameters from Entidade for the base class. Entidade has no initial value, so LimpaCampos
 * or the caller must set it before Exclui or ObtemParametros run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Preços futuros (tabela TBPRECOFUTURO: CODIGO, CODIGO_ITEM, PRECO, DATA): o preço que o item passa a ter na data.
    /// </summary>
    public class PrecoFuturoNegocio : AbstractNegocio
    {
        public PrecoFuturoNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBPRECOFUTURO";
        }

        public PrecoFuturoTO Entidade { get; set; }

        public void ExcluiPrecoAntigos(DateTime data)
        {
            // Only the date part of the argument is used, so rows dated from midnight of that day
            // on are kept, and everything earlier is deleted.
            Executa("DELETE FROM TBPRECOFUTURO WHERE DATA < @DATA", new SqlParameter("@DATA", data.Date));
        }

        public List<AbstractTO> SelecionaPrecoPorData(DateTime data)
        {
            // The half-open range from the day's midnight up to, but not including, the next
            // midnight catches every time of that day. For example, a day D at 14:30 selects D
            // 00:00 up to D+1 00:00.
            return Consulta("SELECT CODIGO, CODIGO_ITEM, PRECO, DATA FROM TBPRECOFUTURO WHERE DATA >= @INICIO AND DATA < @FIM",
                    new SqlParameter("@INICIO", data.Date), new SqlParameter("@FIM", data.Date.AddDays(1)))
                .Tables[0].Rows.Cast<DataRow>()
                .Select(l => (AbstractTO)new PrecoFuturoTO { Codigo = Texto(l, "CODIGO"), CodigoItem = Inteiro(l, "CODIGO_ITEM"), Preco = (decimal)l["PRECO"], Data = Convert.ToDateTime(l["DATA"]) })
                .ToList();
        }

        public void Exclui()
        {
            // Entidade.Codigo is text and is parsed to int here, so a non-numeric code throws
            // FormatException before any SQL runs.
            Executa("DELETE FROM TBPRECOFUTURO WHERE CODIGO = @CODIGO", new SqlParameter("@CODIGO", int.Parse(Entidade.Codigo)));
        }

        public override void LimpaCampos()
        {
            Entidade = new PrecoFuturoTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        /// <summary>Para incluir (CODIGO é gerado pelo banco).</summary>
        protected override SqlParameter[] ObtemParametros()
        {
            return new[] { new SqlParameter("@CODIGO_ITEM", Entidade.CodigoItem), new SqlParameter("@PRECO", Entidade.Preco), new SqlParameter("@DATA", Entidade.Data) };
        }
    }
}
