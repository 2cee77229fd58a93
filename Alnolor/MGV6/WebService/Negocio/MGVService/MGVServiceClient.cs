using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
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
        public MGVServiceClient(Binding binding, EndpointAddress endereco) : base(binding, endereco)
        {
        }

        public ERetornoImp IniciaImportacao(int loja, string palavraChave, int total, int tipo)
        {
            return Channel.IniciaImportacao(loja, palavraChave, total, tipo);
        }

        public void ImportaTransacoesLoja(int numeroImportacao, byte[][] transacoes)
        {
            Channel.ImportaTransacoesLoja(numeroImportacao, transacoes);
        }

        public void FinalizaImportacao(int numeroImportacao)
        {
            Channel.FinalizaImportacao(numeroImportacao);
        }

        public void VerificaCargaAutomatica(out int numeroCarga, int loja, string palavraChave, string balancaIP, int numCarga)
        {
            numeroCarga = Channel.VerificaCargaAutomatica(loja, palavraChave, balancaIP, numCarga);
        }

        public ERetornoImp[] ImportaBalanca(int numeroImportacao, BalancaTO[] dados)
        {
            return Channel.ImportaBalanca(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaCampoExtra1(int numeroImportacao, CampoExtra1TO[] dados)
        {
            return Channel.ImportaCampoExtra1(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaCampoExtra2(int numeroImportacao, CampoExtra2TO[] dados)
        {
            return Channel.ImportaCampoExtra2(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaCampoExtra3(int numeroImportacao, CampoExtra3TO[] dados)
        {
            return Channel.ImportaCampoExtra3(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaCampoExtra4(int numeroImportacao, CampoExtra4TO[] dados)
        {
            return Channel.ImportaCampoExtra4(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaConservacao(int numeroImportacao, ConservacaoTO[] dados)
        {
            return Channel.ImportaConservacao(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaDepartamento(int numeroImportacao, DepartamentoTO[] dados)
        {
            return Channel.ImportaDepartamento(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaFornecedor(int numeroImportacao, FornecedorTO[] dados)
        {
            return Channel.ImportaFornecedor(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaFracionador(int numeroImportacao, FracionadorTO[] dados)
        {
            return Channel.ImportaFracionador(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaImagem(int numeroImportacao, ImagemTO[] dados)
        {
            return Channel.ImportaImagem(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaInformacaoExtra(int numeroImportacao, InformacaoExtraTO[] dados)
        {
            return Channel.ImportaInformacaoExtra(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaInformacaoNutricional(int numeroImportacao, InformacaoNutricionalTO[] dados)
        {
            return Channel.ImportaInformacaoNutricional(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaItem(int numeroImportacao, ItemTO[] dados)
        {
            return Channel.ImportaItem(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaMensagensPromocionais(int numeroImportacao, MensagemPublicitariaTO[] dados)
        {
            return Channel.ImportaMensagensPromocionais(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaOperador(int numeroImportacao, OperadorTO[] dados)
        {
            return Channel.ImportaOperador(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaParametrosBalanca(int numeroImportacao, ParametroBalancaTO[] dados)
        {
            return Channel.ImportaParametrosBalanca(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaPercentualGlaciamento(int numeroImportacao, PercentualGlaciamentoTO[] dados)
        {
            return Channel.ImportaPercentualGlaciamento(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaTaraPre(int numeroImportacao, TaraTO[] dados)
        {
            return Channel.ImportaTaraPre(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaTeclado(int numeroImportacao, TecladoTO[] dados)
        {
            return Channel.ImportaTeclado(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaTextoGenerico(int numeroImportacao, TextoGenericoTO[] dados)
        {
            return Channel.ImportaTextoGenerico(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaMidia(int numeroImportacao, MidiaTO midia)
        {
            return Channel.ImportaMidia(numeroImportacao, midia);
        }

        public ERetornoImp[] ImportaConfiguracaoMGV(int numeroImportacao, DataSet dados)
        {
            return Channel.ImportaConfiguracaoMGV(numeroImportacao, dados);
        }

        public ERetornoImp[] ImportaWizardGlobal(int numeroImportacao, string base64)
        {
            return Channel.ImportaWizardGlobal(numeroImportacao, base64);
        }
    }
}
