/*
 * Holds two static flags for the whole process. Each flag can be written only through its Set
 * method and is read through its property.
 */
namespace Alnolor.MGV6.Comuns.Utils
{
    /// <summary>Barra de progresso das comunicações mostrada pelos programas com janela.</summary>
    public static class BarraProgresso
    {
        public static bool ByPass { get; private set; }

        public static void SetByPassBarraProgresso(bool byPass)
        {
            ByPass = byPass;
        }

        public static bool EfetuandoCargaRemota { get; private set; }

        public static void SetEfetuandoCargaRemota(bool valor)
        {
            EfetuandoCargaRemota = valor;
        }
    }
}
