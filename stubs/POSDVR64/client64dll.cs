// Stands in for POSDVR64.client64dll, the wrapper of the native 64-bit POS/DVR library (Windows only) that sends
// weighing events to a Checkout Expert video/POS system. Only the two members the Gerenciador Web calls are here.
// PA_INIT opens a TCP connection to the Checkout Expert system at 127.0.0.1:portaBase from the scale's local port and
// keeps it, so the scale's port stays bound after the initialisation; PB_EVENT sends each event on it as one line of
// ';'-separated fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace POSDVR64
{
    public static class client64dll
    {
        private static readonly Dictionary<string, Socket> conexoes = new Dictionary<string, Socket>();

        public static void PA_INIT(string balanca, uint portaBalanca, uint portaBase)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, (int)portaBalanca));
                socket.Connect(new IPEndPoint(IPAddress.Loopback, (int)portaBase));
            }
            catch
            {
                socket.Dispose();
                throw;
            }
            lock (conexoes)
                conexoes[balanca] = socket;
        }

        public static void PB_EVENT(string balanca, string lojaId, string dataHora, string evento, short item, string descricao, string status,
            double tara, double quantidade, double peso, double preco, double total, string endereco, string codigoOperador, string operador,
            long sequencial, string pesoMaximo, double pesoLiquido, string cliente)
        {
            Socket socket;
            lock (conexoes)
                socket = conexoes[balanca];
            string linha = string.Join(";", new object[] { balanca, lojaId, dataHora, evento, item, descricao, status, tara, quantidade, peso, preco, total,
                endereco, codigoOperador, operador, sequencial, pesoMaximo, pesoLiquido, cliente }.Select(c => Convert.ToString(c, CultureInfo.InvariantCulture))) + "\n";
            socket.Send(Encoding.UTF8.GetBytes(linha));
        }
    }
}
