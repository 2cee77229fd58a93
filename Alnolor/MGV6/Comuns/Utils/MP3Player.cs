using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.Utils
{
    /// <summary>
    /// Tocador do som de alarme. Sem saída de áudio aqui: só guarda o estado (tocando até Parar).
    /// </summary>
    public class MP3Player
    {
        public MP3Player()
        {
            Estado = EstadoMp3Player.Tocando;
        }

        public EstadoMp3Player Estado { get; private set; }

        public void Parar()
        {
            Estado = EstadoMp3Player.Parado;
        }
    }
}
