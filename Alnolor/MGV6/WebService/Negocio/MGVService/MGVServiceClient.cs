using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Alnolor.MGV6.WebService.Negocio.MGVService
{
    /// <summary>Cliente WCF do web service do MGV6 Global.</summary>
    public class MGVServiceClient : ClientBase<IMGVService>
    {
        public MGVServiceClient(Binding binding, EndpointAddress endereco) : base(binding, endereco)
        {
        }

        public void VerificaCargaAutomatica(out int numeroCarga, int loja, string palavraChave, string balancaIP, int numCarga)
        {
            numeroCarga = Channel.VerificaCargaAutomatica(loja, palavraChave, balancaIP, numCarga);
        }
    }
}
