using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Pedidos de sincronização (tabela PEDIDO_SINCRONIZACAO) e uma linha por loja a sincronizar
    /// (PEDIDO_SINCRONIZACAO_DETALHE); enums gravados pelo nome.
    /// </summary>
    public class PedidoSincronizacaoNegocio : AbstractNegocio
    {
        public PedidoSincronizacaoNegocio(int codigoLoja) : base(codigoLoja)
        {
            Entidade = new PedidoSincronizacaoTO();
        }

        public PedidoSincronizacaoTO Entidade { get; set; }

        public int Codigo { get; set; }

        /// <summary>Inclui o pedido com seus detalhes (NovoRegistro) ou grava sua situação.</summary>
        public new bool Salva()
        {
            if (!NovoRegistro)
            {
                Executa("UPDATE PEDIDO_SINCRONIZACAO SET STATUS = @STATUS, DATA_PROCESSAMENTO = @DATA WHERE CODIGO = @CODIGO",
                    new SqlParameter("@STATUS", Entidade.StatusDoPedido.ToString()), new SqlParameter("@DATA", Entidade.DataProcessamento ?? DateTime.Now), new SqlParameter("@CODIGO", Codigo));
                return true;
            }
            Codigo = Convert.ToInt32(ConsultaLinha("SELECT COALESCE(MAX(CODIGO), 0) + 1 FROM PEDIDO_SINCRONIZACAO")[0]);
            Entidade.Codigo = Codigo;
            Entidade.StatusDoPedido = StatusPedidoSincronizacaoEnum.Pendente;
            Executa("INSERT INTO PEDIDO_SINCRONIZACAO (CODIGO, TIPO_DE_PEDIDO, TIPO_DE_SINCRONIZACAO, STATUS, DATA_SOLICITACAO, SIMULTANEIDADE, SOLICITANTE) VALUES (@CODIGO, @TIPO_DE_PEDIDO, @TIPO_DE_SINCRONIZACAO, @STATUS, @DATA_SOLICITACAO, @SIMULTANEIDADE, @SOLICITANTE)",
                new SqlParameter("@CODIGO", Codigo), new SqlParameter("@TIPO_DE_PEDIDO", Entidade.TipoDePedido.ToString()),
                new SqlParameter("@TIPO_DE_SINCRONIZACAO", Entidade.TipoDeSincronizacao.ToString()), new SqlParameter("@STATUS", Entidade.StatusDoPedido.ToString()),
                new SqlParameter("@DATA_SOLICITACAO", Entidade.DataSolicitacao), new SqlParameter("@SIMULTANEIDADE", Entidade.Simultaneidade ? 1 : 0), Parametro("@SOLICITANTE", Entidade.Solicitante));
            foreach (PedidoSincronizacaoDetalheTO detalhe in Entidade.Detalhes)
            {
                Executa("INSERT INTO PEDIDO_SINCRONIZACAO_DETALHE (CODIGO_PEDIDO, LOJA, PERCENTUAL, STATUS, NUMERO_TENTATIVA, MENSAGEM, DATA_ULTIMA_ATUALIZACAO) VALUES (@CODIGO_PEDIDO, @LOJA, @PERCENTUAL, @STATUS, @NUMERO_TENTATIVA, @MENSAGEM, @DATA)",
                    new SqlParameter("@CODIGO_PEDIDO", Codigo), new SqlParameter("@LOJA", detalhe.CodiogoDaLoja), new SqlParameter("@PERCENTUAL", detalhe.Percentual),
                    new SqlParameter("@STATUS", StatusPedidoSincronizacaoEnum.Pendente.ToString()), new SqlParameter("@NUMERO_TENTATIVA", detalhe.NumeroTentativa),
                    new SqlParameter("@MENSAGEM", detalhe.Mensagem ?? ""), new SqlParameter("@DATA", detalhe.DataUltimaAtualizacao));
            }
            NovoRegistro = false;
            return true;
        }

        public IEnumerable<PedidoSincronizacaoTO> SelecionaPedidosPendentes()
        {
            List<PedidoSincronizacaoTO> pedidos = new List<PedidoSincronizacaoTO>();
            foreach (DataRow linha in Consulta("SELECT * FROM PEDIDO_SINCRONIZACAO WHERE STATUS = @STATUS ORDER BY CODIGO", new SqlParameter("@STATUS", StatusPedidoSincronizacaoEnum.Pendente.ToString())).Tables[0].Rows)
            {
                PedidoSincronizacaoTO pedido = new PedidoSincronizacaoTO
                {
                    Codigo = Inteiro(linha, "CODIGO"),
                    TipoDePedido = (TipoDePedidoEnum)Enum.Parse(typeof(TipoDePedidoEnum), Texto(linha, "TIPO_DE_PEDIDO")),
                    TipoDeSincronizacao = (TipoDeSincronizacaoEnum)Enum.Parse(typeof(TipoDeSincronizacaoEnum), Texto(linha, "TIPO_DE_SINCRONIZACAO")),
                    StatusDoPedido = StatusPedidoSincronizacaoEnum.Pendente,
                    DataSolicitacao = Convert.ToDateTime(linha["DATA_SOLICITACAO"]),
                    Simultaneidade = Flag(linha, "SIMULTANEIDADE"),
                    Solicitante = Texto(linha, "SOLICITANTE")
                };
                foreach (DataRow detalhe in Consulta("SELECT * FROM PEDIDO_SINCRONIZACAO_DETALHE WHERE CODIGO_PEDIDO = @CODIGO", new SqlParameter("@CODIGO", pedido.Codigo)).Tables[0].Rows)
                    pedido.Adicionar(d => PedidoSincronizacaoDetalheNegocio.Preenche(d, detalhe));
                pedidos.Add(pedido);
            }
            return pedidos;
        }

        public void AtualizaStatus(StatusPedidoSincronizacaoEnum status, int codigo)
        {
            Executa("UPDATE PEDIDO_SINCRONIZACAO SET STATUS = @STATUS WHERE CODIGO = @CODIGO", new SqlParameter("@STATUS", status.ToString()), new SqlParameter("@CODIGO", codigo));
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
