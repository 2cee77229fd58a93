/*
 * Supplies nutrition facts for scale transmission. It lists the entries linked to a scale (all of
 * them, or only the changed ones), their counts and the pending deletions, and it fills in the
 * daily value and writes the export file. It then resets the scale's change state. Each query
 * method takes a key into Consultas, not SQL. ValorDiario is set only by AtualizaValoresDiarios,
 * so that method must run before the export for the export to carry the value.
 * MarcaINsParaAtualizadas empties the deletion table, so deletions read after it come back empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class InformacaoNutricionalNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public InformacaoNutricionalNegocio()
        {
        }

        public InformacaoNutricionalNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        /// <summary>
        /// Serves as the shared base of the associated queries and ends in a WHERE clause. The
        /// changed-only variant can therefore append its state filter with AND before the ORDER BY.
        /// </summary>
        private const string Associadas = "SELECT INF.IN_CODIGO, INF.IN_DESCRICAO, INF.IN_PORCAO, INF.IN_VALORENERGETICO FROM TBSUPERVISAOINFONUTRI INF INNER JOIN TBSUPERVISAOBALIN BALIN ON BALIN.IN_CODIGO = INF.IN_CODIGO WHERE BALIN.BAL_CODIGO = @BAL_CODIGO";

        /// <summary>Consultas nomeadas: as informações associadas à balança, as alteradas (estado 2), as excluídas e as quantidades.</summary>
        private static readonly Dictionary<string, string> Consultas = new Dictionary<string, string>
        {
            { "selecionarInfoNutriAssociadasTX", Associadas + " ORDER BY 1" },
            { "selecionarInfoNutriAlteradasAssociadasTX", Associadas + " AND BALIN.BIN_ESTADO = 2 ORDER BY 1" },
            { "selecionarInfoNutriExcluidasTX", "SELECT IN_CODIGO FROM TBEXCLUSAOBALIN WHERE BAL_CODIGO = @BAL_CODIGO ORDER BY 1" },
            { "selecionarQtdInfoNutriAssociadasTX", "SELECT COUNT(*) FROM TBSUPERVISAOBALIN WHERE BAL_CODIGO = @BAL_CODIGO" },
            { "selecionarQtdInfoNutriAlteradasAssociadasTX", "SELECT COUNT(*) FROM TBSUPERVISAOBALIN WHERE BAL_CODIGO = @BAL_CODIGO AND BIN_ESTADO = 2" },
            { "selecionarQtdInfoNutriExcluidasTX", "SELECT COUNT(*) FROM TBEXCLUSAOBALIN WHERE BAL_CODIGO = @BAL_CODIGO" }
        };

        public List<AbstractTO> ConsultaInformacoesAssociadasBalanca(int codigoBalanca, string sql)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            foreach (DataRow linha in Consulta(Consultas[sql], new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new InformacaoNutricionalTO { Codigo = Convert.ToString(linha[0]), Descricao = Convert.ToString(linha[1]), Porcao = Convert.ToString(linha[2]), ValorEnergetico = Convert.ToDecimal(linha[3]) });
            return lista;
        }

        public int ConsultaQtdInformacoesAssociadasBalanca(int codigoBalanca, string sql)
        {
            // Reads the single COUNT(*) cell, so the query behind the key must return at least one
            // row.
            return Convert.ToInt32(Consulta(Consultas[sql], new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows[0][0]);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql, bool alterados)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // Deletion rows carry only the code and leave Descricao null. The export relies on
            // that null to write the code alone.
            foreach (DataRow linha in Consulta(Consultas[sql], new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new InformacaoNutricionalTO { Codigo = Convert.ToString(linha[0]) });
            return lista;
        }

        public void AtualizaValoresDiarios(ref List<AbstractTO> lista)
        {
            // %VD sobre a dieta de referência de 2000 kcal.
            foreach (InformacaoNutricionalTO informacao in lista)
                informacao.ValorDiario = (int)Math.Round(informacao.ValorEnergetico * 100 / 2000);
        }

        public void MarcaINsParaAtualizadas(int codigoBalanca, DateTime dataPreparacao)
        {
            // Sets every link of the scale to state 1. The state-2 queries then return nothing
            // until a link is changed again.
            Executa("UPDATE TBSUPERVISAOBALIN SET BIN_ESTADO = 1 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
            Executa("DELETE FROM TBEXCLUSAOBALIN WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
        }

        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            // A full entry becomes code|description|portion|energy|daily value, with energy
            // written in the invariant culture so that the decimal separator is a dot. A deletion
            // entry becomes the bare code.
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<InformacaoNutricionalTO>().Select(i => i.Descricao == null ? i.Codigo
                : string.Join("|", i.Codigo, i.Descricao, i.Porcao, i.ValorEnergetico.ToString(System.Globalization.CultureInfo.InvariantCulture), i.ValorDiario)));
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
