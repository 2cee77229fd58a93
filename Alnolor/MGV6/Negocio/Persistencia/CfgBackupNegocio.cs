/*
 * Holds the single backup configuration in FCfgBackupTO and runs the backup itself. Primeiro loads
 * the row or keeps a new record, while AtualizaDados and ObtemParametros map between the row and
 * the TO. EfetuaBackup walks the stores returned by LojaNegocio, backs up each database over its
 * own connection and then optionally saves the date. A DataUltimoBkp of DateTime.MinValue stands
 * for no backup yet and is stored as NULL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Configuração do backup diário dos bancos (tabela TBCFGBACKUP, um registro).</summary>
    public class CfgBackupNegocio : AbstractNegocio
    {
        public CfgBackupNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCFGBACKUP";
            ChavePrimaria = "CBK_CODIGO";
        }

        public FCfgBackupTO FCfgBackupTO { get; set; }

        public bool ValidaConexao()
        {
            return ValidaConexao(true);
        }

        /// <summary>Carrega o registro; sem ele, uma configuração nova e vazia.</summary>
        public void Primeiro()
        {
            // Novo runs first. When a row exists, AtualizaDados then overwrites the TO and
            // NovoRegistro is cleared.
            Novo();
            DataSet dados = Consulta("SELECT * FROM TBCFGBACKUP ORDER BY CBK_CODIGO");
            if (dados.Tables[0].Rows.Count > 0)
            {
                AtualizaDados(dados);
                NovoRegistro = false;
            }
        }

        public int ContaRegistros()
        {
            return Convert.ToInt32(Consulta("SELECT COUNT(*) FROM TBCFGBACKUP").Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// Faz o backup do banco de cada loja do arquivo de lojas na pasta da configuração
        /// ("banco_aaaaMMdd_HHmm.bak") e, com registraData, grava a data do último backup.
        /// </summary>
        public void EfetuaBackup(FCfgBackupTO configuracao, bool registraData)
        {
            // CreateDirectory does nothing when the folder exists, and it also creates missing
            // parent folders.
            Directory.CreateDirectory(configuracao.Pasta);
            foreach (LojaTO loja in LojaNegocio.RetornaListaLojas())
            {
                // A failure for one store is logged, and the loop moves on to the next store.
                try
                {
                    // The database name comes from each store's own connection string, not from
                    // this object's connection.
                    string banco = new SqlConnectionStringBuilder(loja.StringConexaoSenhaDesmascarada).InitialCatalog;
                    // For example, catalog LOJA1 gives a file named LOJA1_, then the date and
                    // hour-minute, then .bak. Two runs in the same minute produce the same file
                    // name.
                    string arquivo = Metodos.CompositeFullPath(configuracao.Pasta, banco + DateTime.Now.ToString("_yyyyMMdd_HHmm") + ".bak");
                    using (SqlConnection conexao = new SqlConnection(loja.StringConexaoSenhaDesmascarada))
                    using (SqlCommand comando = new SqlCommand("BACKUP DATABASE " + banco + " TO DISK = @ARQUIVO", conexao))
                    {
                        comando.Parameters.AddWithValue("@ARQUIVO", arquivo);
                        conexao.Open();
                        comando.ExecuteNonQuery();
                    }
                    LoggerApp.GeraLog("Backup do banco " + banco + " em " + arquivo, CategoriaLogAplicacao.Geral);
                }
                catch (Exception erro)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, erro, GetType().ToString(), "EfetuaBackup");
                }
            }
            // The date is stamped after the loop, so it is set even when some stores failed and
            // only logged errors.
            if (registraData)
            {
                configuracao.DataUltimoBkp = DateTime.Now;
                Salva();
            }
        }

        public override void LimpaCampos()
        {
            // MinValue means never backed up, and the backup time defaults to midnight of the
            // current day.
            FCfgBackupTO = new FCfgBackupTO { ComputadorResponsavelBackup = string.Empty, Pasta = string.Empty, DataUltimoBkp = DateTime.MinValue, HorarioBackup = DateTime.Today };
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            // Only a CBK_ATIVO of exactly 1 counts as active. Text columns are trimmed, and a NULL
            // last-backup date becomes MinValue.
            FCfgBackupTO = new FCfgBackupTO
            {
                ComputadorResponsavelBackup = Convert.ToString(linha["CBK_COMPUTADOR"]).Trim(),
                Ativo = Convert.ToInt32(linha["CBK_ATIVO"]) == 1,
                DataUltimoBkp = linha["CBK_DATAULTIMOBKP"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(linha["CBK_DATAULTIMOBKP"]),
                HorarioBackup = Convert.ToDateTime(linha["CBK_HORARIOBACKUP"]),
                Pasta = Convert.ToString(linha["CBK_PASTA"]).Trim()
            };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            // The code is always sent as 1. MinValue goes back as NULL, mirroring AtualizaDados.
            return new SqlParameter[]
            {
                new SqlParameter("@CBK_CODIGO", 1),
                new SqlParameter("@CBK_COMPUTADOR", FCfgBackupTO.ComputadorResponsavelBackup),
                new SqlParameter("@CBK_ATIVO", FCfgBackupTO.Ativo ? 1 : 0),
                new SqlParameter("@CBK_DATAULTIMOBKP", FCfgBackupTO.DataUltimoBkp == DateTime.MinValue ? (object)DBNull.Value : FCfgBackupTO.DataUltimoBkp),
                new SqlParameter("@CBK_HORARIOBACKUP", FCfgBackupTO.HorarioBackup),
                new SqlParameter("@CBK_PASTA", FCfgBackupTO.Pasta)
            };
        }
    }
}
