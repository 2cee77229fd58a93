/*
 * Builds the list of scale-communication schedules. Each TBAGENDAMENTO row becomes an
 * AgendamentoTO whose communication request takes its data-type options from TBAGENDAMENTOOPCOES
 * and its scales from TBAGENDAMENTOBALANCA. The class only reads; its load and save members do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Agendamentos de comunicação com as balanças (tabela TBAGENDAMENTO).</summary>
    public class AgendamentoNegocio : AbstractNegocio
    {
        public AgendamentoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBAGENDAMENTO";
        }

        public List<AbstractTO> SelecionaTOs()
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // Runs one query for the schedules plus two for each schedule, all on one connection:
            // 3 schedules make 7 queries.
            foreach (DataRow linha in Consulta("SELECT * FROM TBAGENDAMENTO ORDER BY AGE_CODIGO").Tables[0].Rows)
            {
                // Ativado and PeriodoExecucao are true only for exactly 1. A NULL AGE_DATAEXECUCAO
                // gives DateTime.MinValue through the nullable cast, while a NULL AGE_HORAEXECUCAO
                // throws. CFC_TIPO and CFC_PROGRAMA must be columns of TBAGENDAMENTO itself. A
                // later option row for the same data type overwrites the earlier one.
                AgendamentoTO agendamento = new AgendamentoTO
                {
                    Codigo = Convert.ToString(linha["AGE_CODIGO"]),
                    Ativado = Convert.ToInt32(linha["AGE_ATIVADO"]) == 1,
                    PeriodoExecucao = Convert.ToInt32(linha["AGE_PERIODOEXECUCAO"]) == 1,
                    DataExecucao = (linha["AGE_DATAEXECUCAO"] as DateTime?).GetValueOrDefault(),
                    HoraExecucao = Convert.ToDateTime(linha["AGE_HORAEXECUCAO"]),
                    ConfiguracaoComunicao = new ConfiguracaoComunicacaoTO
                    {
                        Tipo = (TipoConfiguracaoComunicacaoEnum)Convert.ToInt32(linha["CFC_TIPO"]),
                        Programa = Convert.ToString(linha["CFC_PROGRAMA"]).Trim(),
                        Solicitante = "AGENDAMENTO"
                    }
                };
                // Os tipos de dado e as balanças que o pedido do agendamento leva.
                foreach (DataRow opcao in Consulta("SELECT OPC_TIPODADO, OPC_OPCAO FROM TBAGENDAMENTOOPCOES WHERE AGE_CODIGO = @CODIGO", new SqlParameter("@CODIGO", linha["AGE_CODIGO"])).Tables[0].Rows)
                    agendamento.ConfiguracaoComunicao.ListaOpcoesComunicacao[(TipoDadoEnum)Convert.ToInt32(opcao[0])] = (OpcoesComunicacaoEnum)Convert.ToInt32(opcao[1]);
                // There is no ORDER BY, so the order of the scales is the database's, and repeated
                // codes are all added.
                foreach (DataRow balanca in Consulta("SELECT BAL_CODIGO FROM TBAGENDAMENTOBALANCA WHERE AGE_CODIGO = @CODIGO", new SqlParameter("@CODIGO", linha["AGE_CODIGO"])).Tables[0].Rows)
                    agendamento.ConfiguracaoComunicao.Balancas.Add(Convert.ToInt32(balanca[0]));
                lista.Add(agendamento);
            }
            // Ordered by AGE_CODIGO; the list is empty when no schedule exists.
            return lista;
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
