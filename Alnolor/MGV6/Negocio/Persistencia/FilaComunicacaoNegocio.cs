/*
 * Reads and updates the queue of scale communication requests in TBFILACOMUNICACAO. Queries go
 * through Seleciona, which appends a condition to a fixed SELECT, orders by FCO_CODIGO and maps
 * each row with Entidade. AtualizaDados keeps the loaded row and its state so that ObtemParametros
 * can write the code and state back. LimpaFalhasComunicacao works on TBCONFCOMUNICACAOBALANCA
 * instead, resetting the scale entries for one queue date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Fila dos pedidos de comunicação com as balanças (tabela TBFILACOMUNICACAO).</summary>
    public class FilaComunicacaoNegocio : AbstractNegocio
    {
        private FilaComunicacaoTO entidade;

        public FilaComunicacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBFILACOMUNICACAO";
            ChavePrimaria = "FCO_CODIGO";
        }

        public EstadoComunicacaoEnum EstadoComunicacao { get; set; }

        /// <summary>Os pedidos pendentes, do mais antigo ao mais novo.</summary>
        public List<AbstractTO> SelecionaPendencias()
        {
            // Boxing to object makes the call use the value overload even if Pendente is numbered
            // 0, since a constant 0 would otherwise convert to SqlDbType.
            return Seleciona("FCO_ESTADO = @ESTADO", new SqlParameter("@ESTADO", (object)(int)EstadoComunicacaoEnum.Pendente));
        }

        /// <summary>Até maximo pedidos nos estados da lista dada ("1,2").</summary>
        public List<AbstractTO> SelecionaPorStatus(string estados, int maximo)
        {
            // Each listed state gets its own parameter: "1,2" becomes @ESTADO0 = 1 and @ESTADO1 =
            // 2, so only parameter names go into the IN list. A blank entry or non-numeric text
            // throws in Convert.ToInt32.
            SqlParameter[] parametros = estados.Split(',').Select((e, i) => new SqlParameter("@ESTADO" + i, Convert.ToInt32(e))).ToArray();
            List<AbstractTO> lista = Seleciona("FCO_ESTADO IN (" + string.Join(",", parametros.Select(p => p.ParameterName)) + ")", parametros);
            // The limit is applied after the whole query has been read, which keeps the entries
            // with the lowest FCO_CODIGO.
            return lista.Take(maximo).ToList();
        }

        /// <summary>Volta ao início o estado das balanças dos pedidos da fila com a data dada.</summary>
        public void LimpaFalhasComunicacao(DateTime data)
        {
            // Every scale entry of every configuration queued at exactly this FCO_DATA goes back
            // to Inicio, with tries and progress set to 0. The match is on the full date value,
            // not on the day.
            Executa("UPDATE TBCONFCOMUNICACAOBALANCA SET CCB_ESTADO = @INICIO, CCB_TENTATIVAS = 0, CCB_PROGRESSO = 0 WHERE CFC_CODIGO IN (SELECT CFC_CODIGO FROM TBFILACOMUNICACAO WHERE FCO_DATA = @DATA)",
                new SqlParameter("@INICIO", (int)EstadoComunicacaoBalancaEnum.Inicio), new SqlParameter("@DATA", data));
        }

        private List<AbstractTO> Seleciona(string condicao, params SqlParameter[] parametros)
        {
            DataSet dados = Consulta("SELECT * FROM TBFILACOMUNICACAO WHERE " + condicao + " ORDER BY FCO_CODIGO", parametros);
            return dados.Tables[0].Rows.Cast<DataRow>().Select(l => (AbstractTO)Entidade(l)).ToList();
        }

        private static FilaComunicacaoTO Entidade(DataRow linha)
        {
            return new FilaComunicacaoTO
            {
                Codigo = Convert.ToString(linha["FCO_CODIGO"]),
                CodigoConfComunicacao = Convert.ToString(linha["CFC_CODIGO"]).Trim(),
                Data = Convert.ToDateTime(linha["FCO_DATA"])
            };
        }

        public override void LimpaCampos()
        {
            entidade = new FilaComunicacaoTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            entidade = Entidade(linha);
            EstadoComunicacao = (EstadoComunicacaoEnum)Convert.ToInt32(linha["FCO_ESTADO"]);
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[]
            {
                new SqlParameter("@FCO_CODIGO", Convert.ToInt32(entidade.Codigo)),
                new SqlParameter("@FCO_ESTADO", (int)EstadoComunicacao)
            };
        }
    }
}
