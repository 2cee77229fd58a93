/*
 * Watches the installed MGV 6 services and reads two monitor flags from the database.
 * MonitoraTodosOsServicos compares each service's process state with the state seen on the
 * previous call, kept in ultimoEstado. Changes are therefore only detected when the same instance
 * is reused between checks. The static queries create a short-lived instance on the given code and
 * go through ConsultaSemErro.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Serviços do MGV 6 e a sincronização vista pelo monitor. Um serviço instalado (chave no registro)
    /// está em execução enquanto há um processo do seu programa (Funcoes.VerificaSeProcessoEstaRodando).
    /// </summary>
    public class MonitorServicoNegocio : AbstractNegocio
    {
        /// <summary>
        /// Each row pairs a service name with the executable name whose process is checked.
        /// </summary>
        public static readonly string[,] Servicos =
        {
            { "srvControle", "Controle.exe" },
            { "srvCargaRemota", "CargaRemota.exe" },
            { "srvGerenciadorWeb", "GerenciadorWeb.exe" }
        };

        private readonly Dictionary<string, bool> ultimoEstado = new Dictionary<string, bool>();

        public MonitorServicoNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        /// <summary>
        /// Registra no log cada serviço instalado que parou ou voltou desde a última verificação.
        /// </summary>
        public void MonitoraTodosOsServicos(ref bool emExecucao)
        {
            // The ref flag is read before each service, so clearing the caller's variable stops
            // the loop between services.
            for (int i = 0; i < Servicos.GetLength(0) && emExecucao; i++)
            {
                string nome = Servicos[i, 0];
                if (!Funcoes.VerificaServicoInstalado(nome))
                    continue;
                bool rodando = Funcoes.VerificaSeProcessoEstaRodando(Servicos[i, 1], false);
                bool anterior;
                // A known service logs only when its state flips, and a service seen for the first
                // time logs only if it is stopped. For example, a first call finding it stopped
                // logs "parado", a next call finding it running logs "em execução", and a third
                // call still running logs nothing.
                if (ultimoEstado.TryGetValue(nome, out anterior) ? anterior != rodando : !rodando)
                    LoggerApp.GeraLog(string.Format("Serviço {0} {1}", nome, rodando ? "em execução" : "parado"), CategoriaLogAplicacao.AVISO, true, true);
                ultimoEstado[nome] = rodando;
            }
        }

        public static bool ExibeNotificacoesDeSincronizacao(int codCentral)
        {
            using (MonitorServicoNegocio negocio = new MonitorServicoNegocio(codCentral))
            {
                // A failed query or an empty table counts as notifications off; only a first-row
                // value of 1 turns them on.
                DataTable dados = negocio.ConsultaSemErro("SELECT CMO_EXIBE_NOTIF_SINCRONIZACAO FROM TBCONFIGURACAOMONITOR");
                return dados != null && dados.Rows.Count > 0 && Convert.ToInt32(dados.Rows[0][0]) == 1;
            }
        }

        public static bool HouveFalhaNaUltimaSincronizacao(int codCentral, int codLoja)
        {
            using (MonitorServicoNegocio negocio = new MonitorServicoNegocio(codCentral))
            {
                // Orders are sorted newest first by PSI_CODIGO, and only the first row, the latest
                // order involving this store, is examined.
                DataTable dados = negocio.ConsultaSemErro("SELECT P.PSI_STATUS FROM TBPEDIDOSINCRONIZACAO P JOIN TBPEDIDOSINCRONIZACAODETALHE D ON D.CODIGO_PEDIDO = P.PSI_CODIGO WHERE D.LOJA = @LOJA ORDER BY P.PSI_CODIGO DESC", new SqlParameter("@LOJA", codLoja));
                // Returns false when the store has no order or the query failed.
                if (dados == null || dados.Rows.Count == 0)
                    return false;
                StatusPedidoSincronizacaoEnum status = (StatusPedidoSincronizacaoEnum)Convert.ToInt32(dados.Rows[0][0]);
                return status == StatusPedidoSincronizacaoEnum.Finalizado || status == StatusPedidoSincronizacaoEnum.FinalizadoComInconsistencias;
            }
        }

        /// <summary>
        /// Every exception is swallowed and reported as null, so callers test for null before
        /// reading rows.
        /// </summary>
        private DataTable ConsultaSemErro(string sql, params SqlParameter[] parametros)
        {
            try
            {
                return Consulta(sql, parametros).Tables[0];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
