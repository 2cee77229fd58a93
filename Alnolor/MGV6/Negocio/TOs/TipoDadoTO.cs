using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.TOs
{
    /// <summary>Um tipo de dado escolhido para a sincronização; Codigo é o valor de TipoDadoEnum.</summary>
    public class TipoDadoTO : AbstractTO
    {
    }
}
