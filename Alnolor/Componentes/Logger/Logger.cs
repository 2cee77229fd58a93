namespace Alnolor.Componentes.Logger
{
    public static class Logger
    {
        /// <summary>Versão do programa que registra ("1.6.222").</summary>
        public static string VersaoApp { get; set; }

        /// <summary>Nome do programa; dá nome ao arquivo de log.</summary>
        public static string NomeAplicacao { get; set; }
    }
}
