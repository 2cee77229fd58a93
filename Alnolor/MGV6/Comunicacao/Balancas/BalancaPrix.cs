/*
 * Base for one scale taking part in a communication run. IniciaThread marks the scale in progress
 * and starts a background thread. On that thread, Executa calls the subclass's Transmite and
 * raises success or cancellation, or raises failure on any exception, then stores the final state
 * in EstadoBalanca. While transmitting, subclasses hand the scale's report lines to
 * TrataRelatorio, which turns each into a typed event, ask for permission through
 * AutorizadaParaComunicar, and report progress with InformaAndamento. Every event here is raised
 * on that transmission thread.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comunicacao.Handlers;

namespace Alnolor.MGV6.Comunicacao.Balancas
{
    /// <summary>
    /// Uma balança de uma comunicação: IniciaThread transmite numa thread própria e informa andamento,
    /// sucesso, falha ou cancelamento pelos eventos; a transmissão de cada tipo de balança fica em Transmite.
    /// </summary>
    public class BalancaPrix : Periferico
    {
        /// <summary>
        /// Timeouts shared by every scale in the process; BalancaPrixRedeFast reads
        /// TIMEOUT_COMUNICACAO in milliseconds and uses 30000 when it is zero or negative.
        /// </summary>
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

        /// <summary>
        /// Starts at Inicio, becomes IniciaEmAndamento when the thread is launched, and takes the
        /// run's final state when Executa ends.
        /// </summary>
        public EstadoComunicacaoBalancaEnum EstadoBalanca { get; set; } = EstadoComunicacaoBalancaEnum.Inicio;

        /// <summary>
        /// Replaced by each ESTADO report line; null until the scale sends one, which subclasses
        /// check before using the load number or DMP data.
        /// </summary>
        public Handlers.EstadoBalanca InformacoesBalanca { get; set; }

        /// <summary>
        /// Elapsed milliseconds, set only when Transmite returns normally.
        /// </summary>
        public long TempoTranmissao { get; set; }

        public string EnderecoIP { get; set; }

        public int Porta { get; set; }

        public event EventHandler<AtualizacaoComunicacao> OnComunicacaoUpdate;

        public event EventHandler<AtualizacaoComunicacao> OnSucessoTransmissao;

        public event EventHandler<AtualizacaoComunicacao> OnFalhaComunicacao;

        public event EventHandler<AtualizacaoComunicacao> OnBalancaCancelada;

        /// <summary>
        /// Raised right after Transmite returns, giving subscribers the chance to set
        /// ComunicacaoCancelada before it is read.
        /// </summary>
        public event EventHandler OnVerificaComunicacaoCancelada;

        public event EventHandler<Handlers.EstadoBalanca> OnEstadoDetalhadoBalanca;

        public event EventHandler<SobrecargaBalanca> OnSobrecargaBalanca;

        public event EventHandler<EtiquetaBalanca> OnEtiquetasBalanca;

        public event EventHandler<CapturaZeroBalanca> OnCapturaZeroBalanca;

        public event EventHandler<TransacaoBalanca> OnTransacaoBalanca;

        public event EventHandler<ItemAcumuladoBalanca> OnItemAcumuladoBalanca;

        /// <summary>Pede a autorização da balança para comunicar (Arg5: bool, true = autorizada).</summary>
        public event EventHandler<Alnolor.Componentes.Eventos.EventoPadrao> onAutorizaComunicacao;

        /// <summary>Informa que a balança (Arg1: código) não guarda mais os dados DMP.</summary>
        public event EventHandler<Alnolor.Componentes.Eventos.EventoPadrao> onLimpaDadosDMP;

        /// <summary>
        /// Returns immediately; the outcome arrives only through the events and EstadoBalanca.
        /// </summary>
        public void IniciaThread(int codigoLoja, bool limitaThreads)
        {
            EstadoBalanca = EstadoComunicacaoBalancaEnum.IniciaEmAndamento;
            // A background thread does not keep the process alive if the application exits
            // mid-transmission.
            new Thread(Executa) { IsBackground = true }.Start();
        }

        private void Executa()
        {
            Stopwatch cronometro = Stopwatch.StartNew();
            // This single update object is passed to every event of the run, so a handler that
            // keeps it sees later changes to Porcentagem and Estado.
            AtualizacaoComunicacao atualizacao = new AtualizacaoComunicacao { Balanca = Codigo, ConfiguracaoBalanca = CodigoConfiguracaoBalanca.ToString(), Tentativa = 1, Estado = EstadoComunicacaoBalancaEnum.EmAndamento };
            try
            {
                OnComunicacaoUpdate?.Invoke(this, atualizacao);
                atualizacao.QuantidadeBytes = Transmite(atualizacao);
                OnVerificaComunicacaoCancelada?.Invoke(this, EventArgs.Empty);
                TempoTranmissao = cronometro.ElapsedMilliseconds;
                // The int cast holds up to about 24.8 days of milliseconds.
                atualizacao.QuantidadeMilissegundos = (int)TempoTranmissao;
                atualizacao.Porcentagem = 100;
                // The flag is read only here, after Transmite has finished, so a cancelled run
                // still completes its transfer and then reports CancelandoPorTeclado instead of
                // Sincronizada.
                if (ComunicacaoCancelada)
                {
                    atualizacao.Estado = EstadoComunicacaoBalancaEnum.CancelandoPorTeclado;
                    OnBalancaCancelada?.Invoke(this, atualizacao);
                }
                else
                {
                    atualizacao.Estado = EstadoComunicacaoBalancaEnum.Sincronizada;
                    OnSucessoTransmissao?.Invoke(this, atualizacao);
                }
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERROR_COMUNICACAO, erro, GetType().ToString(), "Executa");
                // Uma conexão que falha ou cai é a falha de socket; as demais, erro.
                atualizacao.Estado = erro is System.Net.Sockets.SocketException || erro.InnerException is System.Net.Sockets.SocketException ? EstadoComunicacaoBalancaEnum.ProblemaComunicacaoPrix : EstadoComunicacaoBalancaEnum.Erro;
                // Porcentagem keeps its last reported value and QuantidadeBytes is not assigned,
                // so failure handlers see how far the run got.
                atualizacao.QuantidadeMilissegundos = (int)cronometro.ElapsedMilliseconds;
                OnFalhaComunicacao?.Invoke(this, atualizacao);
            }
            // Runs on both paths after the final event, so EstadoBalanca changes only once its
            // handlers have returned.
            EstadoBalanca = atualizacao.Estado;
        }

        /// <summary>Envia à balança os dados pedidos; devolve a quantidade de bytes enviados.</summary>
        protected virtual int Transmite(AtualizacaoComunicacao atualizacao)
        {
            // A scale type without an override fails every run; NotSupportedException is not a
            // socket error, so Executa reports it as Erro.
            throw new NotSupportedException("Tipo de balança sem transmissão: " + GetType().Name);
        }

        /// <summary>
        /// Trata uma linha da resposta de estado da balança: "ESTADO|versão|número da carga|etiquetas impressas[|loja dos
        /// dados DMP, 0 = nenhum]", "SOBRECARGA|peso", "ETIQUETAS|quantidade do dia", "CAPTURAZERO|valor",
        /// "TRANSACOES|hora|quantidade" ou "ACUMULADO|item|preço|quantidade|peso|transações".
        /// </summary>
        protected void TrataRelatorio(string linha)
        {
            // Unknown first fields fall through and are ignored; a known one with too few fields
            // throws IndexOutOfRangeException, which ends the run as Erro through Executa.
            string[] campos = linha.Split('|');
            switch (campos[0])
            {
                case "ESTADO":
                    InformacoesBalanca = new Handlers.EstadoBalanca { Balanca = Codigo, Versao = campos[1], NumeroCargaBalanca = Convert.ToInt32(campos[2]), NumeroEtiquetasImpressas = Convert.ToInt32(campos[3]) };
                    // A fifth field other than "0" marks DMP data: "ESTADO|2.1|57|1200|12" sets
                    // ConteudoDMP and Loja 12, while "...|0" or only four fields leave ConteudoDMP
                    // unset.
                    if (campos.Length > 4 && campos[4] != "0")
                    {
                        InformacoesBalanca.ConteudoDMP = true;
                        InformacoesBalanca.InformacoesDMP = new InformacoesDMPTO { Loja = Convert.ToInt32(campos[4]) };
                    }
                    OnEstadoDetalhadoBalanca?.Invoke(this, InformacoesBalanca);
                    break;
                case "SOBRECARGA":
                    // Invariant culture makes '.' the decimal separator regardless of the
                    // machine's culture, so "1.5" is always 1.5.
                    OnSobrecargaBalanca?.Invoke(this, new SobrecargaBalanca { Balanca = Codigo, Data = DateTime.Now, ValorSobrecarga = Convert.ToDecimal(campos[1], System.Globalization.CultureInfo.InvariantCulture) });
                    break;
                case "ETIQUETAS":
                    OnEtiquetasBalanca?.Invoke(this, new EtiquetaBalanca { Balanca = Codigo, Data = DateTime.Now, EtiquetasImpressas = Convert.ToInt32(campos[1]) });
                    break;
                case "CAPTURAZERO":
                    OnCapturaZeroBalanca?.Invoke(this, new CapturaZeroBalanca { Balanca = Codigo, ValorCaptura = Decimal(campos[1]) });
                    break;
                case "TRANSACOES":
                    OnTransacaoBalanca?.Invoke(this, new TransacaoBalanca { Balanca = Codigo, Data = DateTime.Now, Hora = Convert.ToInt32(campos[1]), Transacao = Convert.ToInt32(campos[2]) });
                    break;
                case "ACUMULADO":
                    // Only the item code is filled in; the line carries no other item data.
                    ItemAcumulado acumulado = new ItemAcumulado { Item = new ItemTO { Codigo = campos[1] }, Preco = Decimal(campos[2]), Quantidade = Decimal(campos[3]), Peso = Decimal(campos[4]), Transacoes = Convert.ToInt32(campos[5]) };
                    OnItemAcumuladoBalanca?.Invoke(this, new ItemAcumuladoBalanca { Balanca = Codigo, Acumulado = acumulado });
                    break;
            }
        }

        /// <summary>
        /// The same invariant parse as SOBRECARGA, shared by CAPTURAZERO and ACUMULADO.
        /// </summary>
        private static decimal Decimal(string valor)
        {
            return Convert.ToDecimal(valor, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Pergunta se a balança, com os dados DMP que informou, está autorizada a receber carga desta loja; sem resposta,
        /// está.
        /// </summary>
        protected bool AutorizadaParaComunicar()
        {
            // A handler refuses by setting Arg5 to false; whatever it stores goes through
            // Convert.ToBoolean, so a null reads as false.
            Alnolor.Componentes.Eventos.EventoPadrao pedido = new Alnolor.Componentes.Eventos.EventoPadrao { Arg1 = Codigo.ToString(), Arg5 = true };
            onAutorizaComunicacao?.Invoke(this, pedido);
            return Convert.ToBoolean(pedido.Arg5);
        }

        /// <summary>Com a carga recebida, a balança não guarda mais dados DMP.</summary>
        protected void InformaDadosDMPLimpos()
        {
            // Raised only when the last ESTADO line reported DMP content; a scale that reported
            // store 0, or no ESTADO at all, triggers nothing.
            if (InformacoesBalanca != null && InformacoesBalanca.ConteudoDMP)
                onLimpaDadosDMP?.Invoke(this, new Alnolor.Componentes.Eventos.EventoPadrao { Arg1 = Codigo.ToString() });
        }

        /// <summary>Informa o andamento da comunicação em porcentagem.</summary>
        protected void InformaAndamento(AtualizacaoComunicacao atualizacao, int porcentagem)
        {
            // Changes the shared update object before raising, so the percentage persists into
            // later events until Executa sets 100.
            atualizacao.Porcentagem = porcentagem;
            OnComunicacaoUpdate?.Invoke(this, atualizacao);
        }
    }
}
