using System;

namespace Alnolor.MGV6.Negocio.Controller
{
    public static class EnvioEMailController
    {
        /// <summary>E-mail do cadastro codigoEmail; o envio é do próximo passo da sincronização.</summary>
        public static void FazEnvioEmail(int codigoEmail, string assunto, string html)
        {
            throw new NotImplementedException();
        }
    }
}
