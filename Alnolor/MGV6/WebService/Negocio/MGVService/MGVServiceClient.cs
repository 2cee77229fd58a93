/*
 * Every remote operation goes through Chama, which hands the call to the ClientBase channel and
 * afterwards puts back the ambient transaction the thread had before. Operations that return
 * nothing are wrapped in lambdas that return true, so the same generic helper serves them. An
 * import starts with IniciaImportacao, whose Codigo numbers the Importa* calls that follow, and
 * ends with FinalizaImportacao, as SincronizaDadosDaLoja does. WSClientHelper.InicialServico
 * creates the instances and picks the binding and endpoint from the protocol.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Transactions;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.WCF;

namespace Alnolor.MGV6.WebService.Negocio.MGVService
{
    /// <summary>
    /// Cliente do serviço web do MGV 6 (de uma loja ou do MGV 6 Global, que o GerenciadorWeb consulta na carga automática).
    /// </summary>
    public class MGVServiceClient : ClientBase<IMGVService>
    {
        /// <summary>
        /// Binding and address arrive ready-made: WSClientHelper passes NetTcpBinding with a
        /// net.tcp address for Tcp, and BasicHttpBinding with an http address otherwise.
        /// </summary>
        public MGVServiceClient(Binding binding, EndpointAddress endereco) : base(binding, endereco)
        {
        }

        /// <summary>
        /// Faz a chamada e devolve à thread a transação de ambiente que ela tinha: o cliente WCF do Mono deixa uma
        /// transação ativa em Transaction.Current, e as conexões que a thread abrisse depois entrariam nela.
        /// </summary>
        private T Chama<T>(Func<IMGVService, T> chamada)
        {
            // Captured before the call so the finally block can put it back; if the thread had no
            // ambient transaction, this is null and null is written back.
            Transaction anterior = Transaction.Current;
            try
            {
                // Channel is the ClientBase proxy for IMGVService; an exception from the remote
                // call still reaches the caller, after the finally block has run.
                return chamada(Channel);
            }
            finally
            {
                // Runs on success and on failure, so a failed call never leaves a different
                // ambient transaction on the thread.
                Transaction.Current = anterior;
            }
        }

        public ERetornoImp IniciaImportacao(int loja, string palavraChave, int total, int tipo)
        {
            // The returned ERetornoImp carries Importado, Msg and Codigo; SincronizaDadosDaLoja
            // stops when Importado is false and otherwise uses Codigo as numeroImportacao for the
            // rest of the import.
            return Chama(c => c.IniciaImportacao(loja, palavraChave, total, tipo));
        }

        public void ImportaTransacoesLoja(int numeroImportacao, byte[][] transacoes)
        {
            // The true only lets the void operation fit Func<IMGVService, T>; Chama's result is
            // discarded here and in FinalizaImportacao.
            Chama(c => { c.ImportaTransacoesLoja(numeroImportacao, transacoes); return true; });
        }

        public void FinalizaImportacao(int numeroImportacao)
        {
            Chama(c => { c.FinalizaImportacao(numeroImportacao); return true; });
        }

        public void VerificaCargaAutomatica(out int numeroCarga, int loja, string palavraChave, string balancaIP, int numCarga)
        {
            // numCarga goes to the service as input, and the service's return value is what is
            // written to numeroCarga.
            numeroCarga = Chama(c => c.VerificaCargaAutomatica(loja, palavraChave, balancaIP, numCarga));
        }

        public ERetornoImp[] ImportaBalanca(int numeroImportacao, BalancaTO[] dados)
        {
            // Each Importa* method forwards its array unchanged under the numeroImportacao from
            // IniciaImportacao and returns the service's ERetornoImp array as it comes.
            return Chama(c => c.ImportaBalanca(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaCampoExtra1(int numeroImportacao, CampoExtra1TO[] dados)
        {
            return Chama(c => c.ImportaCampoExtra1(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaCampoExtra2(int numeroImportacao, CampoExtra2TO[] dados)
        {
            return Chama(c => c.ImportaCampoExtra2(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaCampoExtra3(int numeroImportacao, CampoExtra3TO[] dados)
        {
            return Chama(c => c.ImportaCampoExtra3(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaCampoExtra4(int numeroImportacao, CampoExtra4TO[] dados)
        {
            return Chama(c => c.ImportaCampoExtra4(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaConservacao(int numeroImportacao, ConservacaoTO[] dados)
        {
            return Chama(c => c.ImportaConservacao(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaDepartamento(int numeroImportacao, DepartamentoTO[] dados)
        {
            return Chama(c => c.ImportaDepartamento(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaFornecedor(int numeroImportacao, FornecedorTO[] dados)
        {
            return Chama(c => c.ImportaFornecedor(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaFracionador(int numeroImportacao, FracionadorTO[] dados)
        {
            return Chama(c => c.ImportaFracionador(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaImagem(int numeroImportacao, ImagemTO[] dados)
        {
            return Chama(c => c.ImportaImagem(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaInformacaoExtra(int numeroImportacao, InformacaoExtraTO[] dados)
        {
            return Chama(c => c.ImportaInformacaoExtra(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaInformacaoNutricional(int numeroImportacao, InformacaoNutricionalTO[] dados)
        {
            return Chama(c => c.ImportaInformacaoNutricional(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaItem(int numeroImportacao, ItemTO[] dados)
        {
            return Chama(c => c.ImportaItem(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaMensagensPromocionais(int numeroImportacao, MensagemPublicitariaTO[] dados)
        {
            return Chama(c => c.ImportaMensagensPromocionais(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaOperador(int numeroImportacao, OperadorTO[] dados)
        {
            return Chama(c => c.ImportaOperador(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaParametrosBalanca(int numeroImportacao, ParametroBalancaTO[] dados)
        {
            return Chama(c => c.ImportaParametrosBalanca(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaPercentualGlaciamento(int numeroImportacao, PercentualGlaciamentoTO[] dados)
        {
            return Chama(c => c.ImportaPercentualGlaciamento(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaTaraPre(int numeroImportacao, TaraTO[] dados)
        {
            return Chama(c => c.ImportaTaraPre(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaTeclado(int numeroImportacao, TecladoTO[] dados)
        {
            return Chama(c => c.ImportaTeclado(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaTextoGenerico(int numeroImportacao, TextoGenericoTO[] dados)
        {
            return Chama(c => c.ImportaTextoGenerico(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaMidia(int numeroImportacao, MidiaTO midia)
        {
            // Unlike the other Importa* calls, media is sent as a single MidiaTO rather than an
            // array.
            return Chama(c => c.ImportaMidia(numeroImportacao, midia));
        }

        public ERetornoImp[] ImportaConfiguracaoMGV(int numeroImportacao, DataSet dados)
        {
            // Configuration travels as a whole DataSet inside the WCF message.
            return Chama(c => c.ImportaConfiguracaoMGV(numeroImportacao, dados));
        }

        public ERetornoImp[] ImportaWizardGlobal(int numeroImportacao, string base64)
        {
            // The wizard data is already a base64 string; this client neither encodes nor decodes
            // it.
            return Chama(c => c.ImportaWizardGlobal(numeroImportacao, base64));
        }
    }
}
