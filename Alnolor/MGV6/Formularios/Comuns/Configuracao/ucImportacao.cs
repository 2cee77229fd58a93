/*
 * Periodic status of the file import in store LojaSelecionada. It reads only the newest
 * TBESTADOIMPORTACAO row, and only while its processed count is below the total.
 * onIniciaMonitoramento fires when an import appears after a read that found none.
 */
using System;
using System.Data;

namespace Alnolor.MGV6.Formularios.Comuns.Configuracao
{
    /// <summary>
    /// Importação de arquivos em andamento na loja: a última de TBESTADOIMPORTACAO, enquanto tem menos arquivos
    /// processados que o total (EstadoImportacaoNegocio); avisa quando uma importação começa.
    /// </summary>
    public class ucImportacao : ucListaPeriodica
    {
        private bool importando;

        public event EventHandler onIniciaMonitoramento;

        public ucImportacao() : base("Importação")
        {
            LojaSelecionada = string.Empty;
        }

        public string LojaSelecionada { get; set; }

        public bool UnicaLoja { get; set; }

        /// <summary>
        /// The code is stored before refreshing starts because Linhas converts it to the store
        /// number.
        /// </summary>
        public void IniciaMonitoramento(string codLoja)
        {
            LojaSelecionada = codLoja;
            IniciaAtualizacao();
        }

        public void EncerraMonitoramento()
        {
            ParaAtualizacao();
        }

        protected override string[] Linhas()
        {
            // The subquery picks the newest code in the whole table. Once that import completes no
            // row returns, even if an older one never finished.
            DataTable dados = ConsultaLoja.Consulta(Convert.ToInt32(LojaSelecionada), "SELECT EIM_ARQUIVOSPROCESSADOS, EIM_TOTALARQUIVOS FROM TBESTADOIMPORTACAO WHERE EIM_CODIGO = (SELECT MAX(EIM_CODIGO) FROM TBESTADOIMPORTACAO) AND EIM_ARQUIVOSPROCESSADOS < EIM_TOTALARQUIVOS");
            if (dados == null)
                return null;
            bool emAndamento = dados.Rows.Count > 0;
            if (emAndamento && !importando && onIniciaMonitoramento != null)
                onIniciaMonitoramento(this, EventArgs.Empty);
            // Updated only after a successful read, so a null result keeps the previous state.
            importando = emAndamento;
            if (!emAndamento)
                return new[] { "Nenhuma importação em andamento" };
            // For example, 3 files processed of 10 gives "Importando arquivos: 3 de 10".
            return new[] { string.Format("Importando arquivos: {0} de {1}", dados.Rows[0]["EIM_ARQUIVOSPROCESSADOS"], dados.Rows[0]["EIM_TOTALARQUIVOS"]) };
        }
    }
}
