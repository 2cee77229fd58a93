/*
 * Reads and updates the per-store rows of a synchronization order. Preenche turns a row into a
 * PedidoSincronizacaoDetalheTO and is also used by PedidoSincronizacaoNegocio. Both update methods
 * skip rows already Finalizado, so a finished store stays finished. STATUS is stored as the enum
 * name in text, while the order header keeps an integer.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Andamento de cada loja de um pedido de sincronização (tabela TBPEDIDOSINCRONIZACAODETALHE). Os pedidos ficam
    /// no banco das tabelas de gerenciamento, qualquer que seja a loja dada.
    /// </summary>
    public class PedidoSincronizacaoDetalheNegocio : AbstractNegocio
    {
        /// <summary>
        /// The codigoLoja argument is not passed to the base; CodigoLojaOuMatriz() decides which
        /// database is used.
        /// </summary>
        public PedidoSincronizacaoDetalheNegocio(int codigoLoja) : base(InformacoesMGV.CodigoLojaOuMatriz())
        {
        }

        public PedidoSincronizacaoDetalheTO ConsultaDetalhePorPedidoELoja(int loja, int pedido)
        {
            DataRow linha = ConsultaLinha("SELECT * FROM TBPEDIDOSINCRONIZACAODETALHE WHERE CODIGO_PEDIDO = @PEDIDO AND LOJA = @LOJA", new SqlParameter("@PEDIDO", pedido), new SqlParameter("@LOJA", loja));
            PedidoSincronizacaoDetalheTO detalhe = new PedidoSincronizacaoDetalheTO();
            // The pair of order and store is expected to exist, because Preenche reads the row
            // with no check.
            Preenche(detalhe, linha);
            return detalhe;
        }

        internal static void Preenche(PedidoSincronizacaoDetalheTO detalhe, DataRow linha)
        {
            detalhe.CodigoPedido = Inteiro(linha, "CODIGO_PEDIDO");
            // Loja becomes a store object looked up through LojaNegocio.RetornaLoja, not just the
            // code.
            detalhe.Loja = LojaNegocio.RetornaLoja(Inteiro(linha, "LOJA"));
            detalhe.Percentual = Convert.ToDecimal(linha["PERCENTUAL"]);
            // Enum.Parse matches the stored name case-sensitively and throws ArgumentException on
            // an unknown name.
            detalhe.StatusPedidoMonitor = (StatusPedidoSincronizacaoEnum)Enum.Parse(typeof(StatusPedidoSincronizacaoEnum), Texto(linha, "STATUS"));
            detalhe.NumeroTentativa = Inteiro(linha, "NUMERO_TENTATIVA");
            detalhe.Mensagem = Texto(linha, "MENSAGEM");
            detalhe.DataUltimaAtualizacao = Convert.ToDateTime(linha["DATA_ULTIMA_ATUALIZACAO"]);
        }

        public void AtualizaPercentual(PedidoSincronizacaoDetalheTO detalhe)
        {
            // Only a row not yet Finalizado changes. DATA_ULTIMA_ATUALIZACAO takes the server
            // clock, and Limita cuts the message.
            Executa("UPDATE TBPEDIDOSINCRONIZACAODETALHE SET PERCENTUAL = @PERCENTUAL, MENSAGEM = @MENSAGEM, DATA_ULTIMA_ATUALIZACAO = CURRENT_TIMESTAMP WHERE CODIGO_PEDIDO = @PEDIDO AND LOJA = @LOJA AND STATUS <> @FINALIZADO",
                new SqlParameter("@PERCENTUAL", detalhe.Percentual), new SqlParameter("@MENSAGEM", Limita(detalhe.Mensagem)), new SqlParameter("@PEDIDO", detalhe.CodigoPedido), new SqlParameter("@LOJA", detalhe.CodiogoDaLoja), new SqlParameter("@FINALIZADO", StatusPedidoSincronizacaoEnum.Finalizado.ToString()));
        }

        /// <summary>A mensagem cabe na coluna MENSAGEM (1000).</summary>
        private static string Limita(string mensagem)
        {
            // Null becomes empty. For example, a 1500-character message keeps its first 1000
            // characters.
            mensagem = mensagem ?? "";
            return mensagem.Length > 1000 ? mensagem.Substring(0, 1000) : mensagem;
        }

        public void AtualizaStatus(PedidoSincronizacaoDetalheTO detalhe)
        {
            // Reaching 100 percent or more writes Finalizado, whatever StatusPedidoMonitor holds.
            // For example, Percentual 100 with StatusPedidoMonitor Pendente stores "Finalizado".
            // Once a row is Finalizado, further calls match no row.
            Executa("UPDATE TBPEDIDOSINCRONIZACAODETALHE SET STATUS = @STATUS WHERE CODIGO_PEDIDO = @PEDIDO AND LOJA = @LOJA AND STATUS <> @FINALIZADO",
                new SqlParameter("@STATUS", (detalhe.Percentual >= 100 ? StatusPedidoSincronizacaoEnum.Finalizado : detalhe.StatusPedidoMonitor).ToString()), new SqlParameter("@PEDIDO", detalhe.CodigoPedido), new SqlParameter("@LOJA", detalhe.CodiogoDaLoja), new SqlParameter("@FINALIZADO", StatusPedidoSincronizacaoEnum.Finalizado.ToString()));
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
