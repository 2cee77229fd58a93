/*
 * Holds everything gathered for one Fast-network scale and lets it ask other code for data. Pede
 * maps a TipoDadoEnum to its request event and raises it with this object as sender, so
 * subscribers can fill the lists and objects here. Exporta and ExportaNumeroCarga raise export
 * events that copy PastaParaSalvarArquivosFTP and NCargaBalanca at the moment of the call, so
 * those must be set first. Linhas reads the results back by reflection and turns each non-empty
 * list and each set object into text lines built by Linha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comunicacao.RedeFast
{
    /// <summary>Dados pedidos por uma balança da rede Fast; o pedido chega como sender dos eventos.</summary>
    public class DadosRedeFast
    {
        /// <summary>
        /// Simple properties of this class, such as Balanca, Loja or the LimiteLinhas values, are
        /// never written by Linhas. It reads only the List&lt;AbstractTO&gt; properties and six of
        /// the object properties.
        /// </summary>
        public int Balanca { get; set; }

        public Periferico ObjetoBalanca { get; set; }

        public bool ComunicacaoViaArquivo { get; set; }

        public bool TrabalhaComTecladoMaisVendido { get; set; }

        public EnumPadraoInfoNutricional PadraoInformacaoNutricional { get; set; }

        public ConfiguracaoAplicacaoTO ConfiguracaoAplicacao { get; set; }

        public MensagemPublicitariaTO MensagemBalanca { get; set; }

        public TextoGenericoTO TextoGenericoBalanca { get; set; }

        /// <summary>
        /// Copied into every DadosExportacao as NumeroCarga, so handlers see the value it holds
        /// when Exporta or ExportaNumeroCarga runs.
        /// </summary>
        public int NCargaBalanca { get; set; }

        public int Loja { get; set; }

        public int Departamento { get; set; }

        public ParametroBalancaTO ParametrosBalanca { get; set; }

        public string UnidadeDeMassa { get; set; }

        public string UnidadeMonetaria { get; set; }

        public string OrdemCamposEtiqueta { get; set; }

        public PoliticaSegurancaTO PoliticaSeguranca { get; set; }

        public bool ModoAuditoriaLigadoDeptPrincipal { get; set; }

        public DadosParaRedeFastTO DadosParaRedeFast { get; set; }

        public string PastaParaSalvarArquivosFTP { get; set; }

        public int LimiteLinhasCampoExtra1 { get; set; }

        public int LimiteLinhasCampoExtra2 { get; set; }

        public int LimiteLinhasCampoExtra3 { get; set; }

        public int LimiteLinhasCampoExtra4 { get; set; }

        public int LimiteLinhasFracionador { get; set; }

        public int LimiteLinhasConservacao { get; set; }

        public int LimiteLinhasFornecedor { get; set; }

        public int LimiteLinhasIE { get; set; }

        /// <summary>
        /// Lists start empty rather than null, so a request handler can Add to them directly;
        /// Linhas still skips a list that a caller has set to null.
        /// </summary>
        public List<AbstractTO> ItensBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> PrecosItensBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> ItensExcluidosBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> GlaciadosBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> MidiasBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> MidiasExcluidasBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> TeclasBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> CamposExtra1Balanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> CamposExtra2Balanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> CamposExtra3Balanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> CamposExtra4Balanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> CamposExtra1ExcluidosBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> CamposExtra2ExcluidosBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> CamposExtra3ExcluidosBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> CamposExtra4ExcluidosBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> TarasBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> FracionadoresBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> FracionadoresExcluidosBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> ConservacoesBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> ConservacoesExcluidasBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> FornecedoresBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> FornecedoresExcluidosBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> InformacoesNutricionaisBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> InformacoesNutricionaisExcluidasBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> InformacoesExtrasBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> InformacoesExtrasExcluidasBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> ImagensBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> EtiquetasBalanca { get; set; } = new List<AbstractTO>();

        public List<AbstractTO> OperadoresBalanca { get; set; } = new List<AbstractTO>();

        /// <summary>
        /// Request events are raised only through Pede, one per TipoDadoEnum case; when an event
        /// has no subscriber, the request does nothing.
        /// </summary>
        public event EventHandler<PedidoMessage> OnPedidoItens;

        public event EventHandler<PedidoMessage> OnPedidoMensagem;

        public event EventHandler<PedidoMessage> OnPedidoConfiguracao;

        public event EventHandler<PedidoMessage> OnPedidoTeclado;

        public event EventHandler<PedidoMessage> OnPedidoMidias;

        public event EventHandler<PedidoMessage> OnPedidoImagem;

        public event EventHandler<PedidoMessage> OnPedidoCamposExtra1;

        public event EventHandler<PedidoMessage> OnPedidoCamposExtra2;

        public event EventHandler<PedidoMessage> OnPedidoCamposExtra3;

        public event EventHandler<PedidoMessage> OnPedidoCamposExtra4;

        public event EventHandler<PedidoMessage> OnPedidoTaras;

        public event EventHandler<PedidoMessage> OnPedidoFracionadores;

        public event EventHandler<PedidoMessage> OnPedidoConservacoes;

        public event EventHandler<PedidoMessage> OnPedidoFornecedores;

        public event EventHandler<PedidoMessage> OnPedidoInformacoesNutricionais;

        public event EventHandler<PedidoMessage> OnPedidoInformacoesExtras;

        public event EventHandler<PedidoMessage> OnPedidoTextoGenerico;

        /// <summary>
        /// Raised by Exporta with this object as sender; the args carry the list, folder, change
        /// kind, entity and load number.
        /// </summary>
        public event EventHandler<DadosExportacao> onPedidoExportacao;

        public event EventHandler<DadosExportacao> OnPedidoExportacaoNCarga;

        /// <summary>Pede a exportação da lista (quando há) para a pasta FTP da balança.</summary>
        public void Exporta(EntidadeExportacaoEnum entidade, DadosExportacao.TipoExportacaoEnum tipo, List<AbstractTO> lista)
        {
            // Null or empty lists raise nothing, so handlers never receive an export with zero
            // records: Exporta(e, t, new List<AbstractTO>()) does nothing.
            if (lista != null && lista.Count > 0)
                onPedidoExportacao?.Invoke(this, new DadosExportacao { ListaVO = lista, PastaParaExportar = PastaParaSalvarArquivosFTP, TipoExportacao = tipo, EntidadeExportacao = entidade, NumeroCarga = NCargaBalanca });
        }

        /// <summary>Pede a gravação do número da carga (NCargaBalanca) na pasta FTP da balança.</summary>
        public void ExportaNumeroCarga()
        {
            // No list or change kind is set here, so handlers see ListaVO as null and
            // TipoExportacao at the enum's zero value, CodigoListaAlnolor. If NCargaBalanca was
            // never set, the event still fires and sends 0.
            OnPedidoExportacaoNCarga?.Invoke(this, new DadosExportacao { PastaParaExportar = PastaParaSalvarArquivosFTP, EntidadeExportacao = EntidadeExportacaoEnum.NumeroCarga, NumeroCarga = NCargaBalanca });
        }

        /// <summary>Pede ao dono dos dados (pelo evento do tipo) os dados de um tipo para a balança.</summary>
        public void Pede(TipoDadoEnum tipo, PedidoMessage pedido)
        {
            // Starts as null, so a TipoDadoEnum value with no case below, or an event with no
            // subscriber, ends in no call at all.
            EventHandler<PedidoMessage> evento = null;
            // The mapping does not follow matching names: SetUp goes to OnPedidoConfiguracao,
            // TabelaImagem1 to OnPedidoImagem, PesoTara to OnPedidoTaras and TextoLivre to
            // OnPedidoTextoGenerico.
            switch (tipo)
            {
                case TipoDadoEnum.Itens: evento = OnPedidoItens; break;
                case TipoDadoEnum.Mensagens: evento = OnPedidoMensagem; break;
                case TipoDadoEnum.SetUp: evento = OnPedidoConfiguracao; break;
                case TipoDadoEnum.Teclado: evento = OnPedidoTeclado; break;
                case TipoDadoEnum.Midias: evento = OnPedidoMidias; break;
                case TipoDadoEnum.TabelaImagem1: evento = OnPedidoImagem; break;
                case TipoDadoEnum.CampoExtra1: evento = OnPedidoCamposExtra1; break;
                case TipoDadoEnum.CampoExtra2: evento = OnPedidoCamposExtra2; break;
                case TipoDadoEnum.CampoExtra3: evento = OnPedidoCamposExtra3; break;
                case TipoDadoEnum.CampoExtra4: evento = OnPedidoCamposExtra4; break;
                case TipoDadoEnum.PesoTara: evento = OnPedidoTaras; break;
                case TipoDadoEnum.Fracionador: evento = OnPedidoFracionadores; break;
                case TipoDadoEnum.Conservacao: evento = OnPedidoConservacoes; break;
                case TipoDadoEnum.Fornecedor: evento = OnPedidoFornecedores; break;
                case TipoDadoEnum.InformacaoNutricional: evento = OnPedidoInformacoesNutricionais; break;
                case TipoDadoEnum.InformacaoExtra: evento = OnPedidoInformacoesExtras; break;
                case TipoDadoEnum.TextoLivre: evento = OnPedidoTextoGenerico; break;
            }
            // Every subscriber of the chosen event gets this object as sender and the same pedido
            // instance, and Pede returns only after all of them have run.
            evento?.Invoke(this, pedido);
        }

        /// <summary>
        /// Os dados preenchidos, em linhas de texto: "LISTA|nome" antes de cada lista não vazia e, por registro,
        /// "Tipo|Propriedade=valor;..." com as propriedades simples; depois, os objetos preenchidos (mensagem, texto genérico,
        /// configuração) do mesmo modo.
        /// </summary>
        public List<string> Linhas()
        {
            // Output order: all non-empty lists first, then the set objects, then the message
            // lines.
            List<string> linhas = new List<string>();
            // Only public properties whose type is exactly List<AbstractTO> qualify. The order of
            // the lists follows what reflection returns, which .NET does not promise to be
            // declaration order.
            foreach (PropertyInfo propriedade in GetType().GetProperties().Where(p => p.PropertyType == typeof(List<AbstractTO>)))
            {
                List<AbstractTO> lista = (List<AbstractTO>)propriedade.GetValue(this);
                // A list with no records writes not even its header. If only ItensBalanca has
                // records, say two, this loop yields three lines: the header and the two records.
                if (lista == null || lista.Count == 0)
                    continue;
                // The header carries the property name, for example "LISTA|ItensBalanca", so the
                // records that follow can be told apart by list.
                linhas.Add("LISTA|" + propriedade.Name);
                linhas.AddRange(lista.Select(Linha));
            }
            // These six objects get no LISTA header. Each null one is skipped, and each set one
            // becomes a single line named by its runtime type.
            foreach (object objeto in new object[] { MensagemBalanca, TextoGenericoBalanca, ParametrosBalanca, ConfiguracaoAplicacao, PoliticaSeguranca, DadosParaRedeFast })
                if (objeto != null)
                    linhas.Add(Linha(objeto));
            // Message lines are added only when MensagemBalanca and its ListaMensagemLinha are
            // both set, and they come after the MensagemBalanca line itself.
            if (MensagemBalanca != null && MensagemBalanca.ListaMensagemLinha != null)
                linhas.AddRange(MensagemBalanca.ListaMensagemLinha.Select(Linha));
            return linhas;
        }

        /// <summary>
        /// Builds one "TypeName|Name=value;..." line from a record's public properties. Nested
        /// objects, lists other than List&lt;byte[]&gt;, and nullable types such as int? are left
        /// out, because none of them passes the type test.
        /// </summary>
        private static string Linha(object registro)
        {
            // Values use the invariant culture, so decimal 1.5 is written "1.5" whatever the
            // machine's locale. A null value becomes an empty string. Each '\n' is replaced by a
            // space and each ';' by ',', so they do not split the line or the field list.
            IEnumerable<string> campos = registro.GetType().GetProperties()
                .Where(p => p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(DateTime))
                .Select(p => p.Name + "=" + Convert.ToString(p.GetValue(registro), CultureInfo.InvariantCulture).Replace("\n", " ").Replace(";", ","));
            // Dados binários (a imagem para transmissão) vão em base 64.
            campos = campos.Concat(registro.GetType().GetProperties().Where(p => p.PropertyType == typeof(List<byte[]>))
                .Select(p => p.Name + "=" + Convert.ToBase64String(((List<byte[]>)p.GetValue(registro) ?? new List<byte[]>()).SelectMany(b => b).ToArray())));
            // Binary fields come after all simple ones. A List<byte[]> holding {1,2} and {3} is
            // joined into the bytes 1,2,3 and written as "AQID", and a null list is written as an
            // empty value.
            return registro.GetType().Name + "|" + string.Join(";", campos);
        }
    }
}
