/*
 * A minimal SMTP server on the loopback address that records each message it receives, so tests
 * can check the mail a program sends. The constructor starts the listener and a background accept
 * thread, and every connection is then served on its own thread. For each DATA command, Atende
 * builds an Email from the RCPT addresses and the message lines and adds it to the shared
 * Recebidos list under a lock. Tests call Espera to wait for the messages, and Dispose stops the
 * listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Backend.Tests.Part008
{
    /// <summary>
    /// Servidor SMTP mínimo em 127.0.0.1 para os testes: guarda cada e-mail recebido (destinatários e texto) ou,
    /// com recusa, responde 550 aos destinatários.
    /// </summary>
    public sealed class ServidorSmtp : IDisposable
    {
        /// <summary>
        /// One message per DATA command: Para holds the RCPT addresses given before it, and Texto
        /// holds the raw lines, each ending in CRLF.
        /// </summary>
        public class Email
        {
            public List<string> Para = new List<string>();
            public string Texto;

            /// <summary>O texto com o corpo decodificado (base64 ou quoted-printable).</summary>
            public string Decodificado
            {
                get
                {
                    // Texto must contain a blank line, because the header and body are split at
                    // the first CRLFCRLF.
                    int inicio = Texto.IndexOf("\r\n\r\n");
                    string cabecalho = Texto.Substring(0, inicio), corpo = Texto.Substring(inicio + 4);
                    // The word is searched anywhere in the header, ignoring case, so a
                    // Content-Transfer-Encoding of base64 is enough to select it.
                    if (cabecalho.IndexOf("base64", StringComparison.OrdinalIgnoreCase) >= 0)
                        corpo = Encoding.UTF8.GetString(Convert.FromBase64String(corpo.Replace("\r\n", "")));
                    else if (cabecalho.IndexOf("quoted-printable", StringComparison.OrdinalIgnoreCase) >= 0)
                        corpo = Encoding.UTF8.GetString(Encoding.GetEncoding(28591).GetBytes(System.Text.RegularExpressions.Regex.Replace(corpo.Replace("=\r\n", ""), "=([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString())));
                    return cabecalho + "\r\n\r\n" + corpo;
                }
            }
        }

        private readonly TcpListener ouvinte;
        /// <summary>
        /// When true, every RCPT gets 550 and no address is stored.
        /// </summary>
        private readonly bool recusa;
        /// <summary>
        /// Written by the connection threads and read by the test thread, so every access locks the
        /// list.
        /// </summary>
        public readonly List<Email> Recebidos = new List<Email>();

        public ServidorSmtp(int porta, bool recusa = false)
        {
            this.recusa = recusa;
            ouvinte = new TcpListener(IPAddress.Loopback, porta);
            ouvinte.Start();
            new Thread(Aceita) { IsBackground = true }.Start();
        }

        public List<Email> Espera(int quantidade, int segundos)
        {
            // Polls every 300 ms. The break leaves only the loop, so a copy is returned even if
            // fewer than quantidade messages arrived. For example, Espera(2, 10) returns one
            // message after about 10 s if only one came.
            for (DateTime limite = DateTime.Now.AddSeconds(segundos); DateTime.Now < limite; Thread.Sleep(300))
                lock (Recebidos)
                    if (Recebidos.Count >= quantidade)
                        break;
            lock (Recebidos)
                return Recebidos.ToList();
        }

        private void Aceita()
        {
            try
            {
                while (true)
                {
                    // After Stop, this call throws, and the catch ends the thread quietly.
                    TcpClient cliente = ouvinte.AcceptTcpClient();
                    // A separate thread per client lets several sessions run at once.
                    new Thread(() => Atende(cliente)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Atende(TcpClient cliente)
        {
            using (cliente)
            using (StreamReader leitor = new StreamReader(cliente.GetStream(), Encoding.UTF8))
            using (StreamWriter escritor = new StreamWriter(cliente.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                // A new Email is started after each DATA, so several messages in one session each
                // keep their own recipients.
                Email email = new Email();
                escritor.WriteLine("220 teste");
                string linha;
                while ((linha = leitor.ReadLine()) != null)
                {
                    // The uppercase copy is used only to match commands, while the address is cut
                    // from the original line to keep its case.
                    string comando = linha.ToUpper();
                    if (comando.StartsWith("EHLO") || comando.StartsWith("HELO"))
                        escritor.WriteLine("250 teste");
                    else if (comando.StartsWith("RCPT"))
                    {
                        if (recusa)
                            escritor.WriteLine("550 destinatario recusado");
                        else
                        {
                            email.Para.Add(linha.Substring(linha.IndexOf(':') + 1).Trim(' ', '<', '>'));
                            escritor.WriteLine("250 ok");
                        }
                    }
                    else if (comando == "DATA")
                    {
                        escritor.WriteLine("354 fim com .");
                        StringBuilder texto = new StringBuilder();
                        // Lines are read until a lone "."; if the connection closes first, the
                        // text read so far is still stored.
                        while ((linha = leitor.ReadLine()) != null && linha != ".")
                            texto.Append(linha).Append("\r\n");
                        email.Texto = texto.ToString();
                        lock (Recebidos)
                            Recebidos.Add(email);
                        email = new Email();
                        escritor.WriteLine("250 ok");
                    }
                    else if (comando == "QUIT")
                    {
                        escritor.WriteLine("221 fim");
                        break;
                    }
                    else
                        escritor.WriteLine("250 ok");
                }
            }
        }

        public void Dispose()
        {
            ouvinte.Stop();
        }
    }
}
