using System.Data;
using System.Data.SqlClient;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Andamento da importação em curso (tabela ESTADO_IMPORTACAO, uma linha de CODIGO 1: TOTAL_ARQUIVOS, ARQUIVOS_PROCESSADOS).
    /// </summary>
    public class EstadoImportacaoNegocio : AbstractNegocio
    {
        public EstadoImportacaoNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public void MarcaInicioImportacao(int totalArquivos)
        {
            Executa("UPDATE ESTADO_IMPORTACAO SET TOTAL_ARQUIVOS = @TOTAL, ARQUIVOS_PROCESSADOS = 0, DATA_INICIO = CURRENT_TIMESTAMP WHERE CODIGO = 1", new SqlParameter("@TOTAL", totalArquivos));
        }

        /// <summary>Um arquivo a mais processado; cancelado = a importação parou aqui.</summary>
        public void FimArquivo(bool cancelado)
        {
            Executa(cancelado ? "UPDATE ESTADO_IMPORTACAO SET ARQUIVOS_PROCESSADOS = TOTAL_ARQUIVOS WHERE CODIGO = 1" : "UPDATE ESTADO_IMPORTACAO SET ARQUIVOS_PROCESSADOS = ARQUIVOS_PROCESSADOS + 1 WHERE CODIGO = 1");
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
