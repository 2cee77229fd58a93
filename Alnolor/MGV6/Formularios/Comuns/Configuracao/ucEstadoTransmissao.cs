using System;
using System.Data;
using System.Linq;

namespace Alnolor.MGV6.Formularios.Comuns.Configuracao
{
    /// <summary>
    /// Transmissões de carga às balanças da loja ainda na fila (TBFILACOMUNICACAO, FCO_ESTADO 0 aguardando,
    /// 1 transmitindo); avisa quando uma transmissão começa depois de a fila estar vazia.
    /// </summary>
    public class ucEstadoTransmissao : ucListaPeriodica
    {
        private bool transmitindo;

        public event EventHandler onIniciaEstadoTransmissao;

        public ucEstadoTransmissao() : base("Transmissão para as balanças")
        {
        }

        public bool ExibeBotaoCancelarCarga { get; set; }

        public bool TelaMonitor { get; set; }

        public int UnidadeNegocio { get; set; }

        public void Inicializa()
        {
            IniciaAtualizacao();
        }

        public void Encerra()
        {
            ParaAtualizacao();
        }

        protected override string[] Linhas()
        {
            DataTable dados = ConsultaLoja.Consulta(UnidadeNegocio, "SELECT BAL_CODIGO, FCO_ESTADO FROM TBFILACOMUNICACAO WHERE FCO_ESTADO < 2 ORDER BY FCO_CODIGO");
            if (dados == null)
                return null;
            bool haTransmissao = dados.Rows.Count > 0;
            if (haTransmissao && !transmitindo && onIniciaEstadoTransmissao != null)
                onIniciaEstadoTransmissao(this, EventArgs.Empty);
            transmitindo = haTransmissao;
            if (!haTransmissao)
                return new[] { "Nenhuma transmissão em andamento" };
            return dados.Rows.Cast<DataRow>().Select(l => string.Format("Balança {0:00}: {1}", Convert.ToInt32(l["BAL_CODIGO"]), Convert.ToInt32(l["FCO_ESTADO"]) == 1 ? "transmitindo" : "aguardando")).ToArray();
        }
    }
}
