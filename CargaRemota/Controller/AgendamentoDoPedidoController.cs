/*
 * Runs a background thread on the central load machine that, about once a minute, decides whether
 * an interval-based synchronization is due for each of two channels, main-store replication and
 * network contingency. Each pass reloads both configurations and keeps one Stopwatch per channel
 * running while that channel is enabled with AtualizaPorIntervalo. VerificaAgendamento rebuilds
 * the channel's fixed or variable schedule whenever the loaded configuration changes, and calls
 * the schedule's Verifica once elapsed time reaches its Time. Inicializa starts the loop and
 * Encerra stops it, both through the shared _threadMonitoramentoAtiva flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace CargaRemota.Controller
{
	/// <summary>
	/// Schedules synchronization requests for the main-store replication and the network
	/// contingency by checking, once per monitoring pass, whether the configured interval has elapsed.
	/// </summary>
	public class AgendamentoDoPedidoController : IDisposable
	{
		/// <summary>
		/// Monitor de serviços esta ativo
		/// </summary>
		[ThreadStatic]
		private static bool _estaAtiva;

		/// <summary>
		/// Backed by a [ThreadStatic] field, so each thread reads its own copy. Only the monitoring
		/// thread assigns it, when MonitoraServico starts and after its loop exits.
		/// </summary>
		public static bool EstaAtiva
		{
			get
			{
				return _estaAtiva;
			}
		}

		#region THREADs

		private const string THREAD_MONITORAMENTO_NAME = "Thread Monitoramento Pedido";

		// Usado para monitorar os serviço e efetuar as atualizações conforme a configuração
		private Thread _threadMonitoramento;

		/// <summary>
		/// Set by Inicializa and cleared by Encerra. It is the loop condition of MonitoraServico,
		/// is returned by IsActive and is passed by reference to Funcoes.Wait.
		/// </summary>
		private bool _threadMonitoramentoAtiva = false;

		#endregion THREADs

		#region Timeouts

		/// <summary>
		/// Milliseconds Encerra waits on Join before calling Abort; 60000 is the pause between
		/// monitoring passes and 100 the pause before the first one.
		/// </summary>
		private const int _timeOutAbort = 10000;
		private const int _timeOutMonitor = 60000;
		private const int _timeOutSleep = 100;

		#endregion Timeouts

		private readonly ConfiguracaoLojaPrincipalNegocio _ConfiguracaoLojaPrincipalNegocio;
		private readonly ConfiguracaoContingenciaRedeNegocio _ConfiguracaoContingenciaRedeNegocio;

		private bool _disposed;
		private static AgendamentoDoPedidoController _Instancia;

		public static AgendamentoDoPedidoController Instancia
		{
			get
			{
				if (_Instancia == null)
					_Instancia = new AgendamentoDoPedidoController();

				return _Instancia;
			}
		}

		/// <summary>
		/// Holds, per channel, the last configuration seen and the schedule built from it. Both
		/// stay null until the first pass that finds the channel enabled.
		/// </summary>
		private ConfiguracaoBasicaDeContingenciaTO _ConfiguracaoBasicaDeContingenciaLojaPrincipal = null;
		private ConfiguracaoBasicaDeContingenciaTO _ConfiguracaoBasicaDeContingenciaDeRede = null;
		private AgendaPedidoDeSincronizacao _AgendaPedidoDeSincronizacaoLojaPrincipal = null;
		private AgendaPedidoDeSincronizacao _AgendaPedidoDeSincronizacaoContingenciaDeRede = null;

		public AgendamentoDoPedidoController()
        {
            // Both configuration objects are bound to InformacoesMGV.CodigoLojaOuMatriz() once,
            // here, and their contents are reloaded on every pass.
            _ConfiguracaoLojaPrincipalNegocio = new ConfiguracaoLojaPrincipalNegocio(InformacoesMGV.CodigoLojaOuMatriz());
            _ConfiguracaoContingenciaRedeNegocio = new ConfiguracaoContingenciaRedeNegocio(InformacoesMGV.CodigoLojaOuMatriz());
        }
        
		#region Inicialização das Threads do monitor -> ConfiguraMonitoramento

		/// <summary>
		/// Starts the monitor only if it is not already running and InformacoesMGV.ModoCentral is
		/// true. The flag is set before Start so that the loop's first IsActive check passes.
		/// </summary>
		public void Inicializa()
		{
			// Iniciar monitoramento ?
			if (!_threadMonitoramentoAtiva && InformacoesMGV.ModoCentral)
			{
				// Setar como ativa !
				_threadMonitoramentoAtiva = true;

				//Coloca o serviço como principal
				_threadMonitoramento = new Thread(this.MonitoraServico);
				_threadMonitoramento.IsBackground = true;
				_threadMonitoramento.Name = THREAD_MONITORAMENTO_NAME;

				_threadMonitoramento.Start();
			}
		}

		public void Encerra()
		{
			// Verificar o estado do service
			if (_threadMonitoramentoAtiva)
			{
				_threadMonitoramentoAtiva = false;
				// Clearing the flag ends the while loop at its next check; if the thread has not
				// finished within 10 seconds, it is aborted.
				if (!_threadMonitoramento.Join(_timeOutAbort))
					_threadMonitoramento.Abort();
			}
		}

		public bool IsActive
		{
			get
			{
				return _threadMonitoramentoAtiva;
			}
		}

		#endregion Inicialização das Threads do monitor -> ConfiguraMonitoramento

		#region Monitoramento das solicitações de isertalação e desistalação das PC's -> MonitoraServico, VerificaAcao

		private void MonitoraServico()
		{
			Stopwatch swAgendamentoLojaPrincipal = new Stopwatch();
			Stopwatch swAgendamentoContingenciaDeRede = new Stopwatch();

			_estaAtiva = IsActive;

			Funcoes.Wait(_timeOutSleep, ref _threadMonitoramentoAtiva);

			while (IsActive)
			{
				try
				{
					try
					{
						ConfiguracaoSistemaNegocio servidorDeCarga = null;
						// Work happens only when a centralized-control server configuration is
						// loaded and this computer's address list contains its IPCargaRemota,
						// uppercased first; otherwise the pass only waits.
						bool servidorCarregado = ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref servidorDeCarga);

						if (servidorCarregado)
						{
                            List<string> enderecosLocais = Funcoes.RetornaEnderecosComputador(true);

                            var ipCargaRemota = servidorDeCarga.IPCargaRemota.ToUpper();
                            if (enderecosLocais.Contains(ipCargaRemota))
                            {
                                // Each channel has its own Stopwatch, cached configuration and
                                // schedule, so one channel's timing never affects the other.
                                VerificaAgendamentoDaLojaPrincipal(swAgendamentoLojaPrincipal);
                                VerificaAgendamentoDaContingenciaDeRede(swAgendamentoContingenciaDeRede);
                            }
                        }
					}
					catch (Exception e)
					{
						// The exception is logged as Fatal and the loop continues, since the
						// finally block still waits before the next pass.
						TrataErro(e, MethodInfo.GetCurrentMethod().Name);
					}
				}
				finally
				{
					Funcoes.Wait(_timeOutMonitor, ref _threadMonitoramentoAtiva);
				}
			}
			_estaAtiva = IsActive;
		}

		private void TrataErro(Exception err, string metodo)
		{
			LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.Fatal, err, this.GetType().ToString(), metodo, false, false);
		}

		private void VerificaAgendamentoDaContingenciaDeRede(Stopwatch swAgendamentoContingenciaDeRede)
		{
			// The configuration is reloaded every pass, so a change to the enable flag or the
			// interval takes effect on the next pass.
			_ConfiguracaoContingenciaRedeNegocio.CarregaConfiguracaoAtual();
			ConfiguracaoBasicaDeContingenciaTO cfgBasicaAtual = _ConfiguracaoContingenciaRedeNegocio.Entidade.ConfiguracaoBasicaDeContingencia;
			//Verifica a atualização para a contingencia
			if (_ConfiguracaoContingenciaRedeNegocio.Entidade.HabilitaConfiguracaoDeContingenciaDeRede && _ConfiguracaoContingenciaRedeNegocio.Entidade.ConfiguracaoBasicaDeContingencia.AtualizaPorIntervalo)
			{
				// The clock starts on the first enabled pass and keeps running across passes;
				// Restart zeroes any time left over from an earlier enabled period.
				if (!swAgendamentoContingenciaDeRede.IsRunning)
					swAgendamentoContingenciaDeRede.Restart();

				VerificaAgendamento(cfgBasicaAtual, ref _ConfiguracaoBasicaDeContingenciaDeRede, ref _AgendaPedidoDeSincronizacaoContingenciaDeRede, swAgendamentoContingenciaDeRede, TipoDeSincronizacaoEnum.ViaContingenciaDeRede);
			}
			else
			{
				// Disabling only pauses the clock; on re-enabling it restarts from zero instead of
				// resuming.
				swAgendamentoContingenciaDeRede.Stop();
			}
		}

		private void VerificaAgendamentoDaLojaPrincipal(Stopwatch swAgendamentoLojaPrincipal)
		{
			_ConfiguracaoLojaPrincipalNegocio.CarregaConfiguracaoAtual();
			ConfiguracaoBasicaDeContingenciaTO cfgBasicaAtual = _ConfiguracaoLojaPrincipalNegocio.Entidade.ConfiguracaoBasicaDeContingencia;
			//Verifica a atualização para a loja principal
			if (_ConfiguracaoLojaPrincipalNegocio.Entidade.HabilitaReplicacaoViaLojaPrincipal && _ConfiguracaoLojaPrincipalNegocio.Entidade.ConfiguracaoBasicaDeContingencia.AtualizaPorIntervalo)
			{
				if (!swAgendamentoLojaPrincipal.IsRunning)
					swAgendamentoLojaPrincipal.Restart();

				VerificaAgendamento(cfgBasicaAtual, ref _ConfiguracaoBasicaDeContingenciaLojaPrincipal, ref _AgendaPedidoDeSincronizacaoLojaPrincipal, swAgendamentoLojaPrincipal, TipoDeSincronizacaoEnum.ViaLojaPrincipal);
			}
			else
			{
				swAgendamentoLojaPrincipal.Stop();
			}
		}

		/// <summary>
		/// Example: with Time 300000 and a pass about every 60 seconds, elapsed first reaches
		/// 300000 on roughly the fifth pass, so Verifica runs and counting begins again.
		/// </summary>
		private void VerificaAgendamento(ConfiguracaoBasicaDeContingenciaTO cfgBasicaAtual, ref ConfiguracaoBasicaDeContingenciaTO cfgAntiga, ref AgendaPedidoDeSincronizacao agendaPedidoDeSincronizacao, Stopwatch sw, TipoDeSincronizacaoEnum tipoDeSincronizacaoEnum)
		{
			//Verifica se a configuração foi alterada, caso verdadeiro obtem AgendamentoDoPedidoFixo ou AgendamentoDePedidoVariavel
			if (cfgBasicaAtual != cfgAntiga)
			{
				cfgAntiga = cfgBasicaAtual;
				agendaPedidoDeSincronizacao = ObtemTipoDeAgendamento(cfgBasicaAtual, tipoDeSincronizacaoEnum);
			}

			//Verifica o agendamento com base no tempo
			if (sw.ElapsedMilliseconds >= agendaPedidoDeSincronizacao.Time && cfgAntiga.AtualizaPorIntervalo)
			{
				// The clock is stopped while Verifica runs and zeroed afterwards, so the next
				// interval counts from the end of Verifica.
				sw.Stop();
				agendaPedidoDeSincronizacao.Verifica();
				sw.Restart();
			}
		}
        #endregion Monitoramento das solicitações de isertalação e desistalação das PC's -> MonitoraServico, VerificaAcao

        private AgendaPedidoDeSincronizacao ObtemTipoDeAgendamento(ConfiguracaoBasicaDeContingenciaTO cfgBasicaDeContingencia, TipoDeSincronizacaoEnum tipoDeSincronizacaoEnum)
		{
			AgendaPedidoDeSincronizacao agenda;

			// When IntevaloEstaFixo is true a fixed schedule is built, otherwise a variable one;
			// both receive the configuration and the synchronization type.
			if (cfgBasicaDeContingencia.IntevaloEstaFixo)
				agenda = new AgendamentoDoPedidoFixo(cfgBasicaDeContingencia, tipoDeSincronizacaoEnum);
			else
				agenda = new AgendamentoDePedidoVariavel(cfgBasicaDeContingencia, tipoDeSincronizacaoEnum);

			return agenda;
		}

		#region IDisposable membros

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
			// The _disposed flag makes repeated calls do nothing; only the two configuration
			// objects are released.
			if (!this._disposed)
			{
				// Se deve limpar os recursos gerenciados
				if (disposing)
				{
					if (_ConfiguracaoLojaPrincipalNegocio != null)
						_ConfiguracaoLojaPrincipalNegocio.Dispose();

					if (_ConfiguracaoContingenciaRedeNegocio != null)
						_ConfiguracaoContingenciaRedeNegocio.Dispose();
				}
				this._disposed = true;
			}
		}

		#endregion IDisposable membros
	}
}
