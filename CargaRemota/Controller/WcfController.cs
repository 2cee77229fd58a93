/*
 * Hosts MGVService as a WCF service inside the process and keeps it alive. Inicializa starts a
 * background thread that checks the ServiceHost every second and rebuilds and opens it whenever it
 * is missing or faulted. Encerra stops that thread, and the thread's finally block then closes or
 * aborts the host. InicializaWCF takes the base address from app settings for the chosen
 * Protocolo. It wires either one NetTcpBinding endpoint or soap, mex and rest HTTP endpoints, all
 * with size limits raised to int.MaxValue. Porta, Protocolo and TimeOut are read again on every
 * rebuild, so they should be set before Inicializa.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Security.Permissions;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.WCF;

namespace CargaRemota.Controller
{
    internal class WcfController : IDisposable
    {

        #region CONSTANTES_WCF
        /// <summary>
        /// Config keys, relative endpoint addresses, the default port and timings in milliseconds
        /// for the host and its monitor thread.
        /// </summary>
        private struct CONSTANTES_WCF
        {
            public const string HTTP_ADDRESS = "httpAddress";
            public const string TCP_ADDRESS = "tcpAddress";
            public const string MEX = "mex";
            public const string SOAP = "soap";
            public const string TCP = "tcp";
            public const string REST = "rest";
            public const int PORTA_PADRAO = 9300;
            /// <summary>
            /// Monitor poll interval; _timeOutAbort is kept longer so the wait in Encerra outlasts
            /// one poll.
            /// </summary>
            public const int _timeOut = 1000;
            public const int _timeOutAbort = 1200; //Tempo utilizado para forçar o fechamento da thread
            public const string THREAD_MONITORAMENTO_NAME = "Thread Monitoramento WCF MGV6";
        }
        #endregion

        #region VARIAVEIS

        private bool _disposed;        
        private Thread _threadMonitoramento;
        /// <summary>
        /// Single shared instance, created lazily by Instancia.
        /// </summary>
        private static WcfController _Instancia;


        /// <summary>
        /// Loop flag for MonitoraServico: set by Inicializa, cleared by Encerra, and also read by
        /// IsActive.
        /// </summary>
        private bool _threadMonitoramentoAtiva = false;
        private ServiceHost _host = null;
        #endregion

        #region METODOS

        public WcfController()
        {            
            //Passando os valores default
            Porta = CONSTANTES_WCF.PORTA_PADRAO;
        }

        internal void Inicializa()
        {
            // Prevents a second call from starting another monitor thread while one is running.
            if (!_threadMonitoramentoAtiva)
            {
                _threadMonitoramentoAtiva = true;
                _threadMonitoramento = new Thread(MonitoraServico);
                //para que fehce ao fechar o programa
                _threadMonitoramento.IsBackground = true;
                _threadMonitoramento.Name = CONSTANTES_WCF.THREAD_MONITORAMENTO_NAME;
                _threadMonitoramento.Start();
            }
        }

        public bool IsActive
        {
            get
            {
                return _threadMonitoramentoAtiva;
            }
        }

        public static WcfController Instancia
        {
            get
            {
                // Created on first read and returned unchanged afterwards.
                if (_Instancia == null)
                    _Instancia = new WcfController();
                return _Instancia;
            }
        }

        private void MonitoraServico()
        {
            try
            {
                //Faz indefinidamente a verificação e mantem a conexão ativa
                while (_threadMonitoramentoAtiva)
                {
                    // Null covers the first pass and any pass after a failed start; Faulted covers
                    // a host that broke while running.
                    if (_host == null || _host.State == CommunicationState.Faulted)
                        InicializaWCF();

                    // A failed start is retried on the next pass, one second later.
                    Thread.Sleep(CONSTANTES_WCF._timeOut);
                }

            }
            finally
            {
                // Also runs when Encerra aborts the thread, so the host is shut down on either
                // exit path.
                if (_host != null)
                {
                    // Close throws on a faulted host; Abort ends it.
                    if (_host.State == CommunicationState.Faulted)
                        _host.Abort();
                    else
                        _host.Close(); //Forçar o encerramento do serviço
                    // Cleared so that a later Inicializa builds a fresh host.
                    _host = null;
                }
            }

        }

        private void InicializaWCF()
        {
            try
            {
                //Faz a leitura da URI           
                var uri = ObtemUri(Protocolo);
                // TimeSpan(hours, minutes, seconds), so TimeOut counts minutes: a TimeOut of 5
                // gives 00:05:00 for open, send and receive.
                var timeOut = new TimeSpan(0, TimeOut, 0);
                // Null for protocols other than Http and Tcp; _host then stays null and the
                // monitor calls this again next second.
                if (uri != null)
                {
                    // Discards the faulted host before replacing it.
                    if (_host != null)
                        _host.Abort();
                    _host = new ServiceHost(typeof(MGVService), new Uri[] { uri });

                    // Tcp exposes a single endpoint at the relative address tcp under the base
                    // URI.
                    if (Protocolo == EnumProtocolo.Tcp)
                    {
                        var binding = new NetTcpBinding
                        {                            
                            OpenTimeout = timeOut,
                            ReceiveTimeout = timeOut,
                            SendTimeout = timeOut,
                            MaxReceivedMessageSize = int.MaxValue                            
                        };
                        // Reader quotas are raised along with MaxReceivedMessageSize so large
                        // messages are not rejected on read.
                        binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                        binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                        binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
                        binding.ReaderQuotas.MaxDepth = int.MaxValue;
                        binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
                        _host.AddServiceEndpoint(typeof(IMGVService), binding, CONSTANTES_WCF.TCP);
                    }
                    else
                    {
                        // Lets service metadata be fetched by HTTP GET, alongside the mex
                        // endpoint.
                        _host.Description.Behaviors.Add(new ServiceMetadataBehavior { HttpGetEnabled = true });

                        _host.AddServiceEndpoint(typeof(IMGVService), ObtemBasicHttpBindingPadrao(), CONSTANTES_WCF.SOAP);
                        _host.AddServiceEndpoint(typeof(IMetadataExchange), MetadataExchangeBindings.CreateMexHttpBinding(), CONSTANTES_WCF.MEX);
                        _host.AddServiceEndpoint(typeof(IMGVService), ObtemWebHttpBindingPadrao(), CONSTANTES_WCF.REST);
                        // The last endpoint is the rest one just added; WebHttpBehavior is what
                        // lets it answer web-style HTTP requests.
                        _host.Description.Endpoints[_host.Description.Endpoints.Count - 1].Behaviors.Add(new WebHttpBehavior());

                        // Endpoints[0] is the soap endpoint; each operation of its contract gets a
                        // serializer behavior, added when missing, with MaxItemsInObjectGraph
                        // raised.
                        var defaultContract = _host.Description.Endpoints[0].Contract;
                        foreach (OperationDescription desc in defaultContract.Operations)
                        {
                            DataContractSerializerOperationBehavior dataContractBehavior = desc.Behaviors.Find<DataContractSerializerOperationBehavior>();
                            if (dataContractBehavior == null)
                            {
                                dataContractBehavior = new DataContractSerializerOperationBehavior(desc);
                                desc.Behaviors.Add(dataContractBehavior);
                            }
                            dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                        }
                      
                    }

                    // Open fails on a bad address or a port in use; the catch below handles it.
                    _host.Open();
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged; the host is then dropped so the monitor retries.
                LoggerApp.GeraLogCRTXT(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.SincronizacaoControleSync);
                if (_host != null)
                    _host.Abort();
                // Null makes the next monitor pass build the host again.
                _host = null;
            }
        }

       

        private BasicHttpBinding ObtemBasicHttpBindingPadrao()
        {
            // Same minutes-based timeout and limits as the Tcp binding.
            var timeOut = new TimeSpan(0, TimeOut, 0);
           
            BasicHttpBinding binding = new BasicHttpBinding()
            {
                SendTimeout = timeOut,
                ReceiveTimeout = timeOut,
                OpenTimeout = timeOut,
                MaxReceivedMessageSize = int.MaxValue
            };

            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxDepth = int.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            return binding;
        }

        private WebHttpBinding ObtemWebHttpBindingPadrao()
        {
            var timeOut = new TimeSpan(0, TimeOut, 0);
            // Cookies are turned off on the rest endpoint; timeouts and limits match the soap
            // binding.
            WebHttpBinding binding = new WebHttpBinding()
            {
                AllowCookies = false,
                SendTimeout = timeOut,
                ReceiveTimeout = timeOut,
                OpenTimeout = timeOut,
                MaxReceivedMessageSize = int.MaxValue
            };

            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxDepth = int.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            return binding;
        }

        /// <summary>
        /// Both URIs are built on every call: each setting is a format string whose placeholders
        /// receive the machine name and Porta, for example 9300. A missing or malformed setting for
        /// either protocol throws here, even when that protocol is not the one selected.
        /// InicializaWCF catches the exception and logs it.
        /// </summary>
        private Uri ObtemUri(EnumProtocolo protocolo)
        {
            Dictionary<int, Uri> enderecosDeServico = new Dictionary<int, Uri>();
            enderecosDeServico.Add(
                (int)EnumProtocolo.Http,
                 new Uri(String.Format(ConfigurationManager.AppSettings[CONSTANTES_WCF.HTTP_ADDRESS], Environment.MachineName, Porta))
             );

            enderecosDeServico.Add((int)EnumProtocolo.Tcp,
                new Uri(String.Format(ConfigurationManager.AppSettings[CONSTANTES_WCF.TCP_ADDRESS], Environment.MachineName, Porta))
           );

            Uri retorno = null;
            // TryGetValue leaves retorno null for any protocol without an entry.
            enderecosDeServico.TryGetValue((int)protocolo, out retorno);
            return retorno;
        }

        /// <summary>
        /// Stops monitoring: clears the loop flag, waits, then aborts the thread.
        /// </summary>
        internal void Encerra()
        {
            if (_threadMonitoramentoAtiva)
            {
                _threadMonitoramentoAtiva = false;
                // 1200 ms exceeds the 1000 ms poll, so the loop normally sees the cleared flag and
                // ends on its own first.
                Thread.Sleep(CONSTANTES_WCF._timeOutAbort); //Aguarda a finalização da Thread
                // Ends the thread if it is still running; the finally block in MonitoraServico
                // then shuts down the host.
                _threadMonitoramento.Abort();
            }
        }



        #endregion


        #region propriedade

        /// <summary>
        /// Starts at 9300 from the constructor and fills a placeholder of the address settings.
        /// </summary>
        public int Porta { get; set; }
        public string PalavraChave { get; set; }

        /// <summary>
        /// Minutes, turned into the binding timeouts by new TimeSpan(0, TimeOut, 0).
        /// </summary>
        public int TimeOut { get; set; }

        /// <summary>
        /// Http selects the soap, mex and rest endpoints and Tcp selects the tcp endpoint; any
        /// other value leaves no host.
        /// </summary>
        public EnumProtocolo Protocolo { get; set; }



        #endregion


        #region dispose

        #region IDisposable implementation


        /// <summary>
        /// Garante que as conexões serão fechadas automaicameten.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Libera o recurso.
        /// </summary>
        /// <param name="disposing">Se definino true então está liberando todos os recurso malocados.</param>
        protected void Dispose(Boolean disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {

                }
                _disposed = true;
            }

        }

        #endregion
        #endregion
    }
}
