using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ConservacaoNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public ConservacaoNegocio()
        {
        }

        public ConservacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        private const string Associados = "SELECT C.CON_CODIGO, C.CON_TEXTO FROM TBCONSERVACAO C INNER JOIN TBSUPERVISAOBALCON B ON B.CON_CODIGO = C.CON_CODIGO WHERE B.BAL_CODIGO = @BAL_CODIGO";

        /// <summary>Consultas nomeadas: os registros associados à balança, os alterados (estado 2) e os excluídos.</summary>
        private static readonly Dictionary<string, string> Consultas = new Dictionary<string, string>
        {
            { "selecionarConservacoesAssociadasTX", Associados },
            { "selecionarConservacoesAlteradasAssociadasTX", Associados + " AND B.BCO_ESTADO = 2" },
            { "selecionarConservacoesExcluidasTX", "SELECT CON_CODIGO, '' FROM TBEXCLUSAOBALCON WHERE BAL_CODIGO = @BAL_CODIGO" }
        };

        private List<AbstractTO> Registros(string sql, int codigoBalanca)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            foreach (DataRow linha in Consulta(sql + " ORDER BY 1", new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new ConservacaoTO { Codigo = Convert.ToString(linha[0]), Texto = Convert.ToString(linha[1]) });
            return lista;
        }

        public List<AbstractTO> ConsultaConservacoesAssociadasBalanca(int codigoBalanca, string sql)
        {
            return Registros(Consultas[sql], codigoBalanca);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql)
        {
            return Registros(Consultas[sql], codigoBalanca);
        }

        public void MarcaConservacoesParaAtualizadas(int codigoBalanca, DateTime dataPreparacao)
        {
            Executa("UPDATE TBSUPERVISAOBALCON SET BCO_ESTADO = 1 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
            Executa("DELETE FROM TBEXCLUSAOBALCON WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
        }

        /// <summary>Grava a lista no arquivo da pasta FTP da balança: "código|texto" por registro (só o código nas exclusões).</summary>
        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<ConservacaoTO>().Select(r => string.IsNullOrEmpty(r.Texto) ? r.Codigo : r.Codigo + "|" + r.Texto));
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
