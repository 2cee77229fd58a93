/*
 * Adds no members to CampoExtraTO; it differs only by type.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class CampoExtra3TO : CampoExtraTO
    {
    }
}
