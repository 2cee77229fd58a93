using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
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

        private const string Associados = "SELECT C.FOR_CODIGO, C.FOR_TEXTO FROM TBFORNECEDOR C INNER JOIN TBSUPERVISAOBALFOR B ON B.FOR_CODIGO = C.FOR_CODIGO WHERE B.BAL_CODIGO = @BAL_CODIGO";

        /// <summary>Consultas nomeadas: os registros associados à balança, os alterados (estado 2) e os excluídos.</summary>
        private static readonly Dictionary<string, string> Consultas = new Dictionary<string, string>
        {
            { "selecionarFornecedoresAssociadosTX", Associados },
            { "selecionarFornecedoresAlteradosAssociadosTX", Associados + " AND B.BFO_ESTADO = 2" },
            { "selecionarFornecedoresExcluidosTX", "SELECT FOR_CODIGO, '' FROM TBEXCLUSAOBALFOR WHERE BAL_CODIGO = @BAL_CODIGO" },
            { "selecionarQtdFornecedoresAssociadosTX", "SELECT COUNT(*) FROM TBSUPERVISAOBALFOR WHERE BAL_CODIGO = @BAL_CODIGO" },
            { "selecionarQtdFornecedoresAlteradosAssociadosTX", "SELECT COUNT(*) FROM TBSUPERVISAOBALFOR WHERE BAL_CODIGO = @BAL_CODIGO AND BFO_ESTADO = 2" },
            { "selecionarQtdFornecedoresExcluidosTX", "SELECT COUNT(*) FROM TBEXCLUSAOBALFOR WHERE BAL_CODIGO = @BAL_CODIGO" }
        };

        private List<AbstractTO> Registros(string sql, int codigoBalanca)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            foreach (DataRow linha in Consulta(sql + " ORDER BY 1", new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new FornecedorTO { Codigo = Convert.ToString(linha[0]), Texto = Convert.ToString(linha[1]) });
            return lista;
        }

        public List<AbstractTO> ConsultaFornecedoresAssociadosBalanca(int codigoBalanca, string sql)
        {
            return Registros(Consultas[sql], codigoBalanca);
        }

        public int ConsultaQtdInformacoesAssociadasBalanca(int codigoBalanca, string sql)
        {
            return Convert.ToInt32(Consulta(Consultas[sql], new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows[0][0]);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql)
        {
            return Registros(Consultas[sql], codigoBalanca);
        }

        public void MarcaFornsParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            Executa("UPDATE TBSUPERVISAOBALFOR SET BFO_ESTADO = 1 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
            Executa("DELETE FROM TBEXCLUSAOBALFOR WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
        }

        /// <summary>Grava a lista no arquivo da pasta FTP da balança: "código|texto" por registro (só o código nas exclusões).</summary>
        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<FornecedorTO>().Select(r => string.IsNullOrEmpty(r.Texto) ? r.Codigo : r.Codigo + "|" + r.Texto));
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
