using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class FracionadorNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public FracionadorNegocio()
        {
        }

        public FracionadorNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        private const string Associados = "SELECT C.FRA_CODIGO, C.FRA_TEXTO FROM TBFRACIONADOR C INNER JOIN TBSUPERVISAOBALFRA B ON B.FRA_CODIGO = C.FRA_CODIGO WHERE B.BAL_CODIGO = @BAL_CODIGO";

        /// <summary>Consultas nomeadas: os registros associados à balança, os alterados (estado 2) e os excluídos.</summary>
        private static readonly Dictionary<string, string> Consultas = new Dictionary<string, string>
        {
            { "selecionarFracionadoresAssociadosTX", Associados },
            { "selecionarFracionadoresAlteradosAssociadosTX", Associados + " AND B.BFR_ESTADO = 2" },
            { "selecionarFracionadoresExcluidosTX", "SELECT FRA_CODIGO, '' FROM TBEXCLUSAOBALFRA WHERE BAL_CODIGO = @BAL_CODIGO" }
        };

        private List<AbstractTO> Registros(string sql, int codigoBalanca)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            foreach (DataRow linha in Consulta(sql + " ORDER BY 1", new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new FracionadorTO { Codigo = Convert.ToString(linha[0]), Texto = Convert.ToString(linha[1]) });
            return lista;
        }

        public List<AbstractTO> ConsultaFracionadoresAssociadasBalanca(int codigoBalanca, string sql)
        {
            return Registros(Consultas[sql], codigoBalanca);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql)
        {
            return Registros(Consultas[sql], codigoBalanca);
        }

        public void MarcaFracionadoresParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            Executa("UPDATE TBSUPERVISAOBALFRA SET BFR_ESTADO = 1 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
            Executa("DELETE FROM TBEXCLUSAOBALFRA WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
        }

        /// <summary>Grava a lista no arquivo da pasta FTP da balança: "código|texto" por registro (só o código nas exclusões).</summary>
        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<FracionadorTO>().Select(r => string.IsNullOrEmpty(r.Texto) ? r.Codigo : r.Codigo + "|" + r.Texto));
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
