/*
 * Queues scale messages in each store's TBMENSAGEMIOT, and a background thread posts every unsent
 * one to the cloud and then marks it sent. ConfiguraUrls must run first, since a pass sends
 * nothing while the URL is empty. Inicializa starts the thread and Encerra stops and joins it.
 * ResponsavelPorEnviarMensagensIoT pauses sending while the thread keeps looping.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Text;
using System.Threading;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Negocio.IoT
{
    /// <summary>
    /// Conector das balanças com a nuvem IoT: as mensagens das balanças entram na fila TBMENSAGEMIOT da loja
    /// (MIO_ENVIADA = 0); enquanto este computador é o responsável (Inicializa até Encerra), cada mensagem não enviada
    /// de cada loja vai por HTTP POST para UrlNuvem/devices/DEVICEID/messages/events (MGV6.INI IoT_UrlNuvem) e é
    /// marcada enviada.
    /// </summary>
    public class ConectorIoT
    {
        public static ConectorIoT Objeto { get; } = new ConectorIoT();

        public bool ResponsavelPorEnviarMensagensIoT { get; set; }

        /// <summary>
        /// Empty until ConfiguraUrls runs; trailing slashes are trimmed so "host/" plus "/devices/"
        /// gives a single slash.
        /// </summary>
        private string urlNuvem = string.Empty;
        private Thread envio;
        /// <summary>
        /// volatile so the sending thread sees the value set by Encerra on its next check.
        /// </summary>
        private volatile bool ativo;

        public void ConfiguraUrls()
        {
            MgvIni.VerificaSePrecisaRecarregar();
            urlNuvem = MgvIni.IoT_UrlNuvem.TrimEnd('/');
        }

        public void Inicializa()
        {
            lock (this)
            {
                // Repeat calls do nothing while a thread exists, so only one sender runs.
                if (envio != null)
                    return;
                ativo = true;
                envio = new Thread(Envia) { IsBackground = true, Name = "ConectorIoT" };
                envio.Start();
            }
        }

        public void Encerra()
        {
            lock (this)
            {
                ativo = false;
                // Join waits out any pass in progress, and clearing envio lets Inicializa start a
                // new thread.
                envio?.Join();
                envio = null;
            }
        }

        private void Envia()
        {
            while (ativo)
            {
                foreach (LojaTO loja in LojaNegocio.RetornaListaLojas())
                {
                    // break skips the remaining stores for this pass; the outer loop still sleeps
                    // and tries again.
                    if (!ativo || !ResponsavelPorEnviarMensagensIoT || urlNuvem == string.Empty)
                        break;
                    try
                    {
                        using (FilaMsgIoTNegocio fila = new FilaMsgIoTNegocio(loja.CodigoInt))
                        {
                            foreach (DataRow linha in fila.MensagensNaoEnviadas().Rows)
                            {
                                using (WebClient cliente = new WebClient { Encoding = Encoding.UTF8 })
                                {
                                    cliente.Headers[HttpRequestHeader.ContentType] = "application/json";
                                    cliente.UploadString(urlNuvem + "/devices/" + Uri.EscapeDataString(Convert.ToString(linha["MIO_DEVICEID"])) + "/messages/events", Convert.ToString(linha["MIO_MENSAGEM"]));
                                }
                                // A message is marked only after the POST returns. An exception
                                // leaves this message and the store's later ones for a later pass,
                                // while the other stores go on.
                                fila.MarcaEnviada(Convert.ToInt32(linha["MIO_CODIGO"]));
                            }
                        }
                    }
                    catch (Exception erro)
                    {
                        LoggerApp.GeraLog("ConectorIoT: loja " + loja.Codigo + ": " + erro.Message, CategoriaLogAplicacao.Erro);
                    }
                }
                // Waits up to 5 s between passes (10 × 500 ms) and checks ativo every half second,
                // so Encerra is not held for the full wait.
                for (int i = 0; i < 10 && ativo; i++)
                    Thread.Sleep(500);
            }
        }

        public void AdicionaNaFila(IoTTO mensagem, int loja, int sequencia, int codigoBalanca)
        {
            using (FilaMsgIoTNegocio negocio = new FilaMsgIoTNegocio(loja))
            {
                // A null SharedKey is stored as an empty string, and MIO_DATA takes the database
                // server's clock.
                negocio.Executa("INSERT INTO TBMENSAGEMIOT (MIO_DATA, MIO_BALANCA, MIO_SEQUENCIA, MIO_DEVICEID, MIO_SHAREDKEY, MIO_MENSAGEM) VALUES (CURRENT_TIMESTAMP, @balanca, @sequencia, @device, @chave, @mensagem)",
                    new SqlParameter("@balanca", codigoBalanca), new SqlParameter("@sequencia", sequencia), new SqlParameter("@device", mensagem.DeviceId),
                    new SqlParameter("@chave", mensagem.SharedKey ?? string.Empty), new SqlParameter("@mensagem", mensagem.MensagemJson));
            }
        }
    }
}
