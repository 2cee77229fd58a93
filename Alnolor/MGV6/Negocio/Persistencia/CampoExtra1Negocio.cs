using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class CampoExtra1Negocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public CampoExtra1Negocio()
        {
        }

        public CampoExtra1Negocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        private const string Associados = "SELECT C.CE1_CODIGO, C.CE1_TEXTO FROM TBCAMPOEXTRA1 C INNER JOIN TBSUPERVISAOBALCE1 B ON B.CE1_CODIGO = C.CE1_CODIGO WHERE B.BAL_CODIGO = @BAL_CODIGO";

        /// <summary>Consultas nomeadas: os campos associados à balança, os alterados (estado 2) e os excluídos.</summary>
        private static readonly Dictionary<string, string> Consultas = new Dictionary<string, string>
        {
            { "selecionarCamposExtra1AssociadosTX", Associados },
            { "selecionarCamposExtra1AlteradosAssociadosTX", Associados + " AND B.BCE_ESTADO = 2" },
            { "selecionarCamposExtra1ExcluidosTX", "SELECT CE1_CODIGO, '' FROM TBEXCLUSAOBALCE1 WHERE BAL_CODIGO = @BAL_CODIGO" }
        };

        public List<AbstractTO> ConsultaCamposExtras1AssociadosBalanca(int codigoBalanca, string sql)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            foreach (DataRow linha in Consulta(Consultas[sql] + " ORDER BY 1", new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new CampoExtraTO { Codigo = Convert.ToString(linha[0]), Texto = Convert.ToString(linha[1]) });
            return lista;
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql, bool alterados)
        {
            return ConsultaCamposExtras1AssociadosBalanca(codigoBalanca, sql);
        }

        public void MarcaCamposExtra1ParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            Executa("UPDATE TBSUPERVISAOBALCE1 SET BCE_ESTADO = 1 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
            Executa("DELETE FROM TBEXCLUSAOBALCE1 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
        }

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
