using System;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.WCF;

namespace Alnolor.MGV6.WebService.Negocio.MGVService
{
    /// <summary>
    /// Cliente do serviço web do MGV 6 (de uma loja ou do MGV 6 Global, que o GerenciadorWeb consulta na carga automática). As importações de dados por lote são do
    /// próximo passo da carga remota.
    /// </summary>
    public class MGVServiceClient : ClientBase<IMGVService>, IMGVService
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

        public int VerificaCargaAutomatica(int loja, string palavraChave, string balancaIP, int numCarga)
        {
            return Channel.VerificaCargaAutomatica(loja, palavraChave, balancaIP, numCarga);
        }

        public void VerificaCargaAutomatica(out int numeroCarga, int loja, string palavraChave, string balancaIP, int numCarga)
        {
            numeroCarga = Channel.VerificaCargaAutomatica(loja, palavraChave, balancaIP, numCarga);
        }

        public ERetornoImp[] ImportaBalanca(int numeroImportacao, BalancaTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaCampoExtra1(int numeroImportacao, CampoExtra1TO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaCampoExtra2(int numeroImportacao, CampoExtra2TO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaCampoExtra3(int numeroImportacao, CampoExtra3TO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaCampoExtra4(int numeroImportacao, CampoExtra4TO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaConservacao(int numeroImportacao, ConservacaoTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaDepartamento(int numeroImportacao, DepartamentoTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaFornecedor(int numeroImportacao, FornecedorTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaFracionador(int numeroImportacao, FracionadorTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaImagem(int numeroImportacao, ImagemTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaInformacaoExtra(int numeroImportacao, InformacaoExtraTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaInformacaoNutricional(int numeroImportacao, InformacaoNutricionalTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaItem(int numeroImportacao, ItemTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaMensagensPromocionais(int numeroImportacao, MensagemPublicitariaTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaOperador(int numeroImportacao, OperadorTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaParametrosBalanca(int numeroImportacao, ParametroBalancaTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaPercentualGlaciamento(int numeroImportacao, PercentualGlaciamentoTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaTaraPre(int numeroImportacao, TaraTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaTeclado(int numeroImportacao, TecladoTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaTextoGenerico(int numeroImportacao, TextoGenericoTO[] dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaMidia(int numeroImportacao, MidiaTO midia)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaConfiguracaoMGV(int numeroImportacao, DataSet dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaWizardGlobal(int numeroImportacao, string base64)
        {
            throw new NotImplementedException();
        }
    }
}
