/*
 * Operator session state with explicit values from 0 to 2.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EstadoOperador
    {
        Deslogado = 0,
        Logado = 1,
        Inativo = 2
    }
}
