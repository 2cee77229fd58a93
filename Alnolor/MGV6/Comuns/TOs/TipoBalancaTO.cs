/*
 * A scale type, known only by its name.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class TipoBalancaTO
    {
        public string Nome { get; set; }
    }
}
