/*
 * Adds nothing to BalancaPrix, so its Transmite throws NotSupportedException.
 */
namespace Alnolor.MGV6.Comunicacao.Balancas
{
    public class BalancaAclas : BalancaPrix
    {
    }
}
