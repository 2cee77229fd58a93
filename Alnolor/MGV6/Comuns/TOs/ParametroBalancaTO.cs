/*
 * A scale parameter record that adds only a description to its base.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class ParametroBalancaTO : AbstractTO
    {
        public string Descricao { get; set; }
    }
}
