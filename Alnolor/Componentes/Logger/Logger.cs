using System;
using System.IO;
using Alnolor.Componentes.Eventos;

namespace Alnolor.Componentes.Logger
{
    /// <summary>
    /// Log em texto da aplicação: uma linha por mensagem em NomeAplicacao.log na pasta de dados comum.
    /// </summary>
    public static class Logger
    {
        private static readonly object trava = new object();

        public static string VersaoApp { get; set; }

        public static string NomeAplicacao { get; set; }

        public static bool RealizaLimpezaLogsAoLogar { get; set; }

        /// <summary>Chamado antes de gravar; Arg1 = mensagem; o manipulador põe Arg5 = false para descartar a linha.</summary>
        public static event EventHandler<EventoPadrao> onFiltro;

        public static void GeraLog(string msg, CategoriaLogAplicacao categoria)
        {
            EventoPadrao evento = new EventoPadrao { Arg1 = msg, Arg5 = true };
            if (onFiltro != null)
                onFiltro(null, evento);
            if (!evento.Arg5)
                return;
            string arquivo = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), (NomeAplicacao ?? "MGV6") + ".log");
            lock (trava)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
                File.AppendAllText(arquivo, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " [" + categoria + "] " + msg + Environment.NewLine);
            }
        }
    }
}
