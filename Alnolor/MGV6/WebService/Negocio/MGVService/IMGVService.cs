using System.ServiceModel;

namespace Alnolor.MGV6.WebService.Negocio.MGVService
{
    [ServiceContract]
    public interface IMGVService
    {
        [OperationContract]
        int VerificaCargaAutomatica(int loja, string palavraChave, string balancaIP, int numCarga);
    }
}
