/*
 * Reads the not-yet-exported messages of one type from TBAUTOMANAGERMESSAGE, turns each into one
 * text line, and later flags them as exported. Consulta_Nao_Exportadas carries the row key as text
 * in Codigo. MarcarComoExportada parses that same text back, so it expects the list the query
 * returned.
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
    /// <summary>
    /// Mensagens a exportar em arquivo (tabela TBAUTOMANAGERMESSAGE: AMM_TIPOMSG = valor de TipoMsgLogEnum,
    /// AMM_EXPORTADA 0/1). Mensagem de um aplicativo sai como "data hora;loja;aplicativo;informativa;texto".
    /// </summary>
    public abstract class MensagemLogNegocio : AbstractNegocio
    {
        protected MensagemLogNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBAUTOMANAGERMESSAGE";
        }

        public List<DadosParaExportarTO> Consulta_Nao_Exportadas(TipoMsgLogEnum tipo)
        {
            // Rows come out in ascending AMM_CODIGO order.
            return Consulta("SELECT * FROM TBAUTOMANAGERMESSAGE WHERE AMM_TIPOMSG = @TIPO AND AMM_EXPORTADA = 0 ORDER BY AMM_CODIGO", new SqlParameter("@TIPO", (int)tipo))
                .Tables[0].Rows.Cast<DataRow>().Select(l => new DadosParaExportarTO { Codigo = Texto(l, "AMM_CODIGO"), Mensagem = Mensagem(l) }).ToList();
        }

        private static string Mensagem(DataRow linha)
        {
            // A row with no application is exported as its bare AMM_TEXTO, with no date, store or
            // flags.
            if (linha["AMM_APLICATIVO"] == DBNull.Value)
                return Texto(linha, "AMM_TEXTO");
            // In the format string, '/' and ':' are the current culture's date and time
            // separators. The two enum casts print the member name, or the bare number when no
            // member matches.
            return string.Join(";", Convert.ToDateTime(linha["AMM_DATA"]).ToString("dd/MM/yyyy HH:mm:ss"), Inteiro(linha, "LOJ_CODIGO"),
                (AppsMGV6Enum)Inteiro(linha, "AMM_APLICATIVO"), (InformativaEnum)Inteiro(linha, "AMM_INFORMATIVA"), Texto(linha, "AMM_TEXTO"));
        }

        public void MarcarComoExportada(List<DadosParaExportarTO> mensagens)
        {
            // This runs one UPDATE per message, and an empty list runs nothing. A Codigo that is
            // not an integer throws FormatException before its row is updated.
            foreach (DadosParaExportarTO mensagem in mensagens)
                Executa("UPDATE TBAUTOMANAGERMESSAGE SET AMM_EXPORTADA = 1 WHERE AMM_CODIGO = @CODIGO", new SqlParameter("@CODIGO", int.Parse(mensagem.Codigo)));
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
