using System.Data;
using System.Linq;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Formularios.UserControlsMonitor
{
    /// <summary>
    /// Os últimos pedidos de sincronização das lojas (TBPEDIDOSINCRONIZACAO da central, uma linha por loja do pedido,
    /// as de TBPEDIDOSINCRONIZACAODETALHE), mostrados enquanto o controle está habilitado.
    /// </summary>
    public class ucPedidoSincronizacao : ucListaPeriodica
    {
        private static readonly string[] Status = { "Pendente", "Em andamento", "Finalizado", "Finalizado com inconsistências", "Indefinido", "Sucesso" };

        /// <summary>O pedido e suas lojas, do mais novo ao mais antigo.</summary>
        internal const string CONSULTA = "SELECT P.PSI_CODIGO, D.LOJA, P.PSI_DATA, P.PSI_STATUS FROM TBPEDIDOSINCRONIZACAO P JOIN TBPEDIDOSINCRONIZACAODETALHE D ON D.CODIGO_PEDIDO = P.PSI_CODIGO ORDER BY P.PSI_CODIGO DESC, D.LOJA";

        public ucPedidoSincronizacao() : base("Pedidos de sincronização")
        {
            IniciaAtualizacao();
        }

        public void Encerra()
        {
            ParaAtualizacao();
        }

        /// <summary>O texto do valor de StatusPedidoSincronizacaoEnum.</summary>
        public static string TextoStatus(object status)
        {
            int codigo = System.Convert.ToInt32(status);
            return codigo >= 0 && codigo < Status.Length ? Status[codigo] : codigo.ToString();
        }

        protected override string[] Linhas()
        {
            if (!Enabled || InformacoesMGV.LojaCentral == null)
                return null;
            DataTable dados = ConsultaLoja.Consulta(InformacoesMGV.LojaCentral.CodigoInt, CONSULTA);
            return dados == null ? null : dados.Rows.Cast<DataRow>().Take(20).Select(l => string.Format("{0}  {1:dd/MM/yyyy HH:mm}  Loja {2}  {3}", l["PSI_CODIGO"], l["PSI_DATA"], l["LOJA"], TextoStatus(l["PSI_STATUS"]))).ToArray();
        }
    }
}
