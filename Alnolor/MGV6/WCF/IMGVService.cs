using System.ServiceModel;
using System.ServiceModel.Web;
using Alnolor.MGV6.Comuns.EntidadesImportacao;

namespace Alnolor.MGV6.WCF
{
    [ServiceContract]
    public interface IMGVService
    {
        /// <summary>Abre uma importação na loja; Codigo do retorno é o número da importação.</summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp IniciaImportacao(int loja, string palavraChave, int total, int tipo);

        /// <summary>Transações das balanças como chegaram (uma por elemento).</summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        void ImportaTransacoesLoja(int numeroImportacao, byte[][] transacoes);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        void FinalizaImportacao(int numeroImportacao);

        [OperationContract]
        int VerificaCargaAutomatica(int loja, string palavraChave, string balancaIP, int numCarga);
    }
}
