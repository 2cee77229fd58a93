using System;
using System.ServiceModel;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.WebService.Negocio.MGVService;

namespace Alnolor.MGV6.WebService.Negocio
{
    public static class WSClientHelper
    {
        /// <summary>Cliente do web service na URL e porta da loja (HTTP básico); guid identifica a sessão.</summary>
        public static bool InicialServico(LojaTO loja, out MGVServiceClient cliente, out string guid)
        {
            guid = Guid.NewGuid().ToString();
            try
            {
                UriBuilder uri = new UriBuilder(loja.UrlDoWebService) { Port = loja.Porta };
                cliente = new MGVServiceClient(new BasicHttpBinding(), new EndpointAddress(uri.Uri));
                return true;
            }
            catch (Exception)
            {
                cliente = null;
                return false;
            }
        }
    }
}
