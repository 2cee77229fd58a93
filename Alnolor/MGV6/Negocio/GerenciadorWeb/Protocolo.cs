namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    /// <summary>Base dos protocolos de quadro: o remetente dos últimos dados tratados.</summary>
    public abstract class Protocolo
    {
        public string Remetente { get; protected set; }
    }
}
