using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Negocio.IoT
{
    /// <summary>
    /// Conector das balanças com a nuvem IoT: as mensagens das balanças entram na fila TBMENSAGEMIOT da loja
    /// (MIO_ENVIADA = 0), de onde o computador responsável as envia. O envio à nuvem (URLs, Inicializa/Encerra do
    /// envio) não está escrito aqui: a nuvem não é alcançável deste back end.
    /// </summary>
    public class ConectorIoT
    {
        public static ConectorIoT Objeto { get; } = new ConectorIoT();

        public bool ResponsavelPorEnviarMensagensIoT { get; set; }

        public void ConfiguraUrls()
        {
        }

        public void Inicializa()
        {
        }

        public void Encerra()
        {
        }

        public void AdicionaNaFila(IoTTO mensagem, int loja, int sequencia, int codigoBalanca)
        {
            using (BalancaNegocio negocio = new BalancaNegocio(loja))
            {
                negocio.Executa("INSERT INTO TBMENSAGEMIOT (MIO_DATA, MIO_BALANCA, MIO_SEQUENCIA, MIO_DEVICEID, MIO_SHAREDKEY, MIO_MENSAGEM) VALUES (CURRENT_TIMESTAMP, @balanca, @sequencia, @device, @chave, @mensagem)",
                    new SqlParameter("@balanca", codigoBalanca), new SqlParameter("@sequencia", sequencia), new SqlParameter("@device", mensagem.DeviceId),
                    new SqlParameter("@chave", mensagem.SharedKey ?? string.Empty), new SqlParameter("@mensagem", mensagem.MensagemJson));
            }
        }
    }
}
