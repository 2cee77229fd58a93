namespace Alnolor.MGV6.Comuns.TOs
{
    /// <summary>Base dos registros lidos das tabelas.</summary>
    public abstract class AbstractTO
    {
        public string Codigo { get; set; }
    }
}
