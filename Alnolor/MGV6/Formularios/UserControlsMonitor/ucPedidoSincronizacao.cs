using System.Data;
using System.Linq;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Formularios.UserControlsMonitor
{
    /// <summary>
    /// Os últimos pedidos de sincronização das lojas (TBPEDIDOSINCRONIZACAO da central), mostrados enquanto
    /// o controle está habilitado.
    /// </summary>
    public class ucPedidoSincronizacao : ucListaPeriodica
    {
        private static readonly string[] Status = { "Pendente", "Em andamento", "Concluído", "Falha" };

        public ucPedidoSincronizacao() : base("Pedidos de sincronização")
        {
            IniciaAtualizacao();
        }

        public void Encerra()
        {
            ParaAtualizacao();
        }

        public static string TextoStatus(object status)
        {
            int codigo = System.Convert.ToInt32(status);
            return codigo >= 0 && codigo < Status.Length ? Status[codigo] : codigo.ToString();
        }

        protected override string[] Linhas()
        {
            if (!Enabled || InformacoesMGV.LojaCentral == null)
                return null;
            DataTable dados = ConsultaLoja.Consulta(InformacoesMGV.LojaCentral.CodigoInt, "SELECT PSI_CODIGO, LOJ_CODIGO, PSI_DATA, PSI_STATUS FROM TBPEDIDOSINCRONIZACAO ORDER BY PSI_CODIGO DESC");
            return dados == null ? null : dados.Rows.Cast<DataRow>().Take(20).Select(l => string.Format("{0}  {1:dd/MM/yyyy HH:mm}  Loja {2}  {3}", l["PSI_CODIGO"], l["PSI_DATA"], l["LOJ_CODIGO"], TextoStatus(l["PSI_STATUS"]))).ToArray();
        }
    }
}
