using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comunicacao.RedeFast
{
    /// <summary>Dados pedidos por uma balança da rede Fast; o pedido chega como sender dos eventos.</summary>
    public class DadosRedeFast
    {
        public int Balanca { get; set; }

        public Periferico ObjetoBalanca { get; set; }

        public bool ComunicacaoViaArquivo { get; set; }

        public bool TrabalhaComTecladoMaisVendido { get; set; }

        public EnumPadraoInfoNutricional PadraoInformacaoNutricional { get; set; }

        public ConfiguracaoAplicacaoTO ConfiguracaoAplicacao { get; set; }

        public MensagemPublicitariaTO MensagemBalanca { get; set; }

        public TextoGenericoTO TextoGenericoBalanca { get; set; }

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
    }
}
