/*
 * Keeps a log of remote TCP loads in TBLOGCARGAREMOTATCP. Registra adds a row stamped by the
 * database server, and FazExclusaoInicial prunes the old rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class LogCargaRemotaTCPNegocio : AbstractNegocio
    {
        public LogCargaRemotaTCPNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBLOGCARGAREMOTATCP";
        }

        /// <summary>Apaga o log de carga remota TCP com mais de 30 dias.</summary>
        public void FazExclusaoInicial()
        {
            // Registra fills LCR_DATA from the database server's CURRENT_TIMESTAMP, and that
            // column is the one this prune receives along with the 30-day age.
            ApagaAnteriores("LCR_DATA", 30);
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

        public void Registra(string origem, string mensagem)
        {
            Executa("INSERT INTO TBLOGCARGAREMOTATCP (LCR_DATA, LCR_ORIGEM, LCR_MENSAGEM) VALUES (CURRENT_TIMESTAMP, @ORIGEM, @MENSAGEM)", new SqlParameter("@ORIGEM", origem), new SqlParameter("@MENSAGEM", mensagem));
        }
    }
}
