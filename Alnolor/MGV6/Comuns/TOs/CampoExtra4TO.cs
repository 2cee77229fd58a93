/*
 * Adds no members to CampoExtraTO; only its type tells it apart.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class CampoExtra4TO : CampoExtraTO
    {
    }
}
