using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Cadastros de um texto por código que vão às balanças (campos extras 1-4, conservação, fracionadores, fornecedores,
    /// informação extra): a tabela de dados (colunas sigla_CODIGO e sigla_TEXTO), a supervisão por balança
    /// (TBSUPERVISAO + balanca, estado 2 = alterado) e as exclusões por balança (TBEXCLUSAO + balanca). Os chamadores
    /// pedem as consultas pelos nomes que cada classe dá, nesta ordem: associados, alterados, excluídos e, quando há, a
    /// quantidade de cada um dos três.
    /// </summary>
    public abstract class TextoBalancaNegocio<T> : AbstractNegocio, IExportaDadosBalancaFTP where T : CampoExtraTO, new()
    {
        private readonly string supervisao, exclusao, estado;

        private readonly Dictionary<string, string> consultas = new Dictionary<string, string>();

        protected TextoBalancaNegocio(string tabela, string sigla, string balanca, string colunaEstado, params string[] nomes)
        {
            supervisao = "TBSUPERVISAO" + balanca;
            exclusao = "TBEXCLUSAO" + balanca;
            estado = colunaEstado;
            string associados = string.Format("SELECT C.{1}_CODIGO, C.{1}_TEXTO FROM {0} C INNER JOIN {2} B ON B.{1}_CODIGO = C.{1}_CODIGO WHERE B.BAL_CODIGO = @BAL_CODIGO", tabela, sigla, supervisao);
            string quantidade = "SELECT COUNT(*) FROM " + supervisao + " WHERE BAL_CODIGO = @BAL_CODIGO";
            string[] sql =
            {
                associados, associados + " AND B." + estado + " = 2", "SELECT " + sigla + "_CODIGO, '' FROM " + exclusao + " WHERE BAL_CODIGO = @BAL_CODIGO",
                quantidade, quantidade + " AND " + estado + " = 2", "SELECT COUNT(*) FROM " + exclusao + " WHERE BAL_CODIGO = @BAL_CODIGO"
            };
            for (int i = 0; i < nomes.Length; i++)
                consultas.Add(nomes[i], sql[i]);
        }

        /// <summary>Os registros da consulta de nome dado para a balança (só o código nas exclusões).</summary>
        protected List<AbstractTO> Registros(int codigoBalanca, string consulta)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            foreach (DataRow linha in Consulta(consultas[consulta] + " ORDER BY 1", new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new T { Codigo = Convert.ToString(linha[0]), Texto = Convert.ToString(linha[1]) });
            return lista;
        }

        protected int Quantidade(int codigoBalanca, string consulta)
        {
            return Convert.ToInt32(Consulta(consultas[consulta], new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows[0][0]);
        }

        /// <summary>Depois de uma carga: os registros da balança voltam ao estado 1 e as exclusões pendentes somem.</summary>
        protected void MarcaAtualizados(int codigoBalanca)
        {
            Executa("UPDATE " + supervisao + " SET " + estado + " = 1 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
            Executa("DELETE FROM " + exclusao + " WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
        }

        /// <summary>Grava a lista no arquivo da pasta FTP da balança: "código|texto" por registro (só o código nas exclusões).</summary>
        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<CampoExtraTO>().Select(r => string.IsNullOrEmpty(r.Texto) ? r.Codigo : r.Codigo + "|" + r.Texto));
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
