using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Mensagens para o AutoManager (tabela TBAUTOMANAGERMESSAGE).</summary>
    public class AutoManagerMessageNegocio : MensagemLogNegocio
    {
        public AutoManagerMessageNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        /// <summary>
        /// Registra o aviso de um aplicativo (ligado, desligado, ...) para a loja.
        /// </summary>
        public bool RegistraInformativaSoftware(InformativaEnum informativa, AppsMGV6Enum aplicativo, int loja, string texto)
        {
            Executa("INSERT INTO TBAUTOMANAGERMESSAGE (AMM_DATA, AMM_TIPOMSG, AMM_INFORMATIVA, AMM_APLICATIVO, LOJ_CODIGO, AMM_TEXTO, AMM_EXPORTADA) VALUES (CURRENT_TIMESTAMP, @TIPO, @INFORMATIVA, @APLICATIVO, @LOJA, @TEXTO, 0)",
                new SqlParameter("@TIPO", (object)(int)TipoMsgLogEnum.AutoManager), new SqlParameter("@INFORMATIVA", (int)informativa),
                new SqlParameter("@APLICATIVO", (int)aplicativo), new SqlParameter("@LOJA", loja), new SqlParameter("@TEXTO", texto));
            return true;
        }

        /// <summary>
        /// Apaga as mensagens do tipo com mais de 30 dias.
        /// </summary>
        public void ApagaMensagensVelhas(TipoMsgLogEnum tipo)
        {
            ApagaAnteriores("AMM_DATA", 30, "AMM_TIPOMSG = @TIPOMSG", new SqlParameter("@TIPOMSG", (int)tipo));
        }

        /// <summary>
        /// Registra, para o AutoManager, uma linha "data hora;loja;texto" (sem aplicativo: exportada como está).
        /// </summary>
        public void RegistraTexto(string texto)
        {
            Executa("INSERT INTO TBAUTOMANAGERMESSAGE (AMM_DATA, AMM_TIPOMSG, LOJ_CODIGO, AMM_TEXTO, AMM_EXPORTADA) VALUES (CURRENT_TIMESTAMP, @TIPO, @LOJA, @TEXTO, 0)",
                new SqlParameter("@TIPO", (object)(int)TipoMsgLogEnum.AutoManager), new SqlParameter("@LOJA", NumeroUnidadeNegocio),
                new SqlParameter("@TEXTO", string.Join(";", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), NumeroUnidadeNegocio, texto)));
        }

        /// <summary>Abertura deste computador como terminal da loja.</summary>
        public void RegistraAberturaTerminal(int codigoLoja)
        {
            RegistraTexto("TERMINAL;" + Environment.MachineName);
        }

        /// <summary>Abertura de cada balança ativa da loja (código e endereço).</summary>
        public void FazAberturaTodasAsBalancas()
        {
            foreach (DataRow balanca in Consulta("SELECT BAL_CODIGO, BAL_ENDERECOIP FROM TBBALANCA WHERE BAL_ATIVA <> 0 ORDER BY BAL_CODIGO").Tables[0].Rows)
                RegistraTexto("BALANCA;" + balanca[0] + ";" + balanca[1]);
        }

        /// <summary>Detecção do AutoManager: quantas balanças ativas a loja tem.</summary>
        public void RegistraInventario(int codigoLoja)
        {
            RegistraTexto("INVENTARIO;" + Consulta("SELECT COUNT(*) FROM TBBALANCA WHERE BAL_ATIVA <> 0").Tables[0].Rows[0][0]);
        }
    }
}
