/*
 * Stores and maintains the weighings received from scales in TBTRANSACAOBALANCA. Rows arrive
 * through Insere or from the FTP text file, then pass through flag-driven stages.
 * TRA_ENVIADACHECKOUT tracks sending to the checkout, TRA_VENCIDA and TRA_EMAIL_ENVIADO track
 * expiry warnings, and TRA_VENDIDA with TRA_VALIDADEEXPORTADA tracks the export of sold
 * validities. Each query picks rows whose flag is 0, and a matching Marca method sets it to 1, so
 * the read must come before the mark. Periodic deletes drop old rows by date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Transações (pesagens) recebidas das balanças (TBTRANSACAOBALANCA).</summary>
    public class TransacaoBalancaNegocio : AbstractNegocio
    {
        public TransacaoBalancaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public void Insere(TransacaoBalancaTO transacao, string lote, bool auditada, string ip)
        {
            // TRA_SEQUENCIAL receives CodigoDaTransacao, the scale's sequence, which MarcaVendida
            // and MarcaValidadeExportada later search by. A missing validity is stored as NULL
            // through a DateTime-typed parameter. A null ip becomes empty text, and auditada is
            // stored as 1 or 0.
            Executa("INSERT INTO TBTRANSACAOBALANCA (TRA_BALANCA, TRA_OPERADOR, TRA_ITEM, TRA_DESCRITIVO, TRA_PESO, TRA_PRECO, TRA_TOTAL, TRA_TARA, TRA_QUANTIDADE, TRA_SEQUENCIAL, TRA_DATA, TRA_VALIDADE, TRA_LOTE, TRA_AUDITADA, TRA_IP) " +
                "VALUES (@balanca, @operador, @item, @descritivo, @peso, @preco, @total, @tara, @quantidade, @sequencial, @data, @validade, @lote, @auditada, @ip)",
                new SqlParameter("@balanca", transacao.Balanca), new SqlParameter("@operador", transacao.CodigoDoOperador), new SqlParameter("@item", transacao.Item),
                new SqlParameter("@descritivo", transacao.Descritivo), new SqlParameter("@peso", transacao.Peso), new SqlParameter("@preco", transacao.Preco),
                new SqlParameter("@total", transacao.PrecoTotal), new SqlParameter("@tara", transacao.PesoTara), new SqlParameter("@quantidade", transacao.Quantidade),
                new SqlParameter("@sequencial", transacao.CodigoDaTransacao), new SqlParameter("@data", transacao.Data),
                new SqlParameter("@validade", SqlDbType.DateTime) { Value = (object)transacao.DataValidade ?? DBNull.Value },
                new SqlParameter("@lote", lote), new SqlParameter("@auditada", auditada ? 1 : 0), new SqlParameter("@ip", ip ?? string.Empty));
        }

        public IEnumerable<TransacaoBalancaTO> SelecionaTransacoesParaCheckOutExpert()
        {
            // Selects only rows not yet sent, lowest code first, and ToList builds all the objects
            // at once. Operador and CodigoDoOperador are both filled from TRA_OPERADOR.
            return Consulta("SELECT * FROM TBTRANSACAOBALANCA WHERE TRA_ENVIADACHECKOUT = 0 ORDER BY TRA_CODIGO").Tables[0].Rows.Cast<DataRow>().Select(r => new TransacaoBalancaTO
            {
                Codigo = Convert.ToInt32(r["TRA_CODIGO"]),
                Balanca = Convert.ToInt32(r["TRA_BALANCA"]),
                CodigoDoOperador = Convert.ToString(r["TRA_OPERADOR"]),
                Operador = Convert.ToString(r["TRA_OPERADOR"]),
                Item = Convert.ToInt32(r["TRA_ITEM"]),
                Descritivo = Convert.ToString(r["TRA_DESCRITIVO"]),
                Peso = Convert.ToDecimal(r["TRA_PESO"]),
                Preco = Convert.ToDecimal(r["TRA_PRECO"]),
                PrecoTotal = Convert.ToDecimal(r["TRA_TOTAL"]),
                PesoTara = Convert.ToDecimal(r["TRA_TARA"]),
                Quantidade = Convert.ToInt32(r["TRA_QUANTIDADE"]),
                CodigoDaTransacao = Convert.ToInt64(r["TRA_SEQUENCIAL"]),
                Data = Convert.ToDateTime(r["TRA_DATA"]),
                DataValidade = r["TRA_VALIDADE"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(r["TRA_VALIDADE"])
            }).ToList();
        }

        public void MarcaTransacaoEnviadaCheckOutExpert(int codigo)
        {
            // Call once per transaction after it is sent; any row left at 0 is returned again by
            // the next selection.
            Executa("UPDATE TBTRANSACAOBALANCA SET TRA_ENVIADACHECKOUT = 1 WHERE TRA_CODIGO = @codigo", new SqlParameter("@codigo", codigo));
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

        /// <summary>Apaga as transações recebidas por FTP com mais de 30 dias.</summary>
        public void LimpaTransacoesBalancaFTP()
        {
            // The 30 days are counted back from the current moment, time of day included.
            Executa("DELETE FROM TBTRANSACAOBALANCAFTP WHERE TBF_DATA < @LIMITE", new SqlParameter("@LIMITE", DateTime.Now.AddDays(-30)));
        }

        /// <summary>Apaga as transações das balanças da loja com mais de 90 dias.</summary>
        public void FazLimpezaPeriodica(int codigoLoja)
        {
            // Deletes by date across the whole table, counting the 90 days from the current
            // moment.
            Executa("DELETE FROM TBTRANSACAOBALANCA WHERE TRA_DATA < @LIMITE", new SqlParameter("@LIMITE", DateTime.Now.AddDays(-90)));
        }

        /// <summary>
        /// Lê as vendas que a balança FTP deixou na pasta (TRANSACOES.TXT, uma por linha:
        /// "item|peso|preço|total|dd/MM/yyyy HH:mm:ss") para TBTRANSACAOBALANCA e apaga o arquivo.
        /// </summary>
        public void TrataRecepcaoDadosBalancasFTP(int codigoBalanca, string pasta, bool formatoZip)
        {
            // A null folder is treated as empty text, so the file is then looked for relative to
            // the current directory.
            string arquivo = System.IO.Path.Combine(pasta ?? string.Empty, "TRANSACOES.TXT");
            if (!System.IO.File.Exists(arquivo))
                return;
            System.Globalization.CultureInfo invariante = System.Globalization.CultureInfo.InvariantCulture;
            // Blank lines are skipped, and every other line needs at least five "|" fields. For
            // example, "12|0.350|19.90|6.97|..." gives item 12, weight 0.350, price 19.90 and
            // total 6.97, with "." as the decimal separator.
            foreach (string[] campos in System.IO.File.ReadAllLines(arquivo).Where(l => l.Trim().Length > 0).Select(l => l.Split('|')))
                Executa("INSERT INTO TBTRANSACAOBALANCA (TRA_BALANCA, TRA_ITEM, TRA_PESO, TRA_PRECO, TRA_TOTAL, TRA_DATA) VALUES (@BALANCA, @ITEM, @PESO, @PRECO, @TOTAL, @DATA)",
                    new SqlParameter("@BALANCA", codigoBalanca), new SqlParameter("@ITEM", Convert.ToInt32(campos[0])),
                    new SqlParameter("@PESO", decimal.Parse(campos[1], invariante)), new SqlParameter("@PRECO", decimal.Parse(campos[2], invariante)),
                    new SqlParameter("@TOTAL", decimal.Parse(campos[3], invariante)), new SqlParameter("@DATA", DateTime.ParseExact(campos[4], "dd/MM/yyyy HH:mm:ss", invariante)));
            // The file is deleted only after every line was inserted. A parse error stops here and
            // leaves the file, while rows already inserted from earlier lines stay in the table.
            System.IO.File.Delete(arquivo);
        }

        /// <summary>Transações ainda não vencidas cujo produto vence até amanhã.</summary>
        public List<TransacaoBalancaTO> RetornaTransacoesQueEstaoParaVencer()
        {
            // Any validity up to 24 hours from now matches, so rows already past their validity
            // but not yet flagged as expired are included.
            return SelecionaValidade("TRA_VENCIDA = 0 AND TRA_VALIDADE <= @LIMITE", "A vencer", new SqlParameter("@LIMITE", DateTime.Now.AddDays(1)));
        }

        public void MarcaTransacoesComoVencidas()
        {
            // Only rows whose validity is strictly before now are flagged. Rows with no validity
            // never match, because a comparison with NULL is not true.
            Executa("UPDATE TBTRANSACAOBALANCA SET TRA_VENCIDA = 1 WHERE TRA_VENCIDA = 0 AND TRA_VALIDADE < @AGORA", new SqlParameter("@AGORA", DateTime.Now));
        }

        public List<TransacaoBalancaTO> RetornaTransacoesVencidasSemEnvioEmail()
        {
            // There is no date test here; the flag set by MarcaTransacoesComoVencidas decides, so
            // that method must run first.
            return SelecionaValidade("TRA_VENCIDA = 1 AND TRA_EMAIL_ENVIADO = 0", "Vencida");
        }

        public void MarcaFlagEmailEnviadoNasTransacoes()
        {
            // Sets the flag on every expired row still at 0, chosen by condition rather than by
            // code.
            Executa("UPDATE TBTRANSACAOBALANCA SET TRA_EMAIL_ENVIADO = 1 WHERE TRA_VENCIDA = 1 AND TRA_EMAIL_ENVIADO = 0");
        }

        public void MarcaVendida(long codigoDaTransacao, DateTime dataVenda)
        {
            // Matches by the scale's sequence, not by TRA_CODIGO, so every row sharing that
            // sequence is marked.
            Executa("UPDATE TBTRANSACAOBALANCA SET TRA_VENDIDA = 1, TRA_DATAVENDA = @DATA WHERE TRA_SEQUENCIAL = @CODIGO", new SqlParameter("@DATA", dataVenda), new SqlParameter("@CODIGO", codigoDaTransacao));
        }

        /// <summary>Vendidas cuja validade ainda não foi exportada: CODIGO_DA_TRANSACAO, ITEM, DATA_VALIDADE.</summary>
        public DataTable SelecionaVendidasNaoExportadas()
        {
            // The aliases are the column names callers read, and a row keeps appearing until
            // MarcaValidadeExportada sets its flag.
            return Consulta("SELECT TRA_SEQUENCIAL AS CODIGO_DA_TRANSACAO, TRA_ITEM AS ITEM, TRA_VALIDADE AS DATA_VALIDADE FROM TBTRANSACAOBALANCA WHERE TRA_VENDIDA = 1 AND TRA_VALIDADEEXPORTADA = 0 ORDER BY TRA_SEQUENCIAL").Tables[0];
        }

        public void MarcaValidadeExportada(long codigoDaTransacao)
        {
            Executa("UPDATE TBTRANSACAOBALANCA SET TRA_VALIDADEEXPORTADA = 1 WHERE TRA_SEQUENCIAL = @CODIGO", new SqlParameter("@CODIGO", codigoDaTransacao));
        }

        /// <summary>Acumulados por item: ITEM, QUANTIDADE (transações), VENDIDAS.</summary>
        public DataTable SelecionaTotaisPorItem()
        {
            // Summing TRA_VENDIDA, which MarcaVendida sets to 1, counts the sold rows. For
            // example, an item with four rows, three of them sold, gives QUANTIDADE 4 and VENDIDAS
            // 3.
            return Consulta("SELECT TRA_ITEM AS ITEM, COUNT(*) AS QUANTIDADE, SUM(TRA_VENDIDA) AS VENDIDAS FROM TBTRANSACAOBALANCA GROUP BY TRA_ITEM ORDER BY TRA_ITEM").Tables[0];
        }

        private List<TransacaoBalancaTO> SelecionaValidade(string condicao, string situacao, params SqlParameter[] parametros)
        {
            // The LEFT JOINs keep transactions whose item has no supervision or department row,
            // and COALESCE turns those into 0 and empty text. The caller's condicao is appended
            // after the NULL test, so every returned row has a validity to convert. One situacao
            // label is applied to every row of the call.
            return Consulta("SELECT T.*, COALESCE(I.DEP_CODIGO, 0) AS DEP_CODIGO, COALESCE(D.DEP_DESCRICAO, '') AS DEP_DESCRICAO FROM TBTRANSACAOBALANCA T " +
                "LEFT JOIN TBSUPERVISAOITENS I ON I.ITN_CODIGO = T.TRA_ITEM LEFT JOIN TBDEPARTAMENTO D ON D.DEP_CODIGO = I.DEP_CODIGO " +
                "WHERE TRA_VALIDADE IS NOT NULL AND " + condicao + " ORDER BY TRA_VALIDADE", parametros).Tables[0].Rows.Cast<DataRow>().Select(r => new TransacaoBalancaTO
            {
                Codigo = Convert.ToInt32(r["TRA_CODIGO"]),
                Balanca = Convert.ToInt32(r["TRA_BALANCA"]),
                Item = Convert.ToInt32(r["TRA_ITEM"]),
                Descritivo = Convert.ToString(r["TRA_DESCRITIVO"]),
                SequenciaBalanca = Convert.ToInt32(r["TRA_SEQUENCIAL"]),
                DataValidade = Convert.ToDateTime(r["TRA_VALIDADE"]),
                CodigoDeptoItem = Convert.ToInt32(r["DEP_CODIGO"]),
                DescricaoDeptoItem = Convert.ToString(r["DEP_DESCRICAO"]),
                SituacaoTransacaoTraduzida = situacao
            }).ToList();
        }
    }
}
