// Stands in for a scale on the TCP network (what Alnolor.MGV6.Comunicacao.Balancas.BalancaPrixRedeFast talks to).
// Listens on 127.0.0.1:<porta>. "ESTADO" is answered "ESTADO|version|load number|labels printed|DMP store", then the
// report lines of <pasta>/balanca_<porta>.relatorios ("SOBRECARGA|weight", "ETIQUETAS|count", "CAPTURAZERO|value",
// "TRANSACOES|hour|count", "ACUMULADO|item|price|quantity|weight|transactions"; the file is then deleted), then "FIM".
// A line "DMP|store" there is not sent but kept: the scale then holds DMP data of that store (0 = none) until a load.
// A load ("CARGA|n", data lines, "FIM") is appended to <pasta>/balanca_<porta>.txt and answered
// "OK|<load number>" (one more per load).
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
            string relatorios = Path.Combine(pasta, "balanca_" + porta + ".relatorios");
            int numeroCarga = 0, etiquetas = 0, lojaDmp = 0;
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
                        string linha = leitor.ReadLine();
                        if (linha == "ESTADO")
                        {
                            string[] linhas = File.Exists(relatorios) ? File.ReadAllLines(relatorios) : new string[0];
                            File.Delete(relatorios);
                            foreach (string relatorio in linhas)
                                if (relatorio.StartsWith("ETIQUETAS|"))
                                    etiquetas += int.Parse(relatorio.Substring(10));
                                else if (relatorio.StartsWith("DMP|"))
                                    lojaDmp = int.Parse(relatorio.Substring(4));
                            linhas = Array.FindAll(linhas, l => !l.StartsWith("DMP|"));
                            Responde(fluxo, "ESTADO|PRIX STAND-IN 1.0|" + numeroCarga + "|" + etiquetas + "|" + lojaDmp + "\n" + string.Join("", Array.ConvertAll(linhas, l => l + "\n")) + "FIM\n");
                            linha = leitor.ReadLine();
                        }
                        if (linha == null)
                            continue;
                        recebido.AppendLine(linha);
                        while ((linha = leitor.ReadLine()) != null && linha != "FIM")
                            recebido.AppendLine(linha);
                        if (linha == null)
                            continue;
                        numeroCarga++;
                        lojaDmp = 0;
                        File.AppendAllText(arquivo, recebido.ToString() + "FIM " + numeroCarga + "\n");
                        Responde(fluxo, "OK|" + numeroCarga + "\n");
                    }
                    catch (IOException erro)
                    {
                        Console.Error.WriteLine(erro.Message);
                    }
                }
            }
        }

        private static void Responde(NetworkStream fluxo, string texto)
        {
            byte[] resposta = Encoding.UTF8.GetBytes(texto);
            fluxo.Write(resposta, 0, resposta.Length);
        }
    }
}
