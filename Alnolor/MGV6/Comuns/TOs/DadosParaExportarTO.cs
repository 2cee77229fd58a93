/*
 * An AbstractTO that adds a single message text.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class DadosParaExportarTO : AbstractTO
    {
        public string Mensagem { get; set; }
    }
}
