/*
 * Creates a SQL Server login and database user for one store and adds that user to the
 * db_datareader role, running the three statements in order through the inherited Executa. A
 * failure in any phase is caught on its own and appended to a log file with the store number and
 * phase, so the later phases still run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Negocio.Persistencia;

namespace AutorizaLeitura.Negocio
{
    public class AutorizaLeituraNegocio : AbstractNegocio
    {
        public AutorizaLeituraNegocio() : base() { }
        public AutorizaLeituraNegocio(int unidadeNegocio) : base(unidadeNegocio) { }

        public void CriaUsuario(int unidadeNegocio)
        {
            // Set first so that log lines written by the following phases carry this store's
            // number.
            this.NumeroUnidadeNegocio = unidadeNegocio;
            this.ExecutaComando("CREATE LOGIN mgv6 WITH PASSWORD=N'<SENHA_LEITURA>'", 1);
            this.ExecutaComando("CREATE USER mgv6 FOR LOGIN mgv6", 2);
            this.ExecutaComando(@"EXEC sp_addrolemember N'db_datareader', N'mgv6'", 3);
        }

        private void ExecutaComando(string comando, int fase)
        {
            try
            {
                base.Executa(comando);
            }
            catch (Exception ex)
            {
                GeraLog($"{System.DateTime.Now} ## Loja {this.NumeroUnidadeNegocio} Fase {fase} - {ex.Message}");
            }
        }
        
        private void GeraLog(string mensagem)
        {
            try
            {
                // The file is opened in append mode, so each failure adds one line; any error
                // while writing the log is swallowed, so logging cannot stop the remaining phases.
                var fs = new System.IO.StreamWriter("c:\\AutorizaLeitura.log", true);
                fs.WriteLine(mensagem);
                fs.Close();
            }
            catch (Exception) { }
        }

        public override void LimpaCampos() { }
        public override void AtualizaDados(DataSet dados) { }
        protected override SqlParameter[] ObtemParametros()
        {
            return null;
        }

    }
}
