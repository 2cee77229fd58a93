namespace Alnolor.MGV6.Comuns.TOs
{
    public class PoliticaSegurancaTO
    {
        public bool AtivaCargaRemotaTCP { get; set; }
    }
}
