/*
 * 0 and 1 mirror false and true; 2 to 5 name the Gw_ error cases.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum MensagemRetornoWeb
    {
        Mgv_False = 0,
        Mgv_True = 1,
        Gw_NoMatchComputerName = 2,
        Gw_OperadorDuplicado = 3,
        Gw_UsuarioECodigoUsuarioInvalidos = 4,
        Gw_ParametrosInvalidos = 5
    }
}
