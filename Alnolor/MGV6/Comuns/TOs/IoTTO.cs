/*
 * A message for an IoT device: the device id, its shared key and the JSON body.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class IoTTO
    {
        public string DeviceId { get; set; }

        public string SharedKey { get; set; }

        public string MensagemJson { get; set; }
    }
}
