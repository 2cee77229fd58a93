/*
 * WCF contract for pushing data into a store. A caller opens an import with IniciaImportacao,
 * sends each data group with the number it got back, and closes it with FinalizaImportacao.
 * ImportaTransacoesLoja and VerificaCargaAutomatica handle the raw transactions and the scales'
 * automatic load. Every operation is a service operation and, through WebInvoke with wrapped
 * bodies, also an HTTP POST whose parameters travel as named members of one body, so parameter
 * names are part of the contract.
 */
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Web;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.WCF
{
    /// <summary>
    /// ServiceContract on the interface plus OperationContract on each member is what WCF exposes;
    /// a member without OperationContract would not be callable.
    /// </summary>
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

        /// <summary>
        /// Returns nothing, so a failure here can only reach the caller as a fault.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        void FinalizaImportacao(int numeroImportacao);

        /// <summary>Número de carga do programa para a balança da loja que pede a carga automática.</summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        int VerificaCargaAutomatica(int loja, string palavraChave, string balancaIP, int numCarga);

        /// <summary>
        /// The group calls return one ERetornoImp per distinct error message; an empty array means
        /// every record was stored.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaBalanca(int numeroImportacao, IEnumerable<BalancaTO> dados);

        /// <summary>
        /// The four extra-field groups share the code-and-text shape and differ only in their
        /// target table.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaCampoExtra1(int numeroImportacao, IEnumerable<CampoExtra1TO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaCampoExtra2(int numeroImportacao, IEnumerable<CampoExtra2TO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaCampoExtra3(int numeroImportacao, IEnumerable<CampoExtra3TO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaCampoExtra4(int numeroImportacao, IEnumerable<CampoExtra4TO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaConservacao(int numeroImportacao, IEnumerable<ConservacaoTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaDepartamento(int numeroImportacao, IEnumerable<DepartamentoTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaFornecedor(int numeroImportacao, IEnumerable<FornecedorTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaFracionador(int numeroImportacao, IEnumerable<FracionadorTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaImagem(int numeroImportacao, IEnumerable<ImagemTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaInformacaoExtra(int numeroImportacao, IEnumerable<InformacaoExtraTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaInformacaoNutricional(int numeroImportacao, IEnumerable<InformacaoNutricionalTO> dados);

        /// <summary>
        /// Item codes travel as text and must be numeric for the import to parse them.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaItem(int numeroImportacao, IEnumerable<ItemTO> dados);

        /// <summary>
        /// Each message carries its lines, which replace the lines already stored for it.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaMensagensPromocionais(int numeroImportacao, IEnumerable<MensagemPublicitariaTO> dados);

        /// <summary>
        /// Operators are identified by their text name, not by a numeric code.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaOperador(int numeroImportacao, IEnumerable<OperadorTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaParametrosBalanca(int numeroImportacao, IEnumerable<ParametroBalancaTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaPercentualGlaciamento(int numeroImportacao, IEnumerable<PercentualGlaciamentoTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaTaraPre(int numeroImportacao, IEnumerable<TaraTO> dados);

        /// <summary>
        /// Each keyboard carries its keys and layers, which replace the stored ones.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaTeclado(int numeroImportacao, IEnumerable<TecladoTO> dados);

        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaTextoGenerico(int numeroImportacao, IEnumerable<TextoGenericoTO> dados);

        /// <summary>
        /// Takes a single media rather than a list, but still answers with an error array.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaMidia(int numeroImportacao, MidiaTO midia);

        /// <summary>
        /// Only tables named among the configuration tables the service knows are used; any other
        /// table in the DataSet is ignored.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaConfiguracaoMGV(int numeroImportacao, DataSet dados);

        /// <summary>
        /// Base64 of the UTF-8 text of the panel wizard settings, as produced by
        /// ExportaConfiguracoesWizard.
        /// </summary>
        [OperationContract]
        [WebInvoke(BodyStyle = WebMessageBodyStyle.Wrapped)]
        ERetornoImp[] ImportaWizardGlobal(int numeroImportacao, string base64);
    }
}
