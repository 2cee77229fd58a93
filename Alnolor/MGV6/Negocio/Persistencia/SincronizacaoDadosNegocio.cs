using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Leitura e gravação dos grupos de dados que a sincronização entre lojas copia (exportação na loja de origem,
    /// importação na loja de destino). As tabelas e colunas são as dadas pelo serviço.
    /// </summary>
    public class SincronizacaoDadosNegocio : AbstractNegocio
    {
        public SincronizacaoDadosNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        /// <summary>Os registros da tabela, pela primeira coluna.</summary>
        public DataTable Seleciona(string tabela)
        {
            DataSet consulta = Consulta("SELECT * FROM " + tabela + " ORDER BY 1");
            DataTable dados = consulta.Tables[0];
            consulta.Tables.Remove(dados);
            dados.TableName = tabela;
            return dados;
        }

        /// <summary>
        /// Grava um registro: UPDATE pelas colunas-chave (os primeiros parâmetros) e INSERT quando não há registro.
        /// </summary>
        public void Grava(string tabela, int chaves, params SqlParameter[] colunas)
        {
            string[] nomes = colunas.Select(c => c.ParameterName.TrimStart('@')).ToArray();
            string onde = string.Join(" AND ", nomes.Take(chaves).Select(n => n + " = @" + n));
            int alterados = nomes.Length == chaves ? 0 : Executa("UPDATE " + tabela + " SET " + string.Join(", ", nomes.Skip(chaves).Select(n => n + " = @" + n)) + " WHERE " + onde,
                colunas.Select(c => (SqlParameter)((System.ICloneable)c).Clone()).ToArray());
            if (alterados == 0)
                Executa("INSERT INTO " + tabela + " (" + string.Join(", ", nomes) + ") VALUES (" + string.Join(", ", nomes.Select(n => "@" + n)) + ")", colunas);
        }

        /// <summary>Troca todos os registros da tabela pelos da tabela dada (mesmas colunas).</summary>
        public void Substitui(DataTable dados)
        {
            Executa("DELETE FROM " + dados.TableName);
            foreach (DataRow linha in dados.Rows)
                Executa("INSERT INTO " + dados.TableName + " (" + string.Join(", ", dados.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + ") VALUES (" +
                    string.Join(", ", dados.Columns.Cast<DataColumn>().Select(c => "@" + c.ColumnName)) + ")",
                    dados.Columns.Cast<DataColumn>().Select(c => new SqlParameter("@" + c.ColumnName, linha[c])).ToArray());
        }

        /// <summary>Apaga os registros da tabela com o valor dado na coluna (linhas de um registro pai).</summary>
        public void Apaga(string tabela, SqlParameter chave)
        {
            Executa("DELETE FROM " + tabela + " WHERE " + chave.ParameterName.TrimStart('@') + " = " + chave.ParameterName, chave);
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
