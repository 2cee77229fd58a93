/*
 * One line of a message: its line number and text.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class MensagemLinhaTO
    {
        public int Linha { get; set; }

        public string Texto { get; set; }
    }
}
