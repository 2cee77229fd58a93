/*
 * Runs a background thread on the central load machine that, about every six seconds, carries out
 * pending synchronization orders. Each pass reloads the network contingency, main-store and system
 * configurations, then reads the pending orders and sorts them by the numeric value of
 * TipoDePedido. Each order is marked as in progress and handed to the main-store or network
 * contingency synchronizer that matches its TipoDeSincronizacao. Every handled order ends in
 * AtualizaPedidosPendentes, which saves it as Sucesso or Finalizado and, after a successful save,
 * may email the result as an HTML table. Inicializa and Encerra start and stop the loop through
 * the shared _threadMonitoramentoAtiva flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Controller;
using Alnolor.MGV6.Negocio.Persistencia;

namespace CargaRemota.Controller
{
	public class PedidoSincronizacaoController : IDisposable
	{
		/// <summary>
		/// Tag keys passed to TraducaoAlnolor.TraduzTagCache to produce email subjects, table
		/// headers and detail messages.
		/// </summary>
		private struct ConstantesMSG
		{
			public const int TAG_NOTIFICACAO_SUCESSO_LOJA_PRINCIPAL = 119161;
			public const int TAG_NOTIFICACAO_FALHA_LOJA_PRINCIPAL = 119162;
			public const int TAG_NOTIFICACAO_FALHA_CONTINGENCIA = 119729;
			public const int TAG_NOTIFICACAO_SUCESSO_CONTINGENCIA = 119730;
			public const int TAG_NUMERO_DA_LOJA = 119163;
			public const int TAG_DATA_MENSAGEM = 1040;
			public const int TAG_DATA_ULTIMA_ATUALIZACAO = 119164;
			public const int TAG_SINCRONIZACAO_GLOBAL_DESABILITADA = 119503;
			public const int TAG_ESPELHO_LOJA_DESABILITADO = 110113;
		}

		#region THREADs

		private const string THREAD_MONITORAMENTO_NAME = "Thread Monitoramento Contingência";

		// Usado para monitorar os serviço e efetuar as atualizações conforme a configuração
		private Thread _threadMonitoramento;

		private bool _threadMonitoramentoAtiva = false;

		#endregion THREADs

		#region Timeouts

		/// <summary>
		/// Pause between passes, in milliseconds; Encerra waits _timeOutAbort milliseconds on Join
		/// before aborting the thread.
		/// </summary>
		private const int _timeOutElapsedMilliseconds = 6000;
		private const int _timeOutAbort = 1200;
		private const int _timeOutSleep = 100;

		#endregion Timeouts

		/// <summary>
		/// Reloaded at the start of every active pass, then read by the importers, by
		/// AtualizaPedidosPendentes and by the synchronizer controllers that receive them.
		/// </summary>
		private readonly ConfiguracaoContingenciaRedeNegocio _ConfiguracaoContingenciaRedeNegocio;
		private readonly ConfiguracaoLojaPrincipalNegocio _ConfiguracaoLojaPrincipalNegocio;
		private readonly ConfiguracaoSistemaNegocio _ConfiguracaoSistemaNegocio;

		private bool _disposed;
		private static PedidoSincronizacaoController _Instancia;

		public static PedidoSincronizacaoController Instancia
		{
			get
			{
				if (_Instancia == null)
					_Instancia = new PedidoSincronizacaoController();

				return _Instancia;
			}
		}

		public PedidoSincronizacaoController()
		{
			_ConfiguracaoContingenciaRedeNegocio = new ConfiguracaoContingenciaRedeNegocio(InformacoesMGV.CodigoLojaOuMatriz());
			_ConfiguracaoLojaPrincipalNegocio = new ConfiguracaoLojaPrincipalNegocio(InformacoesMGV.CodigoLojaOuMatriz());
			_ConfiguracaoSistemaNegocio = new ConfiguracaoSistemaNegocio(InformacoesMGV.CodigoLojaOuMatriz());
		}

		#region Inicialização das Threads do monitor -> ConfiguraMonitoramento

		/// <summary>
		/// Starts the thread only if it is not already running and InformacoesMGV.ModoCentral is
		/// true. The flag is set first so that the loop's first check passes.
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
				// After the flag is cleared, the thread gets 1.2 seconds to finish; a
				// synchronization still running after that is aborted.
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
			// The loop also ends if InformacoesMGV.ModoCentral becomes false, and no wait comes
			// before the first pass.
			while (IsActive && InformacoesMGV.ModoCentral)
			{
				try
				{
					try
					{
						ConfiguracaoSistemaNegocio servidorDeCarga = null;
						// Orders are processed only when a centralized-control server
						// configuration is loaded and this computer's addresses include its
						// IPCargaRemota, compared after uppercasing.
						bool servidorCarregado = ConfiguracaoSistemaNegocio.VerificaControleCentralizado(ref servidorDeCarga);
						if (servidorCarregado)
						{
                            List<string> enderecosLocais = Funcoes.RetornaEnderecosComputador(true);

                            var ipCargaRemota = servidorDeCarga.IPCargaRemota.ToUpper();
                            if (enderecosLocais.Contains(ipCargaRemota))
                            {
                                // All three configurations are reloaded before importing, so every
                                // order in this pass uses the values that were current when the
                                // pass started.
                                _ConfiguracaoContingenciaRedeNegocio.CarregaConfiguracaoAtual();
                                _ConfiguracaoLojaPrincipalNegocio.CarregaConfiguracaoAtual();
                                _ConfiguracaoSistemaNegocio.CarregaConfiguracaoAtual();
                                MonitoraImportacao();
                            }
						}
					}
					catch (Exception e)
					{
						// Any exception is logged as Fatal and skips the orders left in this pass;
						// the finally block waits, and the next pass reads the pending list again.
						TrataErro(e, MethodInfo.GetCurrentMethod().Name);
					}
				}
				finally
				{
					Funcoes.Wait(_timeOutElapsedMilliseconds, ref _threadMonitoramentoAtiva);
				}
			}
		}

		#endregion Monitoramento das solicitações de isertalação e desistalação das PC's -> MonitoraServico, VerificaAcao

		private void MonitoraImportacao()
		{
			// One business object is used per pass and disposed once the pass's orders are done;
			// AtualizaPedidosPendentes opens its own for each save.
			using (PedidoSincronizacaoNegocio _PedidoSincronizacaoNegocio = new PedidoSincronizacaoNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
			{
				IEnumerable<PedidoSincronizacaoTO> pedidosPendentes = _PedidoSincronizacaoNegocio.SelecionaPedidosPendentes();
				// A null or empty list ends the pass with no work. Sorting puts the lowest
				// TipoDePedido integer first and only runs when the enumerator first advances.
				if (pedidosPendentes != null && pedidosPendentes.Any())
				{
					//Ordena as importações pelo tipo
					pedidosPendentes = pedidosPendentes.OrderBy(p => (int)p.TipoDePedido);

					//Cria um enumerador a partir pedidosPendentes
					IEnumerator<PedidoSincronizacaoTO> pedidosPendentesEnumerator = pedidosPendentes.GetEnumerator();

					//Verificar se ainda existem itens e se a thread não foi finalizada
					while (IsActive && pedidosPendentesEnumerator.MoveNext())
					{
						// The loop checks IsActive before each order, so Encerra stops a pass
						// between orders while an order already started runs to its end.
						PedidoSincronizacaoTO itemAtual = pedidosPendentesEnumerator.Current;

						// Muda o status para em execução
						_PedidoSincronizacaoNegocio.AtualizaStatus(StatusPedidoSincronizacaoEnum.EmAndamentoSicronismo, itemAtual.Codigo);
						Importa(itemAtual);
					}
				}
			}
		}

		/// <summary>
		/// Both importers are called, but each acts only on its own TipoDeSincronizacao, so at most
		/// one handles the order. An order of any other type is marked in progress and not saved
		/// again by this pass.
		/// </summary>
		private void Importa(PedidoSincronizacaoTO pedidoSincronizacao)
		{
			ImportaSincronizacaoDaLojaPrincipal(pedidoSincronizacao);
			ImportaSincronizacaoDaContingenciaDeRede(pedidoSincronizacao);
		}

		private void ImportaSincronizacaoDaContingenciaDeRede(PedidoSincronizacaoTO pedidoSincronizacao)
		{
			//ContingenciaDeRede
			if (pedidoSincronizacao.TipoDeSincronizacao == TipoDeSincronizacaoEnum.ViaContingenciaDeRede)
			{
				// Network contingency runs only when both the ContingenciaDeRede and
				// SincronizacoesGlobais features are active.
				if (FuncionalidadesSistemaNegocio.FuncionalidadeAtiva(FuncionalidadesSistemaEnum.ContingenciaDeRede) &&
					FuncionalidadesSistemaNegocio.FuncionalidadeAtiva(FuncionalidadesSistemaEnum.SincronizacoesGlobais))
				{
					using (SincronizacaoContingenciaRedeController sincController = new SincronizacaoContingenciaRedeController(pedidoSincronizacao, _ConfiguracaoContingenciaRedeNegocio.Entidade, _ConfiguracaoSistemaNegocio))
					{
						// The synchronizer's boolean result becomes the order's final status and
						// decides which kind of email is sent.
						bool resultado = sincController.Sincroniza();
						AtualizaPedidosPendentes(resultado, pedidoSincronizacao);
					}
				}
				else
				{
					// With either feature off, every detail carries the disabled-sync message and
					// the order is closed as failed.
					AtualizaDetalhePedidoError(pedidoSincronizacao, ConstantesMSG.TAG_SINCRONIZACAO_GLOBAL_DESABILITADA);
					AtualizaPedidosPendentes(false, pedidoSincronizacao);
				}
			}
		}

		/// <summary>
		/// Resets every detail to zero percent, status Indefinido and zero attempts, with the
		/// translated TagMsg as its message. These are the values AtualizaPedidosPendentes saves
		/// and puts in the email body.
		/// </summary>
		private void AtualizaDetalhePedidoError(PedidoSincronizacaoTO pedidoSincronizacao, int TagMsg)
		{
			foreach (var item in pedidoSincronizacao.Detalhes)
			{
				item.Percentual = 0;
				item.StatusPedidoMonitor = StatusPedidoSincronizacaoEnum.Indefinido;
				item.NumeroTentativa = 0;
				item.Mensagem = TraducaoAlnolor.TraduzTagCache(TagMsg);
			}
		}

		private void ImportaSincronizacaoDaLojaPrincipal(PedidoSincronizacaoTO pedidoSincronizacao)
		{
			//LojaPrincipal
			if (pedidoSincronizacao.TipoDeSincronizacao == TipoDeSincronizacaoEnum.ViaLojaPrincipal)
			{
				// The synchronizer runs only when the EspelhoLojaPrincipal feature and
				// HabilitaReplicacaoViaLojaPrincipal are both on, plus one trigger:
				// AtualizaPorIntervalo, AtualizaAposCargaRemota, AtualizaAposImportacaoManualMt1
				// or an order of type ImportacaoAutomaticaAoRestaurarATransferencia. Example: with
				// all three flags off, only that order type gets through.
				if (FuncionalidadesSistemaNegocio.FuncionalidadeAtiva(FuncionalidadesSistemaEnum.EspelhoLojaPrincipal))
				{
					if ((_ConfiguracaoLojaPrincipalNegocio.Entidade.ConfiguracaoBasicaDeContingencia.AtualizaPorIntervalo ||
						_ConfiguracaoLojaPrincipalNegocio.Entidade.ConfiguracaoBasicaDeContingencia.AtualizaAposCargaRemota ||
						_ConfiguracaoLojaPrincipalNegocio.Entidade.ConfiguracaoBasicaDeContingencia.AtualizaAposImportacaoManualMt1 ||
						pedidoSincronizacao.TipoDePedido == TipoDePedidoEnum.ImportacaoAutomaticaAoRestaurarATransferencia) &&
						_ConfiguracaoLojaPrincipalNegocio.Entidade.HabilitaReplicacaoViaLojaPrincipal)
					{
						using (SincronizacaoLojaPrincipalController sincLojaPrincipalController = new SincronizacaoLojaPrincipalController(pedidoSincronizacao, _ConfiguracaoLojaPrincipalNegocio.Entidade, _ConfiguracaoSistemaNegocio))
						{
							bool resultado = sincLojaPrincipalController.Sincroniza();
							AtualizaPedidosPendentes(resultado, pedidoSincronizacao);
						}
					}
					else
					{
						// Replication off or no trigger: the order is closed as failed, not left in progress.
						AtualizaDetalhePedidoError(pedidoSincronizacao, ConstantesMSG.TAG_ESPELHO_LOJA_DESABILITADO);
						AtualizaPedidosPendentes(false, pedidoSincronizacao);
					}
				}
				else
				{
					// Closed as failed with the same message tag as when replication is off.
					AtualizaDetalhePedidoError(pedidoSincronizacao, ConstantesMSG.TAG_ESPELHO_LOJA_DESABILITADO);
					AtualizaPedidosPendentes(false, pedidoSincronizacao);
				}
			}
		}

		/// <summary>
		/// Sends at most one email: the failure message when resultado is false and
		/// EnviarEmailFalha is set, or the success message when resultado is true and
		/// EnviarEmailSucesso is set.
		/// </summary>
		private void FazEnvioEmail(bool resultado, IEnumerable<PedidoSincronizacaoDetalheTO> detalhes, ConfiguracaoBasicaDeContingenciaTO configuracaoBasicaDeContingencia, TipoDeSincronizacaoEnum tipoDeSincronizacao)
		{
			try
			{
				//Código de contingencia configurado
				int? codigoEmail = configuracaoBasicaDeContingencia.CodiogDoEMail;
				// The lifted comparison is false for null, so a missing, zero or negative email
				// code sends nothing.
				if (codigoEmail > 0)
				{
					//Declara as mensagens habilitadas por default
					int tagMsgFalha = ConstantesMSG.TAG_NOTIFICACAO_FALHA_LOJA_PRINCIPAL;
					int tagMsgSucesso = ConstantesMSG.TAG_NOTIFICACAO_SUCESSO_LOJA_PRINCIPAL;

					//Caso seja tipo de sincronização por Contingencia de rede, troca as tags
					if (tipoDeSincronizacao == TipoDeSincronizacaoEnum.ViaContingenciaDeRede)
					{
						// Network contingency orders replace both main-store default tags.
						tagMsgFalha = ConstantesMSG.TAG_NOTIFICACAO_FALHA_CONTINGENCIA;
						tagMsgSucesso = ConstantesMSG.TAG_NOTIFICACAO_SUCESSO_CONTINGENCIA;
					}

					//Envia email
					if ((!resultado && configuracaoBasicaDeContingencia.EnviarEmailFalha)) { EnvioEMailController.FazEnvioEmail(codigoEmail.Value, TraducaoAlnolor.TraduzTagCache(tagMsgFalha), MontaCorpo(detalhes)); }
					if ((resultado && configuracaoBasicaDeContingencia.EnviarEmailSucesso)) { EnvioEMailController.FazEnvioEmail(codigoEmail.Value, TraducaoAlnolor.TraduzTagCache(tagMsgSucesso), MontaCorpo(detalhes)); }
				}
			}
			catch (Exception exe)
			{
				// Errors go to the text log and are swallowed; the order was already saved, so an
				// email failure leaves its status unchanged.
				LoggerApp.GeraLogCRTXT(MethodInfo.GetCurrentMethod().Name, GetType().ToString(), exe.Message);
			}
		}

		/// <summary>
		/// Builds an HTML table whose header row holds the three translated column tags. Each
		/// detail adds a row with its CodiogoDaLoja, its DataUltimaAtualizacao as a short date in
		/// the current culture, and its Mensagem. Null or empty details give a table with only the
		/// header row.
		/// </summary>
		public string MontaCorpo(IEnumerable<PedidoSincronizacaoDetalheTO> detalhes)
		{
			string body = @"<table border=1 width=100%>
                <thead>
                    <tr align='center'>
                        <td>" + TraducaoAlnolor.TraduzTagCache(ConstantesMSG.TAG_NUMERO_DA_LOJA) + @"</td>
                        <td>" + TraducaoAlnolor.TraduzTagCache(ConstantesMSG.TAG_DATA_ULTIMA_ATUALIZACAO) + @"</td>        
                        <td>" + TraducaoAlnolor.TraduzTagCache(ConstantesMSG.TAG_DATA_MENSAGEM) + @"</td>        
                    </tr>
                </thead>";

			if (detalhes != null && detalhes.Any())
			{
				body += @"<tbody>";
				foreach (PedidoSincronizacaoDetalheTO detalheTO in detalhes)
					body += @"<tr align='center'><td>" + detalheTO.CodiogoDaLoja + "</td><td>" + detalheTO.DataUltimaAtualizacao.ToShortDateString() + "</td><td>" + detalheTO.Mensagem + "</td></tr>";

				body += @"</tbody>";
			}

			body += @"</table>";

			return body;
		}

		/// <summary>
		/// The order is closed as Finalizado, or as Sucesso when resultado is true, with
		/// DataProcessamento set to now and saved under its own Codigo. The email step runs only
		/// after a successful save, using the main-store configuration unless the order is a
		/// network contingency one. A failed save is logged as Fatal with an empty exception, and
		/// no email is sent.
		/// </summary>
		private void AtualizaPedidosPendentes(bool resultado, PedidoSincronizacaoTO pedidoSincronizacaoTO)
		{
			using (PedidoSincronizacaoNegocio _PedidoSincronizacaoNegocio = new PedidoSincronizacaoNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
			{
				_PedidoSincronizacaoNegocio.Entidade = pedidoSincronizacaoTO;
				_PedidoSincronizacaoNegocio.Entidade.DataProcessamento = DateTime.Now;
				_PedidoSincronizacaoNegocio.Codigo = _PedidoSincronizacaoNegocio.Entidade.Codigo;
				_PedidoSincronizacaoNegocio.Entidade.StatusDoPedido = StatusPedidoSincronizacaoEnum.Finalizado;

				if (resultado)
					_PedidoSincronizacaoNegocio.Entidade.StatusDoPedido = StatusPedidoSincronizacaoEnum.Sucesso;

				if (_PedidoSincronizacaoNegocio.Salva())
				{
					ConfiguracaoBasicaDeContingenciaTO configuracaoBasicaDeContingencia = _ConfiguracaoLojaPrincipalNegocio.Entidade.ConfiguracaoBasicaDeContingencia;
					if (pedidoSincronizacaoTO.TipoDeSincronizacao == TipoDeSincronizacaoEnum.ViaContingenciaDeRede)
						configuracaoBasicaDeContingencia = _ConfiguracaoContingenciaRedeNegocio.Entidade.ConfiguracaoBasicaDeContingencia;

					//Se ativado envia e-mail notificando statu da importação
					FazEnvioEmail(resultado, _PedidoSincronizacaoNegocio.Entidade.Detalhes, configuracaoBasicaDeContingencia, pedidoSincronizacaoTO.TipoDeSincronizacao);
				}
				else
				{
					LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.Fatal, new Exception(), this.GetType().ToString(), MethodInfo.GetCurrentMethod().Name, false, false);
				}
			}
		}

		private void TrataErro(Exception err, string metodo)
		{
			LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.Fatal, err, this.GetType().ToString(), metodo, false, false);
		}

		#region IDisposable membros

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The _disposed flag makes a second call do nothing; the three configuration objects are
		/// released.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				// Se deve limpar os recursos gerenciados
				if (disposing)
				{
					if (_ConfiguracaoContingenciaRedeNegocio != null)
						_ConfiguracaoContingenciaRedeNegocio.Dispose();

					if (_ConfiguracaoLojaPrincipalNegocio != null)
						_ConfiguracaoLojaPrincipalNegocio.Dispose();

					if (_ConfiguracaoSistemaNegocio != null)
						_ConfiguracaoSistemaNegocio.Dispose();
				}
				this._disposed = true;
			}
		}

		#endregion IDisposable membros
	}
}
