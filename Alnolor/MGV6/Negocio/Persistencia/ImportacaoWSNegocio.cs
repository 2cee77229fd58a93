using System;
using System.Data;
using System.Data.SqlClient;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Importações abertas pelo serviço web (TBIMPORTACAOWS, no banco das tabelas de gerenciamento): o código do
    /// registro é o número da importação que IniciaImportacao devolve e que os Importa* e FinalizaImportacao recebem.
    /// </summary>
    public class ImportacaoWSNegocio : AbstractNegocio
    {
        public ImportacaoWSNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBIMPORTACAOWS";
        }

        /// <summary>Abre uma importação para a loja e devolve o seu número.</summary>
        public int Inicia(int loja, int total, int tipo)
        {
            string chave = Guid.NewGuid().ToString();
            Executa("INSERT INTO TBIMPORTACAOWS (IMW_CHAVE, IMW_LOJA, IMW_TOTAL, IMW_TIPO, IMW_DATA, IMW_FINALIZADA) VALUES (@CHAVE, @LOJA, @TOTAL, @TIPO, CURRENT_TIMESTAMP, 0)",
                new SqlParameter("@CHAVE", chave), new SqlParameter("@LOJA", loja), new SqlParameter("@TOTAL", total), new SqlParameter("@TIPO", tipo));
            return Inteiro(ConsultaLinha("SELECT IMW_CODIGO FROM TBIMPORTACAOWS WHERE IMW_CHAVE = @CHAVE", new SqlParameter("@CHAVE", chave)), "IMW_CODIGO");
        }

        /// <summary>Loja de uma importação ainda aberta; a importação desconhecida ou já finalizada é um erro.</summary>
        public int LojaDaImportacao(int numeroImportacao)
        {
            DataRow linha = ConsultaLinha("SELECT IMW_LOJA FROM TBIMPORTACAOWS WHERE IMW_CODIGO = @CODIGO AND IMW_FINALIZADA = 0", new SqlParameter("@CODIGO", numeroImportacao));
            if (linha == null)
                throw new InvalidOperationException(string.Format("Importação {0} não está aberta.", numeroImportacao));
            return Inteiro(linha, "IMW_LOJA");
        }

        public void Finaliza(int numeroImportacao)
        {
            LojaDaImportacao(numeroImportacao);
            Executa("UPDATE TBIMPORTACAOWS SET IMW_FINALIZADA = 1 WHERE IMW_CODIGO = @CODIGO", new SqlParameter("@CODIGO", numeroImportacao));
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
