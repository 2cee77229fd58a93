using System;
using System.Collections.Generic;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comunicacao.Handlers;

namespace Alnolor.MGV6.Comunicacao.Balancas
{
    public class BalancaPrix : Periferico
    {
        public static class CONSTANTES
        {
            public static int TIMEOUT_COMUNICACAO { get; set; }

            public static int TIMEOUT_COMUNICACAO_P5_20k { get; set; }

            public static int TIMEOUT_COMUNICACAO_ALTERADOS_P5_20k { get; set; }
        }

        public int Codigo { get; set; }

        public int CodigoConfiguracaoBalanca { get; set; }

        public int CodigoTipoBalanca { get; set; }

        public bool ComunicacaoCancelada { get; set; }

        public ConfiguracaoComunicacaoTO ConfiguracaoComunicacao { get; set; }

        public EstadoComunicacaoBalancaEnum EstadoBalanca { get; set; }

        public Handlers.EstadoBalanca InformacoesBalanca { get; set; }

        public long TempoTranmissao { get; set; }

        public void IniciaThread(int codigoLoja, bool limitaThreads)
        {
            throw new NotImplementedException();
        }
    }
}
