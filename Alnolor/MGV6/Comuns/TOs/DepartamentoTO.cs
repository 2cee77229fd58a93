/*
 * A department record: its description and whether audit mode is on for it.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class DepartamentoTO : AbstractTO
    {
        public bool AtivaModoAuditoria { get; set; }

        public string Descricao { get; set; }
    }
}
