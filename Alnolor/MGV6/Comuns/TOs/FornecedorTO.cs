/*
 * A CampoExtraTO kind that adds no members of its own.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class FornecedorTO : CampoExtraTO
    {
    }
}
