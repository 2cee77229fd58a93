/*
 * Accepts scale connections on a TCP port. Inicializa starts a background accept thread. Each
 * client gets a handle from an interlocked counter, an entry in a concurrent dictionary and its
 * own background read thread. That thread raises OnChegadaDadosTCP for each read. When a read ends
 * or fails, the client is removed and closed and OnDesconexaoClient is raised. EnviaCliente finds
 * the handle and writes under a lock on the client. Para stops listening, closes every client and
 * empties the table.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Alnolor.Componentes.Enum;
using Alnolor.Componentes.Eventos;

namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    /// <summary>
    /// Servidor TCP das balanças: aceita clientes na porta, dá a cada um um handle e avisa cada leitura
    /// (OnChegadaDadosTCP) e desconexão (OnDesconexaoClient); as respostas vão por EnviaCliente no mesmo handle.
    /// </summary>
    public class TCPServerAlnolor : IDisposable
    {
        /// <summary>
        /// Replaced on each Inicializa; the accept thread compares against it to know when its
        /// listener is no longer current.
        /// </summary>
        private TcpListener ouvinte;
        private readonly ConcurrentDictionary<int, TcpClient> clientes = new ConcurrentDictionary<int, TcpClient>();
        /// <summary>
        /// Handles start at 1 and are not reused while the object lives, even across Para and a new
        /// Inicializa.
        /// </summary>
        private int ultimoHandle;
        /// <summary>
        /// volatile so the accept and read threads see the false set by Para without taking locks.
        /// </summary>
        private volatile bool ativo;

        public bool UtilizaTimeoutCliente { get; set; }
        public bool UtilizaVerificaoConexoesFechadas { get; set; }
        public bool VerificaConexoesFechadasEmIntervalos { get; set; }
        public bool UtilizaDelayParaVerificarConexoesFechadas { get; set; }
        public bool AguardaClientesEncerrarem { get; set; }
        public bool PermiteAdicionarIpRepetido { get; set; }
        public bool UsePing { get; set; }
        public bool EstabelecimentoDeClientsSincrono { get; set; }
        public bool VerificarConexoesFechadasEmBackGround { get; set; }
        public bool RespeitaFlagServerTransmitindo { get; set; }
        public bool ForcaAbortNoEncerramentoDosClients { get; set; }
        public bool ForcaJoinNoEncerramentoDosClients { get; set; }
        public int MetodoDeEncerramentoClientTCP { get; set; }
        public int TimeOutEmMsParaVerificarConexoesFechadas { get; set; }
        public int TimeOutParaDesconectarCliente { get; set; }

        /// <summary>Com UtilizaTimeoutCliente, o cliente que fica calado por esse tempo (ms) é desconectado.</summary>
        public int TimeoutCliente { get; set; }

        public int Porta { get; private set; }

        public string ErroServer { get; private set; }

        public event EventHandler<DadosProtocoloEventArgs> OnChegadaDadosTCP;
        public event EventHandler<EventArgs> OnErroServer;
        public event EventHandler<DadosConexaoEventArgs> OnDesconexaoClient;
        public event EventHandler<EventoPadrao> onServidorEmAtividade;

        public void Inicializa(int porta)
        {
            Porta = porta;
            ouvinte = new TcpListener(IPAddress.Any, porta);
            ouvinte.Start();
            ativo = true;
            // Background threads do not keep the process alive on exit.
            new Thread(Aceita) { IsBackground = true, Name = "TCPServerAlnolor_" + porta }.Start();
            // Arg1 carries the start time as text and Arg2 carries 0.
            onServidorEmAtividade?.Invoke(this, new EventoPadrao { Arg1 = DateTime.Now.ToString(), Arg2 = 0 });
        }

        private void Aceita()
        {
            // Captured so that after Para and a new Inicializa, this thread leaves the loop
            // instead of serving the new listener.
            TcpListener esteOuvinte = ouvinte;
            while (ativo && esteOuvinte == ouvinte)
            {
                try
                {
                    TcpClient cliente = esteOuvinte.AcceptTcpClient();
                    string ip = ((IPEndPoint)cliente.Client.RemoteEndPoint).Address.ToString();
                    // When repeats are not allowed, older clients from the same IP are closed,
                    // which ends their read threads and raises their disconnect events; the new
                    // client still gets a new handle.
                    if (!PermiteAdicionarIpRepetido)
                    {
                        // ToList takes a snapshot of the matches before any of them is closed.
                        foreach (KeyValuePair<int, TcpClient> outro in clientes.Where(c => Endereco(c.Value) == ip).ToList())
                            outro.Value.Close();
                    }
                    if (UtilizaTimeoutCliente)
                        cliente.ReceiveTimeout = TimeoutCliente;
                    int handle = Interlocked.Increment(ref ultimoHandle);
                    // Registered before the read thread starts, so the handle can already be found
                    // by EnviaCliente when the first data event arrives.
                    clientes[handle] = cliente;
                    new Thread(() => Le(handle, cliente, ip)) { IsBackground = true, Name = "TCPServerAlnolor_Cliente_" + handle }.Start();
                }
                catch (Exception e)
                {
                    // Errors after Para, such as Stop interrupting AcceptTcpClient, are not
                    // reported.
                    if (ativo)
                        Erro(e);
                }
            }
        }

        private static string Endereco(TcpClient cliente)
        {
            try
            {
                return ((IPEndPoint)cliente.Client.RemoteEndPoint).Address.ToString();
            }
            catch (Exception)
            {
                // A client whose socket can no longer give its endpoint yields null, which never
                // matches the new IP.
                return null;
            }
        }

        private void Le(int handle, TcpClient cliente, string ip)
        {
            // A 4096-byte buffer means a long or network-split message arrives over several
            // events, so the consumer has to reassemble it.
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream fluxo = cliente.GetStream();
                int lidos;
                // Read returns 0 when the peer closes; a change of ativo is only noticed after the
                // current Read returns.
                while (ativo && (lidos = fluxo.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Copied so that each event owns its bytes while the buffer is reused.
                    byte[] dado = new byte[lidos];
                    Array.Copy(buffer, dado, lidos);
                    OnChegadaDadosTCP?.Invoke(this, new DadosProtocoloEventArgs { HandleRemetente = handle, EnderecoRemetente = ip, Dado = dado });
                }
            }
            catch (Exception)
            {
            }
            // Reached on every exit, including the swallowed exceptions; TryRemove tolerates an
            // entry that Para already removed, and the disconnect event is raised in that case
            // too.
            TcpClient removido;
            clientes.TryRemove(handle, out removido);
            cliente.Close();
            OnDesconexaoClient?.Invoke(this, new DadosConexaoEventArgs { HandleRemetente = handle, EnderecoRemetente = ip });
        }

        private void Erro(Exception e)
        {
            // Only the latest message is kept.
            ErroServer = e.Message;
            OnErroServer?.Invoke(this, EventArgs.Empty);
        }

        public RetornoTCPServer EnviaCliente(byte[] pacote, int comprimento, int handle)
        {
            TcpClient cliente;
            if (!clientes.TryGetValue(handle, out cliente))
                return RetornoTCPServer.ClienteNaoEncontrado;
            try
            {
                // Locking on the client keeps writes from different threads from interleaving
                // frames on the same stream.
                lock (cliente)
                    cliente.GetStream().Write(pacote, 0, comprimento);
                return RetornoTCPServer.Ok;
            }
            catch (Exception e)
            {
                // A failed write also raises OnErroServer; the client stays in the table until its
                // read thread ends.
                Erro(e);
                return RetornoTCPServer.ErroEnvio;
            }
        }

        /// <summary>Verdadeiro quando a conexão do handle consta como estabelecida na lista do sistema.</summary>
        public bool VerificaClienteConectado(int handle, List<TcpConnectionInformation> conexoes)
        {
            TcpClient cliente;
            if (!clientes.TryGetValue(handle, out cliente))
                return false;
            try
            {
                EndPoint remoto = cliente.Client.RemoteEndPoint;
                // The caller supplies the list; a match needs the Established state, this server's
                // port and the same remote endpoint.
                return conexoes.Any(c => c.State == TcpState.Established && c.LocalEndPoint.Port == Porta && c.RemoteEndPoint.Equals(remoto));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Para de ouvir e fecha os clientes; Inicializa volta a ouvir.</summary>
        public void Para()
        {
            // ativo is cleared first so the error caused by Stop is not reported.
            ativo = false;
            ouvinte?.Stop();
            foreach (TcpClient cliente in clientes.Values)
                cliente.Close();
            // Cleared after closing; the read threads' later TryRemove calls then find nothing.
            clientes.Clear();
        }

        public void Dispose()
        {
            // Same as Para; Inicializa may not be called again afterwards only if the caller
            // disposes nothing else.
            Para();
        }
    }
}
