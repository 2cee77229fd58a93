using System;
using System.Data;

namespace Alnolor.MGV6.Formularios.Comuns.Configuracao
{
    /// <summary>
    /// Importação de arquivos em andamento na loja (TBESTADOIMPORTACAO); avisa quando uma importação começa.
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
            DataTable dados = ConsultaLoja.Consulta(Convert.ToInt32(LojaSelecionada), "SELECT EIM_ARQUIVOS_PROCESSADOS, EIM_TOTAL_ARQUIVOS FROM TBESTADOIMPORTACAO WHERE EIM_EM_ANDAMENTO = 1");
            if (dados == null)
                return null;
            bool emAndamento = dados.Rows.Count > 0;
            if (emAndamento && !importando && onIniciaMonitoramento != null)
                onIniciaMonitoramento(this, EventArgs.Empty);
            importando = emAndamento;
            if (!emAndamento)
                return new[] { "Nenhuma importação em andamento" };
            return new[] { string.Format("Importando arquivos: {0} de {1}", dados.Rows[0]["EIM_ARQUIVOS_PROCESSADOS"], dados.Rows[0]["EIM_TOTAL_ARQUIVOS"]) };
        }
    }
}
