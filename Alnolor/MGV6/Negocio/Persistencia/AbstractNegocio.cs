using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Base das classes de negócio: a conexão com o banco da loja NumeroUnidadeNegocio e a leitura e
    /// gravação de um registro da tabela Tabela pelos três membros que cada classe implementa.
    /// </summary>
    public abstract class AbstractNegocio : IDisposable
    {
        private int numeroUnidadeNegocio;

        public SqlConnection Conexao { get; set; }

        /// <summary>Nome da tabela lida por Localiza e gravada por Salva.</summary>
        public string Tabela { get; set; }

        /// <summary>Coluna que identifica o registro no UPDATE de Salva.</summary>
        protected string ChavePrimaria { get; set; }

        public bool NovoRegistro { get; set; }

        public AbstractNegocio()
        {
        }

        public AbstractNegocio(int unidadeNegocio)
        {
            this.numeroUnidadeNegocio = unidadeNegocio;
        }

        /// <summary>
        /// Loja cujo banco é usado; trocar de loja fecha a conexão aberta.
        /// </summary>
        public int NumeroUnidadeNegocio
        {
            get { return numeroUnidadeNegocio; }
            set
            {
                if (value != numeroUnidadeNegocio)
                    FinalizaConexao();
                numeroUnidadeNegocio = value;
            }
        }

        public void AbreConexao()
        {
            if (Conexao == null)
                Conexao = new SqlConnection(LojaNegocio.RetornaLoja(numeroUnidadeNegocio).StringConexaoSenhaDesmascarada);
            if (Conexao.State != ConnectionState.Open)
                Conexao.Open();
        }

        public void FinalizaConexao()
        {
            if (Conexao != null)
                Conexao.Dispose();
            Conexao = null;
        }

        public bool ValidaConexao(bool mantemAberta)
        {
            try
            {
                AbreConexao();
                if (!mantemAberta)
                    FinalizaConexao();
                return true;
            }
            catch (Exception)
            {
                FinalizaConexao();
                return false;
            }
        }

        /// <summary>
        /// Executa um comando sem resultado; erros do banco sobem como SqlException.
        /// </summary>
        public int Executa(string sql, params SqlParameter[] parametros)
        {
            AbreConexao();
            using (SqlCommand comando = new SqlCommand(sql, Conexao))
            {
                comando.Parameters.AddRange(parametros);
                return comando.ExecuteNonQuery();
            }
        }

        protected DataSet Consulta(string sql, params SqlParameter[] parametros)
        {
            AbreConexao();
            using (SqlCommand comando = new SqlCommand(sql, Conexao))
            using (SqlDataAdapter adaptador = new SqlDataAdapter(comando))
            {
                comando.Parameters.AddRange(parametros);
                DataSet dados = new DataSet();
                adaptador.Fill(dados);
                return dados;
            }
        }

        public void Novo()
        {
            LimpaCampos();
            NovoRegistro = true;
        }

        /// <summary>
        /// Carrega o registro de Tabela cuja coluna campo tem o valor dado (e que atende Filtro, quando há um).
        /// </summary>
        public bool Localiza(string campo, object valor)
        {
            List<SqlParameter> parametros = ValoresFiltro.Select(v => new SqlParameter(v.Key, v.Value)).ToList();
            parametros.Add(new SqlParameter("@valor", valor));
            DataSet dados = Consulta("SELECT * FROM " + Tabela + " WHERE " + campo + " = @valor" + (string.IsNullOrEmpty(Filtro) ? "" : " AND " + Filtro), parametros.ToArray());
            if (dados.Tables[0].Rows.Count == 0)
                return false;
            AtualizaDados(dados);
            NovoRegistro = false;
            return true;
        }

        /// <summary>
        /// Grava o registro: INSERT quando novo, senão UPDATE pela chave; cada parâmetro "@COLUNA" é uma coluna.
        /// </summary>
        public bool Salva()
        {
            List<SqlParameter> parametros = ObtemParametros().ToList();
            List<string> colunas = parametros.Select(p => p.ParameterName.TrimStart('@')).ToList();
            string sql;
            if (NovoRegistro)
                sql = "INSERT INTO " + Tabela + " (" + string.Join(", ", colunas) + ") VALUES (" + string.Join(", ", colunas.Select(c => "@" + c)) + ")";
            else
                sql = "UPDATE " + Tabela + " SET " + string.Join(", ", colunas.Where(c => c != ChavePrimaria).Select(c => c + " = @" + c)) + " WHERE " + ChavePrimaria + " = @" + ChavePrimaria;
            Executa(sql, parametros.ToArray());
            NovoRegistro = false;
            return true;
        }

        public abstract void LimpaCampos();

        public abstract void AtualizaDados(DataSet dados);

        protected abstract SqlParameter[] ObtemParametros();

        public void Dispose()
        {
            FinalizaConexao();
        }

        /// <summary>Marca os programas de supervisão (serviços); não muda o acesso ao banco.</summary>
        public static bool ModoSupervisao { get; set; }
        /// <summary>Condição SQL a mais dos registros que Localiza procura.</summary>
        public string Filtro { get; set; }

        /// <summary>Valores dos parâmetros que Filtro nomeia (nome com @).</summary>
        protected Dictionary<string, object> ValoresFiltro { get; } = new Dictionary<string, object>();

        public bool Localiza(int codigo)
        {
            return Localiza(ChavePrimaria, codigo);
        }

        /// <summary>Localiza(campo, valor) dentro da transação dada; a conexão aberta faz o papel dela.</summary>
        public bool Localiza(string campo, string valor, SqlTransaction transacao)
        {
            return Localiza(campo, valor);
        }

        /// <summary>
        /// Apaga de Tabela os registros cuja coluna de data é anterior a tantos dias atrás (e que atendem a condição dada).
        /// </summary>
        protected int ApagaAnteriores(string colunaData, int dias, string condicao = null, params SqlParameter[] parametros)
        {
            return Executa("DELETE FROM " + Tabela + " WHERE " + colunaData + " < @LIMITE" + (condicao == null ? "" : " AND " + condicao), parametros.Concat(new[] { new SqlParameter("@LIMITE", DateTime.Now.AddDays(-dias)) }).ToArray());
        }

        /// <summary>Primeira linha da consulta, ou null.</summary>
        protected DataRow ConsultaLinha(string sql, params SqlParameter[] parametros)
        {
            DataTable tabela = Consulta(sql, parametros).Tables[0];
            return tabela.Rows.Count == 0 ? null : tabela.Rows[0];
        }

        protected static string Texto(DataRow linha, string coluna)
        {
            return linha[coluna] == DBNull.Value ? null : Convert.ToString(linha[coluna]).Trim();
        }

        protected static int Inteiro(DataRow linha, string coluna)
        {
            return linha[coluna] == DBNull.Value ? 0 : Convert.ToInt32(linha[coluna]);
        }

        /// <summary>Coluna SMALLINT usada como sim (1) / não (0).</summary>
        protected static bool Flag(DataRow linha, string coluna)
        {
            return Inteiro(linha, coluna) != 0;
        }

        protected static SqlParameter Parametro(string nome, object valor)
        {
            return new SqlParameter(nome, valor ?? DBNull.Value);
        }
    }
}
