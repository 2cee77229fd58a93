/*
 * Shows the store's latest remote TCP load log entries in a monitor panel, refreshed every 2 s
 * between Inicia and Para. Set Loja before Inicia, because the first read runs at once.
 */
using System.Data;
using System.Linq;

namespace Alnolor.MGV6.Formularios.UserControlsMonitor
{
    /// <summary>
    /// As últimas linhas do log da carga remota por TCP da loja (TBLOGCARGAREMOTATCP: origem e mensagem).
    /// </summary>
    public class ucLogCargaRemotaTCP : ucListaPeriodica
    {
        public ucLogCargaRemotaTCP() : base("Carga remota TCP")
        {
        }

        public int Loja { get; set; }

        public void Inicia()
        {
            IniciaAtualizacao();
        }

        public void Para()
        {
            ParaAtualizacao();
        }

        protected override string[] Linhas()
        {
            DataTable dados = ConsultaLoja.Consulta(Loja, "SELECT LCR_DATA, LCR_ORIGEM, LCR_MENSAGEM FROM TBLOGCARGAREMOTATCP ORDER BY LCR_CODIGO DESC");
            // Takes the 20 newest entries by LCR_CODIGO. A null table from a failed query leaves
            // the panel empty.
            return dados == null ? null : dados.Rows.Cast<DataRow>().Take(20).Select(l => string.Format("{0:dd/MM/yyyy HH:mm:ss}  {1}: {2}", l["LCR_DATA"], l["LCR_ORIGEM"], l["LCR_MENSAGEM"])).ToArray();
        }
    }
}
