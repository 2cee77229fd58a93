using System;
using System.Data;
using System.Linq;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Formularios.UserControlsMonitor
{
    /// <summary>
    /// A situação do último pedido de sincronização de cada loja (TBPEDIDOSINCRONIZACAO da central, as lojas em
    /// TBPEDIDOSINCRONIZACAODETALHE), mostrada enquanto
    /// o controle está habilitado.
    /// </summary>
    public class ucPedidoSincronizacaoStatus : ucListaPeriodica
    {
        public ucPedidoSincronizacaoStatus() : base("Situação da sincronização das lojas")
        {
            IniciaAtualizacao();
        }

        public void Encerra()
        {
            ParaAtualizacao();
        }

        protected override string[] Linhas()
        {
            if (!Enabled || InformacoesMGV.LojaCentral == null)
                return null;
            DataTable dados = ConsultaLoja.Consulta(InformacoesMGV.LojaCentral.CodigoInt, ucPedidoSincronizacao.CONSULTA);
            return dados == null ? null : dados.Rows.Cast<DataRow>().GroupBy(l => Convert.ToInt32(l["LOJA"])).OrderBy(g => g.Key)
                .Select(g => string.Format("Loja {0}: {1}  {2:dd/MM/yyyy HH:mm}", g.Key, ucPedidoSincronizacao.TextoStatus(g.First()["PSI_STATUS"]), g.First()["PSI_DATA"])).ToArray();
        }
    }
}
