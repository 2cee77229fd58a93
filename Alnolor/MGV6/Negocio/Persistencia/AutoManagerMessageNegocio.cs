using System;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Mensagens para o AutoManager, uma linha "data hora;loja;aplicação;informativa;texto".
    /// </summary>
    public class AutoManagerMessageNegocio : MensagemLogNegocio
    {
        public AutoManagerMessageNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public bool RegistraInformativaSoftware(InformativaEnum informativa, AppsMGV6Enum aplicacao, int codigoLoja, string texto)
        {
            Registra(TipoMsgLogEnum.AutoManager, string.Join(";", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), codigoLoja, aplicacao, informativa, texto));
            return true;
        }
    }
}
