// Stands in for the serial network manager of the scales (what Alnolor.MGV6.Comunicacao.GerenciadorRede talks to).
// "Balanca.exe gerenciador <pty> <pasta>": <pty> is one end of a pseudo-terminal pair made by socat, e.g.
//   socat pty,raw,echo=0,link=<dados>/COM1 pty,raw,echo=0,link=<pasta>/gerenciador.pty
// Frames are ASCII lines ("\n"), one answer per request:
//   "VERSAO" -> "VERSAO|GERENCIADOR STAND-IN 1.0"
//   "ALTERADAS" -> "ALTERADAS|<codes>": the scale codes, one a line, of <pasta>/gerenciador.alteradas joined by ","
//                  (the file is then deleted; empty list when there is none)
//   "CARGA|1=5;2=7" -> "OK" (the line is appended to <pasta>/gerenciador.txt)
//   "ENCERRA" -> "OK"
using System;
using System.IO;
using System.Text;

namespace Balanca
{
    public static class ServidorGerenciador
    {
        public static void Executa(string pty, string pasta)
        {
            string alteradas = Path.Combine(pasta, "gerenciador.alteradas");
            using (FileStream entrada = new FileStream(pty, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (FileStream canal = new FileStream(pty, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                Console.WriteLine("gerenciador " + pty);
                StringBuilder linha = new StringBuilder();
                int lido;
                while ((lido = Le(entrada)) >= 0)
                {
                    if (lido != '\n')
                    {
                        linha.Append((char)lido);
                        continue;
                    }
                    string pedido = linha.ToString().TrimEnd('\r');
                    linha.Clear();
                    string resposta = "ERRO";
                    if (pedido == "VERSAO")
                        resposta = "VERSAO|GERENCIADOR STAND-IN 1.0";
                    else if (pedido == "ALTERADAS")
                    {
                        string[] codigos = File.Exists(alteradas) ? File.ReadAllLines(alteradas) : new string[0];
                        File.Delete(alteradas);
                        resposta = "ALTERADAS|" + string.Join(",", codigos);
                    }
                    else if (pedido.StartsWith("CARGA|"))
                    {
                        File.AppendAllText(Path.Combine(pasta, "gerenciador.txt"), pedido + "\n");
                        resposta = "OK";
                    }
                    else if (pedido == "ENCERRA")
                        resposta = "OK";
                    byte[] dados = Encoding.ASCII.GetBytes(resposta + "\n");
                    canal.Write(dados, 0, dados.Length);
                    canal.Flush();
                }
            }
        }

        /// <summary>Um byte; -1 quando o outro lado do pseudo-terminal fechou.</summary>
        private static int Le(FileStream entrada)
        {
            try
            {
                return entrada.ReadByte();
            }
            catch (IOException)
            {
                return -1;
            }
        }
    }
}
