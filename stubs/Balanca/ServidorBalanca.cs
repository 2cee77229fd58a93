// Stands in for a scale on the TCP network (what Alnolor.MGV6.Comunicacao.Balancas.BalancaPrixRedeFast talks to).
// Listens on 127.0.0.1:<porta>; a load ("CARGA|n", data lines, "FIM") is appended to <pasta>/balanca_<porta>.txt and
// answered "OK|<load number>" (one more per load).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Balanca
{
    public static class ServidorBalanca
    {
        public static void Executa(int porta, string pasta)
        {
            string arquivo = Path.Combine(pasta, "balanca_" + porta + ".txt");
            int numeroCarga = 0;
            TcpListener ouvinte = new TcpListener(IPAddress.Loopback, porta);
            ouvinte.Start();
            Console.WriteLine("ouvindo " + porta);
            while (true)
            {
                using (TcpClient cliente = ouvinte.AcceptTcpClient())
                {
                    try
                    {
                        NetworkStream fluxo = cliente.GetStream();
                        StreamReader leitor = new StreamReader(fluxo, Encoding.UTF8);
                        StringBuilder recebido = new StringBuilder();
                        string linha;
                        while ((linha = leitor.ReadLine()) != null && linha != "FIM")
                            recebido.AppendLine(linha);
                        if (linha == null)
                            continue;
                        numeroCarga++;
                        File.AppendAllText(arquivo, recebido.ToString() + "FIM " + numeroCarga + "\n");
                        byte[] resposta = Encoding.UTF8.GetBytes("OK|" + numeroCarga + "\n");
                        fluxo.Write(resposta, 0, resposta.Length);
                    }
                    catch (IOException erro)
                    {
                        Console.Error.WriteLine(erro.Message);
                    }
                }
            }
        }
    }
}
