using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    /// <summary>Janela do dia em que a carga remota pode importar (só a hora conta).</summary>
    public class HorarioCargaRemotaTO
    {
        public DateTime HoraInicio { get; set; }

        public DateTime HoraTermino { get; set; }
    }
}
