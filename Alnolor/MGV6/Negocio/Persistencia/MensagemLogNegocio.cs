using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Mensagens a exportar em arquivo (tabela MENSAGEM_LOG: TIPO = nome do valor de TipoMsgLogEnum, EXPORTADA 0/1).
    /// </summary>
    public abstract class MensagemLogNegocio : AbstractNegocio
    {
        protected MensagemLogNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public List<DadosParaExportarTO> Consulta_Nao_Exportadas(TipoMsgLogEnum tipo)
        {
            return Consulta("SELECT CODIGO, MENSAGEM FROM MENSAGEM_LOG WHERE TIPO = @TIPO AND EXPORTADA = 0 ORDER BY CODIGO", new SqlParameter("@TIPO", tipo.ToString()))
                .Tables[0].Rows.Cast<DataRow>().Select(l => new DadosParaExportarTO { Codigo = Texto(l, "CODIGO"), Mensagem = Texto(l, "MENSAGEM") }).ToList();
        }

        public void MarcarComoExportada(List<DadosParaExportarTO> mensagens)
        {
            foreach (DadosParaExportarTO mensagem in mensagens)
                Executa("UPDATE MENSAGEM_LOG SET EXPORTADA = 1 WHERE CODIGO = @CODIGO", new SqlParameter("@CODIGO", int.Parse(mensagem.Codigo)));
        }

        protected void Registra(TipoMsgLogEnum tipo, string mensagem)
        {
            Executa("INSERT INTO MENSAGEM_LOG (TIPO, MENSAGEM, EXPORTADA, DATA) VALUES (@TIPO, @MENSAGEM, 0, CURRENT_TIMESTAMP)",
                new SqlParameter("@TIPO", tipo.ToString()), new SqlParameter("@MENSAGEM", mensagem));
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
