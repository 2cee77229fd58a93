/*
 * NaoUsa is 0, Deptos is 1 and Itens is 2; ConfiguracaoAplicacaoTO.PrecoPromocional holds one of
 * them.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum PrecoPromocionalEnum
    {
        NaoUsa,
        Deptos,
        Itens
    }
}
