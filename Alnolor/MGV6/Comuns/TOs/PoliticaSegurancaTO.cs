namespace Alnolor.MGV6.Comuns.TOs
{
    public class PoliticaSegurancaTO
    {
        public bool AtivaModoAuditoriaPorDepartamento { get; set; }
    }
}
