/*
 * Adds no members to CampoExtraTO; only its type distinguishes it.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class CampoExtra2TO : CampoExtraTO
    {
    }
}
