namespace Alnolor.MGV6.Comuns.Utils
{
    public static class BarraProgresso
    {
        /// <summary>Ligado quando quem importa é a carga remota (sem janela de progresso).</summary>
        public static bool EfetuandoCargaRemota { get; private set; }

        public static void SetEfetuandoCargaRemota(bool valor)
        {
            EfetuandoCargaRemota = valor;
        }
    }
}
