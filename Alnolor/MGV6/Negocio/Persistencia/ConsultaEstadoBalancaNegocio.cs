/*
 * Queues a communication request of type CargaAutomatica for a list of scales, using the caller's
 * origem as both program and requester. It keeps no record of its own, so its load, clear and
 * parameter overrides do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class ConsultaEstadoBalancaNegocio : AbstractNegocio
    {
        public ConsultaEstadoBalancaNegocio()
        {
        }

        public ConsultaEstadoBalancaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
        }

        /// <summary>Põe na fila um pedido sem dados para as balanças dadas: a comunicação só lê o estado de cada uma.</summary>
        public void ConsultaDetalhesBalanca(List<int> balancas, string origem)
        {
            // An empty list returns before anything is queued, so a request with no scales is
            // never created.
            if (balancas.Count == 0)
                return;
            ConfiguracaoComunicacaoTO configuracao = new ConfiguracaoComunicacaoTO { Tipo = TipoConfiguracaoComunicacaoEnum.CargaAutomatica, Programa = origem, Solicitante = origem, Simultaneidade = true, Balancas = balancas };
            // The request goes to ProcessaPedidoComunicacao with false and two zeros, and the
            // helper is disposed as soon as that call returns.
            using (ConfiguracaoComunicacaoNegocio neg = new ConfiguracaoComunicacaoNegocio(NumeroUnidadeNegocio))
                neg.ProcessaPedidoComunicacao(configuracao, false, 0, 0);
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
