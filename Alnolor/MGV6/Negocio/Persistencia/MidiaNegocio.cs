/*
 * Selects the media linked to a scale through TBSUPERVISAOBALMIDIA and writes them to a
 * pipe-separated file for the scale's FTP export. A link state of 2 marks the rows a changes-only
 * query returns. MarcaMidiasParaAtualizados sets every link of the scale to 1 and empties its
 * pending exclusions, so later changes-only queries return nothing until links go back to 2.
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
    public class MidiaNegocio : AbstractNegocio, IExportaDadosBalancaFTP
    {
        public MidiaNegocio()
        {
        }

        public MidiaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        public List<AbstractTO> SelecionaMidiasAssociadasBalancaEItem(int codigoBalanca, bool alterados)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // ORDER BY 1 sorts by MID_CODIGO. Convert.ToString turns a DBNull description into an
            // empty string, never null.
            foreach (DataRow linha in Consulta("SELECT M.MID_CODIGO, M.MID_DESCRICAO, M.MID_ARQUIVO FROM TBMIDIA M INNER JOIN TBSUPERVISAOBALMIDIA B ON B.MID_CODIGO = M.MID_CODIGO WHERE B.BAL_CODIGO = @BAL_CODIGO" + (alterados ? " AND B.BMI_ESTADO = 2" : "") + " ORDER BY 1", new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new MidiaTO { Codigo = Convert.ToString(linha[0]), Descricao = Convert.ToString(linha[1]), Arquivo = Convert.ToString(linha[2]) });
            return lista;
        }

        public List<AbstractTO> ConsultaInformacaoAExcluir(int codigoBalanca, string sql, bool alterados)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // The caller's SQL must use @BAL_CODIGO and return the media code as its first column.
            // Only Codigo is filled, which leaves Descricao null.
            foreach (DataRow linha in Consulta(sql, new SqlParameter("@BAL_CODIGO", codigoBalanca)).Tables[0].Rows)
                lista.Add(new MidiaTO { Codigo = Convert.ToString(linha[0]) });
            return lista;
        }

        public void MarcaMidiasParaAtualizados(int codigoBalanca, DateTime dataPreparacao)
        {
            Executa("UPDATE TBSUPERVISAOBALMIDIA SET BMI_ESTADO = 1 WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
            Executa("DELETE FROM TBEXCLUSAOBALMIDIA WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigoBalanca));
        }

        public void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista)
        {
            // Entries with a null Descricao, as built by ConsultaInformacaoAExcluir, are written
            // as the code alone. Other entries are written as code|description|file. The file is
            // overwritten, and a non-MidiaTO item throws InvalidCastException.
            System.IO.File.WriteAllLines(exportacao.CaminhoArquivo, lista.Cast<MidiaTO>().Select(m => m.Descricao == null ? m.Codigo : m.Codigo + "|" + m.Descricao + "|" + m.Arquivo));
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
