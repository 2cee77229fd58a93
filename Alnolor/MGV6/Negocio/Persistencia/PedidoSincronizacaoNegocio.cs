/*
 * Creates synchronization orders with their per-store details, lists pending orders, and updates
 * order status in TBPEDIDOSINCRONIZACAO. On a new record, Salva inserts the header, reads back the
 * new key and inserts one detail per store. Afterwards the same instance updates that header
 * through Codigo. SelecionaPedidosPendentes rebuilds orders with their details, reusing
 * PedidoSincronizacaoDetalheNegocio.Preenche for each detail row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class PedidoSincronizacaoNegocio : AbstractNegocio
    {
        public PedidoSincronizacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBPEDIDOSINCRONIZACAO";
            // Entidade starts non-null so callers can fill the order before the first Salva.
            Entidade = new PedidoSincronizacaoTO();
        }

        public PedidoSincronizacaoTO Entidade { get; set; }

        /// <summary>
        /// Holds the key of the order this instance writes to; Salva sets it after an insert and
        /// uses it for updates.
        /// </summary>
        public int Codigo { get; set; }

        /// <summary>Apaga os pedidos de sincronização com mais de 30 dias.</summary>
        public void Limpa()
        {
            ApagaAnteriores("PSI_DATA", 30);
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

        /// <summary>Inclui o pedido com seus detalhes (NovoRegistro) ou grava sua situação.</summary>
        public new bool Salva()
        {
            // The new modifier hides the base Salva, so this version runs only through a
            // PedidoSincronizacaoNegocio reference. For an existing order, only status and
            // processing date are written, and a null DataProcessamento is stored as the local
            // current time.
            if (!NovoRegistro)
            {
                Executa("UPDATE TBPEDIDOSINCRONIZACAO SET PSI_STATUS = @STATUS, PSI_DATAPROCESSAMENTO = @DATA WHERE PSI_CODIGO = @CODIGO",
                    new SqlParameter("@STATUS", (int)Entidade.StatusDoPedido), new SqlParameter("@DATA", Entidade.DataProcessamento ?? DateTime.Now), new SqlParameter("@CODIGO", Codigo));
                return true;
            }
            // A new order starts Pendente, whatever status the caller set.
            Entidade.StatusDoPedido = StatusPedidoSincronizacaoEnum.Pendente;
            Executa("INSERT INTO TBPEDIDOSINCRONIZACAO (PSI_DATA, PSI_TIPODEPEDIDO, PSI_TIPODESINCRONIZACAO, PSI_STATUS, PSI_SIMULTANEIDADE, PSI_SOLICITANTE) VALUES (@DATA_SOLICITACAO, @TIPO_DE_PEDIDO, @TIPO_DE_SINCRONIZACAO, @STATUS, @SIMULTANEIDADE, @SOLICITANTE)",
                new SqlParameter("@TIPO_DE_PEDIDO", Entidade.TipoDePedido.ToString()),
                new SqlParameter("@TIPO_DE_SINCRONIZACAO", Entidade.TipoDeSincronizacao.ToString()), new SqlParameter("@STATUS", (int)Entidade.StatusDoPedido),
                new SqlParameter("@DATA_SOLICITACAO", Entidade.DataSolicitacao), new SqlParameter("@SIMULTANEIDADE", Entidade.Simultaneidade ? 1 : 0), Parametro("@SOLICITANTE", Entidade.Solicitante));
            // The new key is taken as the highest PSI_CODIGO after the insert. It is copied to
            // both Codigo and Entidade.Codigo so the details below point at it.
            Codigo = Convert.ToInt32(ConsultaLinha("SELECT MAX(PSI_CODIGO) FROM TBPEDIDOSINCRONIZACAO")[0]);
            Entidade.Codigo = Codigo;
            foreach (PedidoSincronizacaoDetalheTO detalhe in Entidade.Detalhes)
            {
                // Each detail is inserted with the text "Pendente" whatever its own status, along
                // with the caller's percentage, attempt count and date. A null message becomes
                // empty.
                Executa("INSERT INTO TBPEDIDOSINCRONIZACAODETALHE (CODIGO_PEDIDO, LOJA, PERCENTUAL, STATUS, NUMERO_TENTATIVA, MENSAGEM, DATA_ULTIMA_ATUALIZACAO) VALUES (@CODIGO_PEDIDO, @LOJA, @PERCENTUAL, @STATUS, @NUMERO_TENTATIVA, @MENSAGEM, @DATA)",
                    new SqlParameter("@CODIGO_PEDIDO", Codigo), new SqlParameter("@LOJA", detalhe.CodiogoDaLoja), new SqlParameter("@PERCENTUAL", detalhe.Percentual),
                    new SqlParameter("@STATUS", StatusPedidoSincronizacaoEnum.Pendente.ToString()), new SqlParameter("@NUMERO_TENTATIVA", detalhe.NumeroTentativa),
                    new SqlParameter("@MENSAGEM", detalhe.Mensagem ?? ""), new SqlParameter("@DATA", detalhe.DataUltimaAtualizacao));
            }
            // Clearing NovoRegistro makes the next Salva on this instance an update of the same
            // order.
            NovoRegistro = false;
            return true;
        }

        public IEnumerable<PedidoSincronizacaoTO> SelecionaPedidosPendentes()
        {
            List<PedidoSincronizacaoTO> pedidos = new List<PedidoSincronizacaoTO>();
            // Orders come oldest first, and the status is compared by its integer value.
            foreach (DataRow linha in Consulta("SELECT * FROM TBPEDIDOSINCRONIZACAO WHERE PSI_STATUS = @STATUS ORDER BY PSI_CODIGO", new SqlParameter("@STATUS", (object)(int)StatusPedidoSincronizacaoEnum.Pendente)).Tables[0].Rows)
            {
                // StatusDoPedido is set directly, since the query only returns pending orders. The
                // two type columns hold enum names, which Enum.Parse reads.
                PedidoSincronizacaoTO pedido = new PedidoSincronizacaoTO
                {
                    Codigo = Inteiro(linha, "PSI_CODIGO"),
                    TipoDePedido = (TipoDePedidoEnum)Enum.Parse(typeof(TipoDePedidoEnum), Texto(linha, "PSI_TIPODEPEDIDO")),
                    TipoDeSincronizacao = (TipoDeSincronizacaoEnum)Enum.Parse(typeof(TipoDeSincronizacaoEnum), Texto(linha, "PSI_TIPODESINCRONIZACAO")),
                    StatusDoPedido = StatusPedidoSincronizacaoEnum.Pendente,
                    DataSolicitacao = Convert.ToDateTime(linha["PSI_DATA"]),
                    Simultaneidade = Flag(linha, "PSI_SIMULTANEIDADE"),
                    Solicitante = Texto(linha, "PSI_SOLICITANTE")
                };
                // One extra query per order loads its details, in no set order. Adicionar receives
                // a callback that fills a detail from this row with
                // PedidoSincronizacaoDetalheNegocio.Preenche.
                foreach (DataRow detalhe in Consulta("SELECT * FROM TBPEDIDOSINCRONIZACAODETALHE WHERE CODIGO_PEDIDO = @CODIGO", new SqlParameter("@CODIGO", pedido.Codigo)).Tables[0].Rows)
                    pedido.Adicionar(d => PedidoSincronizacaoDetalheNegocio.Preenche(d, detalhe));
                pedidos.Add(pedido);
            }
            return pedidos;
        }

        public void AtualizaStatus(StatusPedidoSincronizacaoEnum status, int codigo)
        {
            // Writes the integer status of any order by its key, independent of the Codigo
            // property and of NovoRegistro.
            Executa("UPDATE TBPEDIDOSINCRONIZACAO SET PSI_STATUS = @STATUS WHERE PSI_CODIGO = @CODIGO", new SqlParameter("@STATUS", (int)status), new SqlParameter("@CODIGO", codigo));
        }
    }
}
