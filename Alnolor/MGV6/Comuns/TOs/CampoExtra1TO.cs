/*
 * Adds no members to CampoExtraTO; only its type sets it apart.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class CampoExtra1TO : CampoExtraTO
    {
    }
}
