namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Mensagens do log Alnolor (LGMGV6.LOG).
    /// </summary>
    public class LogAlnolorMessageNegocio : MensagemLogNegocio
    {
        public LogAlnolorMessageNegocio(int codigoLoja) : base(codigoLoja)
        {
        }
    }
}
