using System;

namespace Alnolor.MGV6.Negocio.IoT
{
    /// <summary>Envio de mensagens à nuvem IoT; um objeto só por programa.</summary>
    public class ConectorIoT
    {
        public static ConectorIoT Objeto { get; } = new ConectorIoT();

        public bool ResponsavelPorEnviarMensagensIoT { get; set; }

        /// <summary>
        /// Os endereços da nuvem vêm da configuração IoT, que nenhum destes programas ainda tem.
        /// </summary>
        public void ConfiguraUrls()
        {
        }
    }
}
