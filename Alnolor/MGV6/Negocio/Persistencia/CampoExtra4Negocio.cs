using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class CampoExtra4Negocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public CampoExtra4Negocio()
        {
        }

        public CampoExtra4Negocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        private const string Associados = "SELECT C.CE4_CODIGO, C.CE4_TEXTO FROM TBCAMPOEXTRA4 C INNER JOIN TBSUPERVISAOBALCE4 B ON B.CE4_CODIGO = C.CE4_CODIGO WHERE B.BAL_CODIGO = @BAL_CODIGO";

        /// <summary>Consultas nomeadas: os registros associados à balança, os alterados (estado 2) e os excluídos.</summary>
        private static readonly Dictionary<string, string> Consultas = new Dictionary<string, string>
        {
            { "associados", Associados },
            { "alterados", Associados + " AND B.BCE_ESTADO = 2" },
            { "excluidos", "SELECT CE4_CODIGO, '' FROM TBEXCLUSAOBALCE4 WHERE BAL_CODIGO = @BAL_CODIGO" }
        };

        private List<AbstractTO> Registros(string sql, int codigoBalanca)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            foreach (DataRow linha in Consulta(sql + " ORDER BY 1", new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new CampoExtra4TO { Codigo = Convert.ToString(linha[0]), Texto = Convert.ToString(linha[1]) });
            return lista;
        }

        /// <summary>Campos associados à balança; com somenteAlterados, só os alterados (estado 2).</summary>
        public List<AbstractTO> ConsultaCamposExtras4AssociadosBalanca(int codigoBalanca, bool associados, bool somenteAlterados)
        {
            return Registros(Consultas[somenteAlterados ? "alterados" : "associados"], codigoBalanca);
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca)
        {
            return Registros(Consultas["excluidos"], codigoBalanca);
        }

        public void MarcaCamposExtra4ParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            Executa("UPDATE TBSUPERVISAOBALCE4 SET BCE_ESTADO = 1 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
            Executa("DELETE FROM TBEXCLUSAOBALCE4 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
        }

        /// <summary>Grava a lista no arquivo da pasta FTP da balança: "código|texto" por registro (só o código nas exclusões).</summary>
        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<CampoExtra4TO>().Select(r => string.IsNullOrEmpty(r.Texto) ? r.Codigo : r.Codigo + "|" + r.Texto));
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
