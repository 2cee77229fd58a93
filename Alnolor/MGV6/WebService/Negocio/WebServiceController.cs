using System;
using System.Net.Sockets;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.WebService.Negocio
{
    public static class WebServiceController
    {
        /// <summary>
        /// O serviço web responde quando a porta aceita conexão em até 5 s.
        /// </summary>
        public static bool VerificaConexao(string endereco, int porta, EnumProtocolo protocolo, bool mostraMensagem)
        {
            try
            {
                using (TcpClient cliente = new TcpClient())
                    return cliente.ConnectAsync(endereco, porta).Wait(5000) && cliente.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
