using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.WebService.Negocio.MGVService;

namespace Alnolor.MGV6.WebService.Negocio
{
    public static class WSClientHelper
    {
        /// <summary>Cliente do web service na URL, porta e protocolo da loja; guid identifica a sessão.</summary>
        public static bool InicialServico(LojaTO loja, out MGVServiceClient cliente, out string guid)
        {
            guid = Guid.NewGuid().ToString();
            string local;
            return InicialServico((EnumProtocolo)loja.Protocolo, loja.UrlDoWebService, loja.Porta, loja.Nome, out cliente, out local);
        }

        /// <summary>
        /// Cria o cliente do serviço web em endereco:porta, no endereço que a carga remota hospeda
        /// (net.tcp://endereco:porta/MGV6/tcp ou http://endereco:porta/MGV6/soap); local recebe o endereço usado.
        /// </summary>
        public static bool InicialServico(EnumProtocolo protocolo, string endereco, int porta, string nome, out MGVServiceClient cliente, out string local)
        {
            Binding binding = protocolo == EnumProtocolo.Tcp ? (Binding)new NetTcpBinding() : new BasicHttpBinding();
            local = protocolo == EnumProtocolo.Tcp ? string.Format("net.tcp://{0}:{1}/MGV6/tcp", endereco, porta) : string.Format("http://{0}:{1}/MGV6/soap", endereco, porta);
            cliente = new MGVServiceClient(binding, new EndpointAddress(local));
            return true;
        }
    }
}
