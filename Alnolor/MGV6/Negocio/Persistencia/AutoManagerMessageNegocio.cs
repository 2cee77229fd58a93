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
            ApagaAnteriores("AMM_DATA", 30, "AMM_TIPOMSG = " + (int)tipo);
        }

        public void RegistraAberturaTerminal(int codigoBalanca)
        {
            throw new NotImplementedException();
        }

        public void FazAberturaTodasAsBalancas()
        {
            throw new NotImplementedException();
        }

        public void RegistraInventario(int codigoBalanca)
        {
            throw new NotImplementedException();
        }
    }
}
