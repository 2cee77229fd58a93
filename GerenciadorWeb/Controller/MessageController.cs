using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Negocio.Dados;
using Alnolor.Componentes;
using Alnolor.Componentes.Enum;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Negocio.GerenciadorWeb.ProtocoloTCP;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Negocio.Comum;
using Alnolor.MGV6.Negocio.GerenciadorWeb;

namespace GerenciadorWeb.Controller
{
    /// <summary>
    /// Controla o envio de mensagens, através da queue "FilaMsg"
    /// </summary>
    class MessageController
    {
        private ConcurrentQueue<DadosfilaMsg> FilaMsg = new ConcurrentQueue<DadosfilaMsg>();
        private Thread threadLoja;

        private int codigoLoja;
        private int codBalanca;
        bool threadAtiva = false;
        

        public MessageController(int codigoLoja, int codigoBalanca)
        {
            this.codigoLoja = codigoLoja;
            this.codBalanca = codigoBalanca;
        }


        /// <summary>
        /// Método EXECUTADO NA THREAD de CADA LOJA. Faz o controle de ENVIO de MENSAGENS para as balanças. Enquanto existirem dados na fila são enviados ao usuário.
        /// </summary>
        private void ControleEnvioMsg()
        {
            DadosfilaMsg DadosEnvio = null;
            // Runs until either the main service thread or this store's own flag is turned off, or
            // another thread has taken its place; an empty queue is polled every 250 ms.
            while (LojasController.Instancia.ThreadPrincipalAtiva && threadAtiva && threadLoja == Thread.CurrentThread)
            {
                if (FilaMsg.Count > 0) //Existe mensagens à serem enviadas...
                {
                    if (FilaMsg.TryDequeue(out DadosEnvio))
                    {
                        if (MgvIni.GW_GeraLogDebug)
                        {
                            // Logs only in debug mode and only when more than two messages are
                            // still waiting after the dequeue, as a sign that sending is falling
                            // behind.
                            if (FilaMsg.Count > 2) //A fila processa rápido (1 mais já é muito bom, rsrs) se aparecer aqui de vez enquanto significa que já está atrasando na fila, então vamos avisar a acumulação.
                            {
                                LoggerApp.GeraLogDebug(MethodBase.GetCurrentMethod().Name, this.GetType().Name, "Tamanho da fila de mensagens para enviar da balança: " + DadosEnvio.IP + " : " + FilaMsg.Count, CategoriaLogAplicacao.DEBUG);
                            }
                        }

                        Envia(DadosEnvio.Msg, DadosEnvio.IP, DadosEnvio.HandleDestino, DadosEnvio.opCode, DadosEnvio.dadosLojaBalanca, DadosEnvio.conexao, DadosEnvio.DadosParaLog);
                    }

                    // A short pause between messages even when more are queued, yielding the CPU
                    // to the sender threads of other scales.
                    Thread.Sleep(1); //Para dar bobeada e ver uma msg de outra balança.
                }
                else
                    Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Método chamado pelo método Encerra da LOJA, quando ela perde a conexão. Por isso os códigos há seguir:
        /// </summary>
        public void NotificaEncerramento()
        {
            threadAtiva = false; //Para a thread de envio de mensagem desta loja
            // Swaps in a fresh queue so messages still pending for the closed connection are
            // dropped. The sender loop may still hold the old queue reference until it sees
            // threadAtiva false.
            FilaMsg = new ConcurrentQueue<DadosfilaMsg>();
        }

        /// <summary>
        /// Método chamado pela SERVIÇO para a thread quando a LOJA É REMOVIDA.
        /// </summary>
        public void Encerra(bool efetuaAbort = true, bool efetuaJoin = true)
        {

            threadAtiva = false; //Para a thread de envio de mensagem desta loja
            try
            {
                // Join waits at most 50 ms; Abort is used only if the join times out and
                // efetuaAbort is set. With efetuaJoin false the thread is left to exit on its own
                // when it sees threadAtiva false or that threadLoja is no longer itself.
                if (threadLoja != null)
                    if (efetuaJoin)
                        if (!threadLoja.Join(50))//Attempt to complete the thread
                            if (efetuaAbort)
                                threadLoja.Abort();//Abort the thread
            }
            catch
            {
            }
            finally
            {
                // Always cleared, even if Join or Abort throws, so the next EnviaMsg starts a new
                // thread.
                threadLoja = null;
            }
        }

        /// <summary>
        /// Insere a mensagem na fila para ser enviada
        /// Caso a thread que controla esta fila não esteja ativa, a inicia
        /// </summary>
        public void EnviaMsg(string msg, string IP, int handleDestino, OpcodeRespostaGerenciadorWebEnum opCode, DadosLojaEBalanca dadosLojaBalanca, ConexoesTCP conexao, string dadosParaLog)
        {

            // The sender thread is created lazily on the first message and again after Encerra
            // sets threadLoja to null or NotificaEncerramento stops it, so a removed store restarts
            // sending when a new message arrives.
            if (threadLoja == null || !threadAtiva)
            {
                threadAtiva = true;
                threadLoja = new Thread(new ThreadStart(this.ControleEnvioMsg));
                threadLoja.Name = string.Format("threadEnvioMsgGerWeb_Loja_{0:0000}_Balanca_{1}", codigoLoja, codBalanca);
                threadLoja.IsBackground = true;
                threadLoja.Start();
            }
            DadosfilaMsg filaMsg = new DadosfilaMsg();
            filaMsg.conexao = conexao;
            filaMsg.dadosLojaBalanca = dadosLojaBalanca;
            filaMsg.IP = IP;
            filaMsg.Msg = msg;
            filaMsg.opCode = opCode;
            filaMsg.DadosParaLog = dadosParaLog;
            filaMsg.HandleDestino = handleDestino;

            FilaMsg.Enqueue(filaMsg);
        }



        /// <summary>
        /// Gera o pacote e envia uma mensagem ao tópico especificado
        /// </summary>
        private void Envia(string msg, string IP, int handleDestino, OpcodeRespostaGerenciadorWebEnum opCode, DadosLojaEBalanca dadosLojaBalanca, ConexoesTCP conexao, string dadosParaLog)
        {
            // Checked again per message because NotificaEncerramento can clear threadAtiva while
            // an item is already dequeued, so that item is discarded instead of sent.
            if (!threadAtiva)//Se a thread da balança foi desativada e tem alguma msg na fila ao reinciar a conexão não envia mensagem para esta thread.
                return;
            IP = IP.NullAsString().Trim();


            // Opcode is formatted to two characters to match TAM_OPCODE, e.g. opcode 7 gives "07".
            string strOpCode = LojaController.Formata((int)opCode, CONSTANTES.TAM_OPCODE);

            // One byte per char: (byte)c keeps only the low 8 bits, so characters above 255 are
            // truncated, not encoded. An empty msg gives an empty array.
            byte[] pacoteMsg = new byte[msg.Length];
            int cont = 0;

            foreach (char c in msg.ToCharArray())
            {
                pacoteMsg[cont] = (byte)c;
                cont++;
            }

            byte[] pacoteParaSocket = new byte[1024];
            try
            {
                if (conexao == null)
                {
                    // Logged with the store code, so dadosLojaBalanca must not be null even when
                    // the connection is missing.
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().Name, string.Format("Não foi possível enviar a mensagem. Conexao não encontrada para o Ip: {0}. Msg: {1} OpCode: {2}  -  IP: {0}", IP, msg, (int)opCode), CategoriaLogAplicacao.Erro, dadosLojaBalanca.loja.CodigoInt);//Log
                    return;
                }

                PTOL protocolo = conexao.ProtocoloEnvio;

                if (protocolo == null)
                {
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().Name, string.Format("Não foi possível enviar a mensagem. Protocolo nao encontrado para o Ip: {0}. Msg: {1} OpCode: {2}  -  IP: {0}", IP, msg, (int)opCode), CategoriaLogAplicacao.Erro, dadosLojaBalanca.loja.CodigoInt);//Log
                    return;
                }

                protocolo.OpCode = strOpCode;
                // GeraMensagem returns pacoteParaSocket through the out parameter, replacing the
                // 1024-byte buffer allocated above, and the returned length is what gets sent.
                int comprimentoMensagem = protocolo.GeraMensagem(pacoteMsg, out pacoteParaSocket); //Armazena o tamanho do pacote onde na posição 9 do header informa o tamanho total do pacote

                bool EnvioOk = conexao.TcpServer.EnviaCliente(pacoteParaSocket, comprimentoMensagem, handleDestino) == RetornoTCPServer.Ok;

                if (EnvioOk)
                {
                    if (MgvIni.GW_GeraLogMsgTCP)
                    {
                        try
                        {
                            // The record of the sent message is written only when GW_GeraLogMsgTCP
                            // is on. A database failure is logged as a warning and does not mark
                            // the send as failed.
                            using (MetodosBD metodosBD = new MetodosBD(dadosLojaBalanca.loja.CodigoInt))
                            {
                                metodosBD.SalvaMensagemTCPEnviada(msg, pacoteParaSocket, strOpCode, IP, Logger.NomeAplicacao, dadosParaLog, dadosLojaBalanca.codigoBalanca);
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().ToString(), ex.Message, CategoriaLogAplicacao.Aviso, dadosLojaBalanca.loja.CodigoInt);//Log
                        }
                    }
                }
                else
                {
                    // Any non-Ok return from EnviaCliente is logged as a disconnected client.
                    LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().Name, string.Format("Não foi possível enviar a mensagem. Cliente estava desconectado. IP: {0}.  Msg: {1} OpCode: {2}  -  IP: {0} - Handle: {3}", IP, msg, (int)opCode, handleDestino), CategoriaLogAplicacao.Erro, dadosLojaBalanca.loja.CodigoInt);//Log
                }
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLogBD(MethodBase.GetCurrentMethod().Name, this.GetType().Name, "Erro ao enviar a mensagem. Msg: " + msg + " OpCode: " + (int)opCode + "  -  IP: " + IP + " - Erro: " + ex.Message, CategoriaLogAplicacao.Erro, dadosLojaBalanca.loja.CodigoInt);//Log
            }
        }


    }


    /// <summary>
    /// One queued send. It holds everything Envia needs, so the message is sent later on the store
    /// thread with the connection captured at enqueue time.
    /// </summary>
    class DadosfilaMsg
    {
        public string Msg;
        public string IP;
        public OpcodeRespostaGerenciadorWebEnum opCode;
        public DadosLojaEBalanca dadosLojaBalanca;
        public ConexoesTCP conexao;
        public string DadosParaLog;
        public int HandleDestino;
    }
}
