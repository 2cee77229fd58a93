/*
 * Periodic list of transmissions still queued for the scales of store UnidadeNegocio. Linhas
 * queries the queue and raises onIniciaEstadoTransmissao when the queue goes from empty to
 * non-empty. It then turns each row into a line of text. Inicializa and Encerra start and stop the
 * base class's refresh.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Formularios.Comuns.Configuracao
{
    /// <summary>
    /// Transmissões às balanças da loja ainda na fila (TBFILACOMUNICACAO, FCO_ESTADO Pendente: aguardando,
    /// IniciaEmAndamento: transmitindo), uma linha por balança do pedido (TBCONFCOMUNICACAOBALANCA, com o progresso)
    /// ou pelo pedido que não nomeia balanças; avisa quando uma transmissão começa depois de a fila estar vazia.
    /// </summary>
    public class ucEstadoTransmissao : ucListaPeriodica
    {
        /// <summary>
        /// Records whether the previous successful read found queued transmissions, so the event
        /// fires on the transition only.
        /// </summary>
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
            // The LEFT JOIN keeps a queue entry that names no scales as one row with a null
            // BAL_CODIGO. Ordering by queue code, then scale, keeps the lines in a stable order
            // between refreshes.
            DataTable dados = ConsultaLoja.Consulta(UnidadeNegocio, "SELECT F.FCO_CODIGO, F.FCO_ESTADO, B.BAL_CODIGO, B.CCB_PROGRESSO FROM TBFILACOMUNICACAO F LEFT JOIN TBCONFCOMUNICACAOBALANCA B ON B.CFC_CODIGO = F.CFC_CODIGO WHERE F.FCO_ESTADO IN (@PENDENTE, @ANDAMENTO) ORDER BY F.FCO_CODIGO, B.BAL_CODIGO",
                new SqlParameter("@PENDENTE", (object)(int)EstadoComunicacaoEnum.Pendente), new SqlParameter("@ANDAMENTO", (object)(int)EstadoComunicacaoEnum.IniciaEmAndamento));
            // A failed query returns null without touching transmitindo, so an unreachable
            // database does not count as an empty queue.
            if (dados == null)
                return null;
            bool haTransmissao = dados.Rows.Count > 0;
            if (haTransmissao && !transmitindo && onIniciaEstadoTransmissao != null)
                onIniciaEstadoTransmissao(this, EventArgs.Empty);
            transmitindo = haTransmissao;
            if (!haTransmissao)
                return new[] { "Nenhuma transmissão em andamento" };
            // For example, BAL_CODIGO 3, in progress, with CCB_PROGRESSO 40 gives "Balança 03:
            // transmitindo 40%". Pending FCO_CODIGO 12 with no scales gives "Pedido 12:
            // aguardando".
            return dados.Rows.Cast<DataRow>().Select(l => (l["BAL_CODIGO"] == DBNull.Value ? "Pedido " + l["FCO_CODIGO"] : string.Format("Balança {0:00}", Convert.ToInt32(l["BAL_CODIGO"])))
                + (Convert.ToInt32(l["FCO_ESTADO"]) == (int)EstadoComunicacaoEnum.Pendente ? ": aguardando" : ": transmitindo" + (l["CCB_PROGRESSO"] == DBNull.Value ? "" : " " + l["CCB_PROGRESSO"] + "%"))).ToArray();
        }
    }
}
