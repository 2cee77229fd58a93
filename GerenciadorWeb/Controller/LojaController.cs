/*
 * Routes messages from weighing scales to one worker per store and answers each one over TCP.
 * AdicionaMsgFila looks up or creates the controller for the store code in the shared
 * LojasController dictionary and queues the message there. Each controller's background thread
 * takes messages in arrival order and picks a handler by opcode. A handler decodes the payload,
 * updates records through the business classes and usually sends a reply through
 * LojasController.Instancia.EnviaMensagemTCP. The queue is shared between callers and the worker
 * under a lock. A 30-minute idle stopwatch stops the worker, and the next queued message starts a
 * new one.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Criptografia;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Exceptions;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.GerenciadorWeb;
using Alnolor.MGV6.Negocio.GerenciadorWeb.Estrutura;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.WebService.Negocio;
using Alnolor.MGV6.WebService.Negocio.MGVService;
using System.Reflection;

namespace GerenciadorWeb.Controller
{
    /// <summary>
    /// One instance per store code. The constructor is private, so instances are made only in
    /// AdicionaMsgFila, and each instance owns its queue, its worker thread and its operator cache.
    /// </summary>
    class LojaController
    {
        /// <summary>
        /// Holds the current worker thread. CriaThread replaces it, and ProcessaMensagens compares
        /// it with Thread.CurrentThread so that an older worker stops once a newer one exists.
        /// </summary>
        private Thread threadLoja;

        //Determina se esta antenas MSC estao compondo um sistema centralizado
        public static bool ModoSincronizacaoGlobalHabilitado { get; set; }

        //Registra o ultimo momento em que a thread recebeu alguma mensagemt
        private Boolean threadAtiva = false;
        /// <summary>
        /// Restarted on every enqueue, including duplicates that are dropped, and on construction.
        /// The worker calls Encerra once it reads 30 minutes or more.
        /// </summary>
        private Stopwatch swRegistraAtividade = new Stopwatch();
        /// <summary>
        /// FIFO of pending messages, which also serves as the lock object. The worker only peeks
        /// the head while it handles a message and dequeues it afterwards, so the message in
        /// progress still counts in the duplicate check of AdicionaMsgNaFilaLoja.
        /// </summary>
        private Queue<DadosFilaLojaController> FilaMsgRecebidas = new Queue<DadosFilaLojaController>();
        /// <summary>
        /// Cache of operator and scale pairs used to refuse a login at a second scale of this
        /// store. It starts empty for each instance and is read and changed only by handlers
        /// running on the worker thread.
        /// </summary>
        private List<DadosOperadorBalanca> lstLojaOperadores = new List<DadosOperadorBalanca>();

        //Quando uma nova instancia da classe eh criada eh iniciada uma thread para processar as mensagens da loja
        private LojaController(int codigoLoja)
        {
            // Set before CriaThread because the thread name is built from it.
            CodigoLoja = codigoLoja;
            CriaThread();
            swRegistraAtividade.Restart();
        }


        /// <summary>
        /// The flag is set before Start so the new thread's loop condition is true from its first
        /// check. Assigning the new thread to threadLoja makes any previous worker fail its
        /// identity test and leave its loop.
        /// </summary>
        private void CriaThread()
        {
            threadAtiva = true;
            threadLoja = new Thread(ProcessaMensagens);
            // A background thread does not keep the process alive on shutdown.
            threadLoja.IsBackground = true;
            threadLoja.Name = "Thread_GerenciadorWeb_Loja_" + CodigoLoja.ToString();
            threadLoja.Start();
        }

        //Codigo da loja a qual a thread pertence
        public int CodigoLoja { get; set; }

        /// <summary>
        /// Entry point for every scale message: it finds the store's controller by its integer code
        /// and creates it on first use, then queues the message.
        /// </summary>
        public static void AdicionaMsgFila(DadosProtocoloTO dadosMsg, DadosLojaEBalanca dadosLojaBalanca)
        {
            ConcurrentDictionary<Int32, LojaController> lojas = LojasController.Instancia.ListaDeLojas;
            var codigoLoja = dadosLojaBalanca.loja.CodigoInt;
            if (!lojas.ContainsKey(codigoLoja))
            {
                LojaController recLoja = new LojaController(codigoLoja);
                // If another caller added the same key first, TryAdd returns false, and the
                // indexer below uses whichever instance the dictionary holds.
                lojas.TryAdd(codigoLoja, recLoja);
            }
            lojas[codigoLoja].AdicionaMsgNaFilaLoja(dadosMsg, dadosLojaBalanca);
            
        }

        //Encerra todas as instancias de Loja Controller
        public static void EncerraTodas()
        {
            // Stops every controller, then empties and nulls the shared dictionary. The null check
            // makes a second call do nothing.
            ConcurrentDictionary<Int32, LojaController> lojas = LojasController.Instancia.ListaDeLojas;
            if (lojas != null)
            {
                foreach (KeyValuePair<Int32, LojaController> item in lojas)
                    item.Value.Encerra();

                LojasController.Instancia.ListaDeLojas.Clear();
                LojasController.Instancia.ListaDeLojas = null;
            }
        }

        /// <summary>
        /// Clearing the flag makes the worker leave its loop at the next check, and pending
        /// messages are discarded. A message queued later finds the flag false and starts a fresh
        /// worker. The worker also calls this on itself after 30 idle minutes.
        /// </summary>
        public void Encerra()
        {
            threadAtiva = false;
            lock (FilaMsgRecebidas)
                FilaMsgRecebidas.Clear();
            
        }

        #region Processamento da fila de mensagens

        /// <summary>
        /// A message counts as a duplicate when its opcode, payload text and sender handle all
        /// equal those of a queued message. A duplicate is not queued, but it still resets the idle
        /// stopwatch. Example: a scale resends the same transaction while the first copy is being
        /// handled, and the resend is dropped.
        /// </summary>
        public void AdicionaMsgNaFilaLoja(DadosProtocoloTO dadosMsg, DadosLojaEBalanca dadosLojaBalanca)
        {
            DadosFilaLojaController dadosFilaInformada = null;

            //Verifica se existe outra mensagem com os mesmos dados na fila
            lock (FilaMsgRecebidas)
            {
                // The search runs under the queue lock because the worker dequeues concurrently.
                dadosFilaInformada = FilaMsgRecebidas.FirstOrDefault(valor => valor.dadosTcp.Opcode == dadosMsg.Opcode 
                                                                     &&  valor.dadosTcp.DadoProntoAsString.Equals(dadosMsg.DadoProntoAsString) 
                                                                     &&  valor.dadosTcp.HandleRemetente.Equals(dadosMsg.HandleRemetente));
            }

            if(dadosFilaInformada == null)
            {
                //Se ainda nao existir a insere na fila
                DadosFilaLojaController dados = new DadosFilaLojaController() { dadosLojaBalanca = dadosLojaBalanca, dadosTcp = dadosMsg };
                // Only messages that match nothing already queued are appended.
                lock (FilaMsgRecebidas)
                {
                    FilaMsgRecebidas.Enqueue(dados);
                }
            }

            // Any arrival, duplicate or not, counts as activity and postpones the 30-minute
            // shutdown.
            swRegistraAtividade.Restart();
            // Starts a new worker when the old one stopped through Encerra or through inactivity.
            if (!threadAtiva)
                CriaThread();
        }

        /// <summary>
        /// Thread para processamento da fila de mensagens recebidas da balanca
        /// </summary>
        private void ProcessaMensagens()
        {
            DadosFilaLojaController dadosFila = null;
            Boolean existeMsgPendente = false;

            // Ends also when a new thread has taken its place (a message restarted it right after Encerra).
            while (threadAtiva && threadLoja == Thread.CurrentThread)
            {
                try
                {
                    existeMsgPendente = false;
                    // Becomes true only after a message has been peeked, so the finally block
                    // dequeues exactly the message that was taken.
                    Boolean removerMensagemFinalmente = false;

                    // After 30 minutes with no enqueue, Encerra clears the flag and the queue, so
                    // the loop ends on its next condition check.
                    if (swRegistraAtividade.Elapsed.TotalMinutes >= 30)
                    {
                        Encerra();
                    }
                    else
                    {
                        try
                        {
                            if (FilaMsgRecebidas.Count > 0)
                            {
                                // Debug logging of the queue size, throttled inside the method.
                                LogaFilaGrande();

                                lock (FilaMsgRecebidas)
                                {
                                    // Peek leaves the message at the head while it is handled. It
                                    // is removed only in the finally block below.
                                    dadosFila = FilaMsgRecebidas.Peek();
                                    existeMsgPendente = true;
                                    removerMensagemFinalmente = true;
                                }
                            }

                            if (existeMsgPendente)
                            {
                                // The opcode becomes the enum. A value without a case falls to
                                // default, is ignored, and is still dequeued in finally.
                                OpcodeGerenciadorWebEnum opCode = (OpcodeGerenciadorWebEnum)Convert.ToInt32(dadosFila.dadosTcp.Opcode);
                                String dado = dadosFila.dadosTcp.DadoProntoAsString;

                                // Each handler catches its own errors. Most handlers send a reply
                                // even after a failure.
                                switch (opCode)
                                {
                                    //Numero de Carga reqeustado pela balanca Alnolor/Brivaren
                                    case OpcodeGerenciadorWebEnum.NumeroCarga:
                                        Trata_NumeroDeCarga(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca);
                                        break;
                                    //Persiste a transacao de outro Terminal
                                    case OpcodeGerenciadorWebEnum.TransacaoOutroTerminal:
                                        // Passes false as the auditoria flag of Trata_Transacao.
                                        // It only matters outside global mode.
                                        Trata_Transacao(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca, false);
                                        break;
                                    //Persiste a transacao que a propria balanca gerou
                                    case OpcodeGerenciadorWebEnum.TransacaoRealizada:
                                        // Passes true as the auditoria flag for a transaction the
                                        // scale produced itself.
                                        Trata_Transacao(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca, true);
                                        break;
                                    //Informacoes sobre pesagem dos produtos
                                    case OpcodeGerenciadorWebEnum.PesagemRealizada:
                                        Trata_PesagemRealizada(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca);
                                        break;
                                    //Pedido de login na balanca com usuario e senha
                                    case OpcodeGerenciadorWebEnum.PedidoLogin:
                                        Trata_PedidoLogin(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca);
                                        break;
                                    //Pedido de logoff na balanca com usuario que efetuou o login
                                    case OpcodeGerenciadorWebEnum.PedidoLogoff:
                                        Trata_PedidoLogoff(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca);
                                        break;
                                    //Estado da balanca
                                    case OpcodeGerenciadorWebEnum.EstadoBalanca:
                                        // This handler sends no reply to the scale.
                                        Trata_EstadoBalanca(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca);
                                        break;
                                    case OpcodeGerenciadorWebEnum.TesteConexao:
                                        Trata_TesteConexao(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca);
                                        break;
                                    case OpcodeGerenciadorWebEnum.SolicitaComanda:
                                        Trata_SolicitaComanda(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca);
                                        break;
                                    case OpcodeGerenciadorWebEnum.FechaComanda:
                                        Trata_FechaComanda(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca);
                                        break;
                                    case OpcodeGerenciadorWebEnum.CancelaComanda:
                                        Trata_CancelaComanda(dadosFila.dadosTcp, dado, dadosFila.dadosLojaBalanca);
                                        break;
                                    default:
                                        break;
                                }
                                // Short pause after each handled message, so the loop yields
                                // between messages.
                                Thread.Sleep(1);
                            }
                            else
                            {
                                // Polls the empty queue every 50 ms.
                                Thread.Sleep(50);
                            }
                        }
                        finally
                        {
                            // Runs even when a handler throws, so a failing message is removed
                            // instead of being handled again forever. Its protocol object is
                            // disposed and the reference dropped.
                            if (removerMensagemFinalmente)
                            {

                                lock (FilaMsgRecebidas)
                                {
                                    //Retira o primeiro da fila
                                    FilaMsgRecebidas.Dequeue();
                                    dadosFila.dadosTcp.Dispose();
                                    dadosFila = null;
                                }
                            }
                        }
                    }

                    
                }
                catch (Exception e)
                {
                    // Errors outside the handlers are logged under the store code from
                    // CodigoLojaOuGlobal. The 100 ms sleep keeps a repeating error from spinning
                    // the loop.
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), e.Message, CategoriaLogAplicacao.Error, CodigoLojaOuGlobal());
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Logs only when the debug flag is on, the current second is even and more than one
        /// message is waiting, which limits the log to about every other second while a backlog
        /// lasts.
        /// </summary>
        private void LogaFilaGrande()
        {
            if (MgvIni.GW_GeraLogDebug && DateTime.Now.Second % 2 == 0 && FilaMsgRecebidas.Count > 1)
            {
                LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, GetType().Name,
                            string.Format("Tamanho da fila de mensagens: {0} ", FilaMsgRecebidas.Count),
                            CategoriaLogAplicacao.TesteDeDesenvolvimento);
            }
        }


        /// <summary>
        /// Trata as requisicoes de numero de carga
        /// </summary>
        private void Trata_NumeroDeCarga(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            try
            {
                // Payload layout: the scale number in the first TAM_NBAL characters, then the load
                // number in the next TAM_NCARGA characters.
                int NumeroBalanca = Convert.ToInt32(dado.Substring(0, CONSTANTES.TAM_NBAL));
                int NumCarga = Convert.ToInt32(dado.Substring(CONSTANTES.TAM_NBAL, CONSTANTES.TAM_NCARGA));
                
                // A fixed two-character field at position 2 is parsed here. It is used only by the
                // local business call below.
                int CargaBalanca = Convert.ToInt32(dado.Substring(2, 2)); //Apenas para referencia!

                int retorno = 0;

                //MSC-413 Atualizado o status da comunicaçao com a balança independente do retorno do número de carga
                AtualizaStatusBalanca(dadosLojaBalanca);

                // When the scale number in the message differs from the registered one, the
                // mismatch is logged and no reply is sent. The last-communication time has already
                // been updated above.
                if (NumeroBalanca != dadosLojaBalanca.codigoBalanca)
                {
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), string.Format("Número da balança {0} (IP: {4}) informado na comunicação está diferente do nº da balança {1} cadastrada no MGV 6 na Loja: {3}. Número carga recebido: {2}. ", NumeroBalanca, dadosLojaBalanca.codigoBalanca, NumCarga, dadosLojaBalanca.loja.CodigoInt, e.EnderecoRemetente), CategoriaLogAplicacao.TesteDeDesenvolvimento, CodigoLojaOuGlobal());
                    return;
                }

                string resultado;
                

                // In global mode the load number comes from the global web service. Otherwise the
                // local business layer works it out.
                if (ModoSincronizacaoGlobalHabilitado)
                {
                    String GUID = String.Empty;

                    if (MgvIni.GW_GeraLogCargaAutomatica)
                        LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, GetType().ToString(),
                            string.Format(@"Carga automática solicitada via Web Service MGV6 Global. Balança {0} . Número de Carga {1}", dadosLojaBalanca.balancaIP, NumCarga),
                            CategoriaLogAplicacao.TesteDeDesenvolvimento);

                    MGVServiceClient srv = null;

                    // Sobrecarrega as propriedades do servico global para a URL do contingency (porta, protocolo e url)
                    LojaTO loja = ObtemDadosWSGlobal(dadosLojaBalanca);
                                        
                    // If the service cannot be started, retorno stays 0 and the scale receives a
                    // reply of all zeros.
                    if (WSClientHelper.InicialServico(loja, out srv, out GUID))
                    {
                        // The out argument of the next call replaces this value once the call
                        // returns.
                        retorno = dadosLojaBalanca.numeroCargaPrograma; //Tag130430 - Correcao do numero de carga sem retorno
                        srv.VerificaCargaAutomatica(out retorno, loja.CodigoInt, loja.PalavraChave, dadosLojaBalanca.balancaIP, NumCarga);

                        if (MgvIni.GW_GeraLogCargaAutomatica)
                            LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, GetType().ToString(),
                                string.Format(@"Número de Carga MGV6 Global: {0} , Balança {1}", retorno, dadosLojaBalanca.balancaIP),
                                CategoriaLogAplicacao.TesteDeDesenvolvimento);
                    }
                }
                else
                {
                    // MGV6 Global inativo
                    GerenciadorWebNegocio gWeb = new GerenciadorWebNegocio(dadosLojaBalanca.loja.CodigoInt);
                    // The reply uses numeroCargaPrograma, read from dadosLojaBalanca after this
                    // call returns.
                    gWeb.Trata_NumeroDeCarga(dadosLojaBalanca, NumCarga, CargaBalanca);
                    retorno = dadosLojaBalanca.numeroCargaPrograma; //Tag130430 - Correcao do numero de carga sem retorno
                    
                }

                // Pads the number with zeros to TAM_NCARGA digits. See Formata.
                resultado = Formata(retorno, CONSTANTES.TAM_NCARGA);

                // This reply is sent without the operator encryption that most other handlers
                // apply.
                LojasController.Instancia.EnviaMensagemTCP(resultado, e.EnderecoRemetente, e.HandleRemetente, OpcodeRespostaGerenciadorWebEnum.NumeroCarga, dadosLojaBalanca);
            }
            catch (Exception exc)
            {
                // A failure is logged with the sender IP, and no reply is sent.
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), exc.Message + " - IP: " + e.EnderecoRemetente, CategoriaLogAplicacao.Warning, dadosLojaBalanca.loja.CodigoInt);
            }
        }

        /// <summary>
        /// The reply starts as Mgv_False and is always sent, encrypted, with the TransacaoAuditado
        /// response opcode and the original payload as the last argument. In global mode the raw
        /// opcode and data go to Trata_TransacaoRaw, and the auditoria flag is not used. In local
        /// mode Trata_Transacao parses the data and uses the flag.
        /// </summary>
        private void Trata_Transacao(DadosProtocoloTO e, string dados, DadosLojaEBalanca dadosLojaBalanca, Boolean auditoria)
        {
            string resultado = ((int)MensagemRetornoWeb.Mgv_False).ToString();
            string str = string.Empty;

            try
            {
                // Recorded before processing, so the scale counts as communicating even if the
                // transaction fails.
                AtualizaStatusBalanca(dadosLojaBalanca);

                GerenciadorWebNegocio gWeb = new GerenciadorWebNegocio(dadosLojaBalanca.loja.CodigoInt);
                gWeb.IpBalanca = e.EnderecoRemetente;

                if (ModoSincronizacaoGlobalHabilitado)
                {
                    resultado = gWeb.Trata_TransacaoRaw(e.Opcode, dados).ToString();

                    if (MgvIni.GW_GeraLogDebug)
                        LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, this.GetType().Name, String.Format(@"Grava transação raw dados: {0}", e.DadoPronto),
                                                                         CategoriaLogAplicacao.TesteDeDesenvolvimento);
                }                    
                else
                    resultado = gWeb.Trata_Transacao(dados, auditoria).ToString();
            }
            catch (Exception exc)
            {
                // Any exception makes the reply Mgv_False, and the error is logged with the opcode
                // and IP.
                resultado = ((int)MensagemRetornoWeb.Mgv_False).ToString();
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().Name,
                    string.Format("Resposta: {0}{1}{2} \n\nOPCode: {3} Msg: {4} IP: {5}", resultado, Environment.NewLine, exc.Message, e.Opcode, str, e.EnderecoRemetente), CategoriaLogAplicacao.ErrorPalavraChaveWS, dadosLojaBalanca.loja.CodigoInt);
            }

            LojasController.Instancia.EnviaMensagemTCP(CriptografiaMGV6.ColocaCriptografiaOperador(resultado), e.EnderecoRemetente, e.HandleRemetente, OpcodeRespostaGerenciadorWebEnum.TransacaoAuditado, dadosLojaBalanca, dados);
        }

        /// <summary>
        /// Works like Trata_Transacao, but local mode uses Trata_PesagemRealizada, which returns
        /// the reply text directly. The reply uses the same TransacaoAuditado opcode.
        /// </summary>
        private void Trata_PesagemRealizada(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            string resultado = ((int)MensagemRetornoWeb.Mgv_False).ToString();
            string str = string.Empty;

            try
            {
                AtualizaStatusBalanca(dadosLojaBalanca);

                GerenciadorWebNegocio gWeb = new GerenciadorWebNegocio(dadosLojaBalanca.loja.CodigoInt);
                gWeb.IpBalanca = e.EnderecoRemetente;

                if (ModoSincronizacaoGlobalHabilitado)
                    resultado = gWeb.Trata_TransacaoRaw(e.Opcode, dado).ToString();
                else
                {
                    resultado = gWeb.Trata_PesagemRealizada(dado);
                }
            }
            catch (NegocioException nex)
            {
                // A NegocioException leaves resultado unassigned by the failed call, so the reply
                // keeps its initial Mgv_False. Only the log text differs from the general catch.
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().Name, 
                    nex.Message + " IP: " + e.EnderecoRemetente, 
                    CategoriaLogAplicacao.ErrorPalavraChaveWS,
                    dadosLojaBalanca.loja.CodigoInt);
            }
            catch (Exception exc)
            {
                resultado = ((int)MensagemRetornoWeb.Mgv_False).ToString();
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().Name,
                    string.Format("Resposta: {0}{1}{2} \n\nOPCode: {3} Msg: {4} IP: {5}", resultado, Environment.NewLine, exc.Message, e.Opcode, str, e.EnderecoRemetente), CategoriaLogAplicacao.ErrorPalavraChaveWS, dadosLojaBalanca.loja.CodigoInt);
            }

            LojasController.Instancia.EnviaMensagemTCP(CriptografiaMGV6.ColocaCriptografiaOperador(resultado), 
                                                            e.EnderecoRemetente, e.HandleRemetente, 
                                                            OpcodeRespostaGerenciadorWebEnum.TransacaoAuditado, 
                                                            dadosLojaBalanca, dado);
        }

        private void Trata_PedidoLogin(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            string resultado = string.Empty;

            try
            {
                // The login payload is decrypted, turned into bytes and copied into the InfoLogin
                // structure.
                string dadosSemCriptografia = CriptografiaMGV6.RetiraCriptografiaOperador(dado);

                byte[] arrBytes = Metodos.ConvertStringToByteList(dadosSemCriptografia);

                EstruturasGW.InfoLogin estruturaLogin = new EstruturasGW.InfoLogin();
                // ByteArrayToStructure takes a ref object, so the struct is boxed, filled and then
                // unboxed again.
                object objEstrutura = estruturaLogin;
                Metodos.ByteArrayToStructure(arrBytes, ref objEstrutura);
                estruturaLogin = (EstruturasGW.InfoLogin)objEstrutura;

                // Reached only if the payload parsed, so a malformed login does not update the
                // last-communication time.
                AtualizaStatusBalanca(dadosLojaBalanca);

                //MSC-308 - Faz o tratamento do login na estrutura da loja
                resultado = FazTratamentoPedidoLogin(estruturaLogin, dadosLojaBalanca);
            }
            catch
            {
                // Any parsing failure sends ParametrosInvalidos with scale number 0 and logoff
                // time 0. This has the same shape as the reply built by FazTratamentoPedidoLogin.
                resultado = ((int)MensagemRetornoWeb.Gw_ParametrosInvalidos).ToString() + string.Format(CONSTANTES.FORMATO_BALANCA, 0) + string.Format(CONSTANTES.FORMATO_TEMPO, 0);
            }

            LojasController.Instancia.EnviaMensagemTCP(CriptografiaMGV6.ColocaCriptografiaOperador(resultado), 
                                                        e.EnderecoRemetente, e.HandleRemetente, 
                                                        OpcodeRespostaGerenciadorWebEnum.PedidoLogin, dadosLojaBalanca);
        }

        private void Trata_PedidoLogoff(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            string resultado = ((int)MensagemRetornoWeb.Mgv_False).ToString();

            try
            {
                // The decrypted payload, with null characters removed and trimmed, must be a plain
                // integer scale number. Otherwise the catch replies Mgv_False and leaves the cache
                // and the status untouched.
                string dadosSemCriptografia = CriptografiaMGV6.RetiraCriptografiaOperador(dado).Replace(CONSTANTES.NULO, string.Empty).Trim();

                int balanca = Convert.ToInt32(dadosSemCriptografia);

                AtualizaStatusBalanca(dadosLojaBalanca);

                // Operador is left empty because AtualizaOperadorCache matches only on the scale
                // code. Every cached operator of the connected scale is dropped.
                DadosOperadorBalanca dadosOperador = new DadosOperadorBalanca() { CodBalaca = dadosLojaBalanca.codigoBalanca, CodLoja = dadosLojaBalanca.loja.CodigoInt, Operador = String.Empty };
                AtualizaOperadorCache(dadosOperador);

                using (BalancaNegocio balNeg = new BalancaNegocio(dadosLojaBalanca.loja.CodigoInt))
                {
                    // The scale number parsed from the payload, not the registered scale code, is
                    // marked as logged off.
                    balNeg.MarcaSituacaoLoginBalanca(balanca, (byte)Alnolor.MGV6.Comuns.Enums.EstadoBalanca.LogoffBalanca);
                }
                resultado = ((int)MensagemRetornoWeb.Mgv_True).ToString();
            }
            catch
            {
                resultado = ((int)MensagemRetornoWeb.Mgv_False).ToString();
            }

            LojasController.Instancia.EnviaMensagemTCP(CriptografiaMGV6.ColocaCriptografiaOperador(resultado), 
                                                        e.EnderecoRemetente, e.HandleRemetente, 
                                                        OpcodeRespostaGerenciadorWebEnum.PedidoLogoff, dadosLojaBalanca);
        }

        private void Trata_EstadoBalanca(DadosProtocoloTO e, string dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            string resultado = string.Empty;

            try
            {
                string dadosSemCriptografia = CriptografiaMGV6.RetiraCriptografiaOperador(dado);

                byte[] arrBytes = Metodos.ConvertStringToByteList(dadosSemCriptografia);

                // The state payload is decrypted and copied into InfoEstadoBal in the same way as
                // the login structure.
                EstruturasGW.InfoEstadoBal estruturaEstadoBalanca = new EstruturasGW.InfoEstadoBal();
                object objEstrutura = estruturaEstadoBalanca;
                Metodos.ByteArrayToStructure(arrBytes, ref objEstrutura);
                estruturaEstadoBalanca = (EstruturasGW.InfoEstadoBal)objEstrutura;

                // The registered scale code is used for both the scale and the operator updates
                // below.
                int numeroBalanca = dadosLojaBalanca.codigoBalanca;

                AtualizaStatusBalanca(dadosLojaBalanca);

                byte situacao = estruturaEstadoBalanca.Situacao;
                // For the two listed models the reported state is inverted: LogoffBalanca becomes
                // LoginBalanca, and any other value becomes LogoffBalanca.
                if(dadosLojaBalanca.CodigoTipoBalanca == Convert.ToByte(MODELO_BALANCA.SM17) || dadosLojaBalanca.CodigoTipoBalanca == Convert.ToByte(MODELO_BALANCA.X275ABlack))
                {
                    //SM-17 - MSC-362 - Inverte o estado de Logoff para a SM 17 pois ela só manda no caso de alteração de estado utilizando
                    // a mesma informação de login e logoff com pequenas inversões dos bits
                    if (situacao == ((byte)EstadoBalanca.LogoffBalanca))
                        situacao = (byte)EstadoBalanca.LoginBalanca;
                    else
                        situacao = (byte)EstadoBalanca.LogoffBalanca;
                }


                using (BalancaNegocio balNeg = new BalancaNegocio(dadosLojaBalanca.loja.CodigoInt))
                {
                    balNeg.MarcaSituacaoLoginBalanca(numeroBalanca, situacao);
                }

                using (OperadorNegocio opNeg = new OperadorNegocio(dadosLojaBalanca.loja.CodigoInt))
                {
                    // On logoff, the operator found in the OPE_BALANCA column for this scale is
                    // marked Deslogado and unbound (balanca 0). On login, the operator code from
                    // the structure is marked Logado at this scale. This path does not change
                    // lstLojaOperadores.
                    if (situacao == (byte)EstadoBalanca.LogoffBalanca)
                    {
                        if (opNeg.Localiza("OPE_BALANCA", numeroBalanca.ToString()))
                        {
                            opNeg.Entidade.Estado = EstadoOperador.Deslogado;
                            opNeg.Entidade.Balanca = 0;
                            opNeg.Salva();
                        }
                    }
                    else
                    {
                        string codigoOperador = Metodos.ConvertByteListToString(estruturaEstadoBalanca.Operador).Replace(CONSTANTES.NULO, string.Empty).Trim();
                        if (opNeg.Localiza("OPE_OPERADOR", codigoOperador))
                        {
                            opNeg.Entidade.Estado = EstadoOperador.Logado;
                            opNeg.Entidade.Balanca = numeroBalanca;
                            opNeg.Salva();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are only logged, since this handler sends no reply.
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), exc.Message, CategoriaLogAplicacao.Error, CodigoLojaOuGlobal());
            }
        }

        private void Trata_TesteConexao(DadosProtocoloTO e, String dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            try
            {
                int pos = 0;

                // Plain payload: a 5-character model, then a 4-character scale number. These are
                // echoed back unencrypted. Example: "ABCDE0012" plus any further text gives the
                // reply "ABCDE0012". A shorter payload makes Substring throw, which is logged, and
                // nothing is sent.
                string ModeloBalanca = dado.Substring(pos, 5);
                pos += 5;

                string numeroBalanca = dado.Substring(pos, 4);
                pos += 4;

                //Descriptografado pq simples
                String resultado = ModeloBalanca + numeroBalanca;

                LojasController.Instancia.EnviaMensagemTCP(resultado, e.EnderecoRemetente, e.HandleRemetente, OpcodeRespostaGerenciadorWebEnum.TesteConexao, dadosLojaBalanca);
            }
            catch (Exception exc)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), exc.Message + Environment.NewLine + exc.StackTrace, CategoriaLogAplicacao.Error, CodigoLojaOuGlobal());
            }
        }

        private void Trata_SolicitaComanda(DadosProtocoloTO e, String dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            // 'F' is the reply when an exception occurs. It is still encrypted and sent.
            var resultado = 'F'.ToString();
                                
            try
            {
                dado = CriptografiaMGV6.RetiraCriptografiaOperador(dado);

                int pos = 0;
                // Only the first TAM_NBAL characters are read, as the scale code. Any further
                // characters are ignored.
                int codigoBalanca = Convert.ToInt32(dado.Substring(pos, CONSTANTES.TAM_NBAL));
                using (ComandaNegocio comandaNeg = new ComandaNegocio(dadosLojaBalanca.loja.CodigoInt))
                {
                    int? numeroComanda;
                    EnumRetornoComanda ret = comandaNeg.RegistraComandaBalanca(codigoBalanca, out numeroComanda);
                    if (ret == EnumRetornoComanda.Sucesso)
                    {
                        //Completa o zero se nao atingir o tamanho maximo
                        string strZero = Metodos.CompletaStr("", '0', MgvIni.GW_TamanhoCodigoComandaExito);
                        // Success reply: 'S', the configured width, then the number padded to that
                        // width. Example: width 4 and comanda 37 give "S40037", assuming
                        // CompletaStr returns four zeros.
                        resultado = 'S'.ToString() + MgvIni.GW_TamanhoCodigoComandaExito.ToString() + (numeroComanda.Value.ToString(strZero));
                    }
                    else
                        resultado = ((char)ret).ToString();
                }
            }
            catch (Exception exc)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), exc.Message + Environment.NewLine + exc.StackTrace, CategoriaLogAplicacao.Error, CodigoLojaOuGlobal());
            }

            string resultadoCriptografado = CriptografiaMGV6.ColocaCriptografiaOperador(resultado);

            LojasController.Instancia.EnviaMensagemTCP(resultadoCriptografado, e.EnderecoRemetente, e.HandleRemetente, OpcodeRespostaGerenciadorWebEnum.SolicitaComanda, dadosLojaBalanca);
        }

        private void Trata_FechaComanda(DadosProtocoloTO e, String dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            var resultado = 'F'.ToString();

            try
            {
                dado = CriptografiaMGV6.RetiraCriptografiaOperador(dado);

                int pos = 0;

                // Layout: the scale code in TAM_NBAL characters, then the comanda number in
                // GW_TamanhoCodigoComandaExito characters. This is the width used in the
                // SolicitaComanda reply. Example: with TAM_NBAL 2 and width 4, "030037" means
                // scale 3 and comanda 37.
                int codigoBalanca = Convert.ToInt32(dado.Substring(pos, CONSTANTES.TAM_NBAL));
                pos += CONSTANTES.TAM_NBAL;

                int numeroComanda = Convert.ToInt32(dado.Substring(pos, MgvIni.GW_TamanhoCodigoComandaExito));

                using (ComandaNegocio comandaNeg = new ComandaNegocio(dadosLojaBalanca.loja.CodigoInt))
                {
                    EnumRetornoComanda ret = comandaNeg.FechaComanda(codigoBalanca, numeroComanda);
                    // The business result is returned as its char value, or 'F' if an exception
                    // occurred.
                    resultado = ((char)ret).ToString();
                }
            }
            catch (Exception exc)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), exc.Message + Environment.NewLine + exc.StackTrace, CategoriaLogAplicacao.Error, CodigoLojaOuGlobal());
            }

            string resultadoCriptografado = CriptografiaMGV6.ColocaCriptografiaOperador(resultado);
            LojasController.Instancia.EnviaMensagemTCP(resultadoCriptografado, e.EnderecoRemetente, e.HandleRemetente, OpcodeRespostaGerenciadorWebEnum.FechaComanda, dadosLojaBalanca);
        }

        private void Trata_CancelaComanda(DadosProtocoloTO e, String dado, DadosLojaEBalanca dadosLojaBalanca)
        {
            var resultado = 'F'.ToString();

            try
            {
                dado = CriptografiaMGV6.RetiraCriptografiaOperador(dado);

                int pos = 0;

                // Same layout as FechaComanda: the scale code, then the comanda number in the
                // configured width.
                int codigoBalanca = Convert.ToInt32(dado.Substring(pos, CONSTANTES.TAM_NBAL));
                pos += CONSTANTES.TAM_NBAL;

                int numeroComanda = Convert.ToInt32(dado.Substring(pos, MgvIni.GW_TamanhoCodigoComandaExito));

                using (ComandaNegocio comandaNeg = new ComandaNegocio(dadosLojaBalanca.loja.CodigoInt))
                {
                    EnumRetornoComanda ret = comandaNeg.CancelaComanda(codigoBalanca, numeroComanda);
                    // The cancel result is sent as its char value, encrypted, or 'F' after an
                    // exception.
                    resultado = ((char)ret).ToString();
                }
            }
            catch (Exception exc)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, GetType().ToString(), exc.Message + Environment.NewLine + exc.StackTrace, CategoriaLogAplicacao.Error, CodigoLojaOuGlobal());
            }

            String resultadoCriptografado = CriptografiaMGV6.ColocaCriptografiaOperador(resultado);
            LojasController.Instancia.EnviaMensagemTCP(resultadoCriptografado, e.EnderecoRemetente, e.HandleRemetente, OpcodeRespostaGerenciadorWebEnum.CancelaComanda, dadosLojaBalanca);
        }
        #endregion
        
        //MSC 551 Global
        private LojaTO ObtemDadosWSGlobal(DadosLojaEBalanca dadosLojaBalanca)
        {
            // Outside global mode the object is returned with no settings filled in.
            // Trata_NumeroDeCarga calls this only in global mode.
            LojaTO loja = new LojaTO();

            // Verifica se o MGV6 Global esta configurado e em ação
            if (ModoSincronizacaoGlobalHabilitado)
            {
                //Usa o service do GLOBAL com as configs de contingency
                using (ConfiguracaoSistemaNegocio sisNeg = new ConfiguracaoSistemaNegocio(dadosLojaBalanca.loja.CodigoInt))
                {
                    sisNeg.CarregaConfiguracaoAtual();

                    // Takes the global service address but the contingency port, protocol and key,
                    // plus the store code of the current message.
                    loja.UrlDoWebService = sisNeg.EnderecoWSGlobal;
                    loja.Porta = sisNeg.PortaContingencia;
                    loja.Protocolo = (int)sisNeg.TipoProtocoloContingencia;
                    loja.PalavraChave = sisNeg.PalavraChaveContingencia;

                    loja.Codigo = dadosLojaBalanca.loja.Codigo;
                }
            }

            return loja;
        }


        /// <summary>
        /// Records the scale's last communication. Most handlers call it before their business
        /// logic, so contact is recorded even when the logic fails. The connection test and comanda
        /// handlers do not call it.
        /// </summary>
        private void AtualizaStatusBalanca(DadosLojaEBalanca dadosLojaBalanca)
        {
            using (BalancaNegocio balNeg = new BalancaNegocio(dadosLojaBalanca.loja.CodigoInt))
            {
                balNeg.AtualizaDataUltimaComunicacaoGW(dadosLojaBalanca.codigoBalanca);
            }
        }


        /// <summary>
        /// Store code used for log entries: 0 in central mode or when no store is logged in,
        /// otherwise the logged-in store's code.
        /// </summary>
        public static Int32 CodigoLojaOuGlobal()
        {
            if(InformacoesMGV.ModoCentral)
                return 0;
            else if(InformacoesMGV.LojaLogada != null)
                return InformacoesMGV.LojaLogada.CodigoInt;
            else
                return 0;
        }

        public static String Formata(Int32 dado, Int32 tamanho)
        {
            // The doubled braces produce a format such as "{0:0000}". Example: with a tamanho of
            // 4, and CompletaStr giving "0000", 42 becomes "0042". A number with more digits than
            // that is not cut.
            var zero = Metodos.CompletaStr("0", '0', tamanho);

            return String.Format(string.Format("{{0:{0}}}", zero), dado);
        }



        //MSC-308 - Avalia e faz o tratamento da estrutura de login que vem da balanca
        private String FazTratamentoPedidoLogin(EstruturasGW.InfoLogin estruturaLogin, DadosLojaEBalanca dadosLojaBalanca)
        {
            int numeroBalanca = 0;
            int tempoLogoff = 0;
            // The default code is returned when the operator is not found, or when the password
            // matches but the operator is inactive, blocked or not a standard user type.
            String resultado = ((int)MensagemRetornoWeb.Gw_NoMatchComputerName).ToString();

            try
            {
                // Operator code and password are taken from the byte fields with null characters
                // removed and the text trimmed. The password is then compared exactly with the
                // stored one.
                string operador = Metodos.ConvertByteListToString(estruturaLogin.Operador).Replace(CONSTANTES.NULO, string.Empty).Trim();

                // Tratamento para espaço na senha ("Senhas com espaços estão sendo retornadas com algum caractere (À, Á) que as impede de efetuar o login.")
                for (int i = 0; i < estruturaLogin.Senha.Length; i++)
                {
                    // Byte 129 is rewritten to 32, the ASCII space, before conversion, so that
                    // spaces in a password survive the comparison.
                    if (estruturaLogin.Senha[i] == 129)
                        estruturaLogin.Senha[i] = 32;
                }

                string senha = Metodos.ConvertByteListToString(estruturaLogin.Senha).Replace(CONSTANTES.NULO, string.Empty).Trim();

                using (OperadorNegocio opNeg = new OperadorNegocio(dadosLojaBalanca.loja.CodigoInt))
                {
                    if (opNeg.Localiza("OPE_OPERADOR", operador))
                    {
                        if (opNeg.Entidade.Senha.Equals(senha))
                        {
                            if ((opNeg.Entidade.Estado != EstadoOperador.Inativo) &&
                                (opNeg.Entidade.Bloqueado == false) &&
                                (opNeg.Entidade.TipoUsuario == 0)) // Apenas Padrao
                            {
                                // A login is refused as a duplicate only when this store's cache
                                // shows the operator on a different scale and not on this one.
                                if (OperadorLogadoEmOutraBalanca(operador, dadosLojaBalanca.loja.CodigoInt, dadosLojaBalanca.codigoBalanca))
                                {
                                    resultado = ((int)MensagemRetornoWeb.Gw_OperadorDuplicado).ToString();
                                }
                                else
                                {
                                    DadosOperadorBalanca dadosOperador = new DadosOperadorBalanca() { CodBalaca = dadosLojaBalanca.codigoBalanca, CodLoja = dadosLojaBalanca.loja.CodigoInt, Operador = operador };
                                    AddOperadorCache(dadosOperador);

                                    numeroBalanca = dadosLojaBalanca.codigoBalanca;

                                    // The logoff time is sent only when the operator has automatic
                                    // logoff enabled. Otherwise it stays 0.
                                    if (opNeg.Entidade.Logoff)
                                        tempoLogoff = opNeg.Entidade.TempoLogoff;

                                    using (BalancaNegocio balNeg = new BalancaNegocio(dadosLojaBalanca.loja.CodigoInt))
                                    {
                                        balNeg.MarcaSituacaoLoginBalanca(numeroBalanca, (byte)Alnolor.MGV6.Comuns.Enums.EstadoBalanca.LoginBalanca);
                                    }

                                    resultado = ((int)MensagemRetornoWeb.Mgv_True).ToString();
                                }
                            }
                        }
                        else
                            resultado = ((int)MensagemRetornoWeb.Gw_UsuarioECodigoUsuarioInvalidos).ToString(); //Usuário ou código de usuário inválidos
                    }
                }
            }
            catch
            {
                // Any exception gives ParametrosInvalidos, and the scale number and time assigned
                // so far are kept.
                resultado = ((int)MensagemRetornoWeb.Gw_ParametrosInvalidos).ToString();
            }

            // Reply format: the result code, then the scale number and logoff time in their fixed
            // formats. Both are 0 unless the login succeeded.
            resultado = resultado + string.Format(CONSTANTES.FORMATO_BALANCA, numeroBalanca) + string.Format(CONSTANTES.FORMATO_TEMPO, tempoLogoff);

            return resultado;
        }

        /// <summary>
        /// Checks only this instance's cache, so "other scale" always means another scale of the
        /// same store. Example: cache holding operator "10" at scale 1; "10" logging in at scale 2
        /// gives true, and at scale 1 gives false.
        /// </summary>
        private Boolean OperadorLogadoEmOutraBalanca(String operador, Int32 codigoLoja, Int32 codigoBalanca)
        {
            var result = false;

            //Verifica se o operador ja esta logado em alguma balança daquela loja
            var logadoNaPropriaBalanca = lstLojaOperadores.Exists(o => o.Operador == operador && o.CodBalaca == codigoBalanca);
            
            //Nao esta logado na propria balanca
            if (!logadoNaPropriaBalanca)
            {
                foreach (var opBalanca in lstLojaOperadores)
                { 
                    //Encontrou o operador logado em outra balanca da mesma loja
                    if(!String.IsNullOrEmpty(opBalanca.Operador) && opBalanca.Operador == operador && opBalanca.CodBalaca != codigoBalanca)
                        result = true;
                }
            }
            else
                result = false;

            return result;
        }

        private void AddOperadorCache(DadosOperadorBalanca dados)
        {
            // Adds the pair only if the same operator and scale are not already cached, so
            // repeated logins at one scale create no duplicate entries.
            bool existe = lstLojaOperadores.Exists(o => o.Operador == dados.Operador && o.CodBalaca == dados.CodBalaca);
            
            if(!existe)
                 lstLojaOperadores.Add(dados);
        }

        private void AtualizaOperadorCache(DadosOperadorBalanca dados)
        {
            // Removes every cached operator of the scale, whatever the Operador value of the
            // argument.
            bool existe = lstLojaOperadores.Exists(o => o.CodBalaca == dados.CodBalaca);

            if (existe)
                lstLojaOperadores.RemoveAll(o => o.CodBalaca == dados.CodBalaca);
        }
    }
}
