/*
 * Records communication requests and puts them in the queue. ProcessaPedidoComunicacao writes one
 * TBCONFCOMUNICACAO row, one TBOPCOESCOMUNICACAO row per data type option and one
 * TBCONFCOMUNICACAOBALANCA row per scale, then adds a Pendente entry to TBFILACOMUNICACAO.
 * SalvaPedidoCargaAutomatica and SalvaPedidoCarga each build a full items load request and hand it
 * to that method, and EfetuaCarga goes through SalvaPedidoCarga. SelecionaPorCodigo reads a
 * request and its options back. LimpaRegistros removes old closed queue entries first and then the
 * requests they leave behind.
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
    /// <summary>Pedidos de comunicação (tabela TBCONFCOMUNICACAO), que entram na fila TBFILACOMUNICACAO.</summary>
    public class ConfiguracaoComunicacaoNegocio : AbstractNegocio
    {
        /// <summary>
        /// Tabela and ChavePrimaria give the base class the table and key column, which Localiza
        /// below relies on.
        /// </summary>
        public ConfiguracaoComunicacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBCONFCOMUNICACAO";
            ChavePrimaria = "CFC_CODIGO";
        }

        /// <summary>
        /// Grava o pedido (com código novo, o inteiro seguinte, quando vem sem um), seus tipos de dado e balanças, e o põe
        /// pendente na fila.
        /// </summary>
        public void ProcessaPedidoComunicacao(ConfiguracaoComunicacaoTO configuracao, bool agendado, int codigoAgendamento, int codigoBalanca)
        {
            // A null or empty code gets the next integer. With codes 1, 2 and 7 stored, MAX is 7
            // and the new code is "8". On an empty table COALESCE gives 0, so the code is "1". The
            // CAST needs every stored CFC_CODIGO to convert to an integer, or the query fails.
            if (string.IsNullOrEmpty(configuracao.Codigo))
                configuracao.Codigo = Convert.ToString(Consulta("SELECT COALESCE(MAX(CAST(CFC_CODIGO AS INT)), 0) + 1 FROM TBCONFCOMUNICACAO").Tables[0].Rows[0][0]);
            // This one timestamp overwrites any Data the caller set and is reused for the queue
            // entry below, so the request and its queue row share the same date.
            configuracao.Data = DateTime.Now;
            // Null Programa and Solicitante are stored as empty strings, Simultaneidade as 0 or 1,
            // and Tipo as its integer. AGE_CODIGO is 0 unless agendado is true, so
            // codigoAgendamento is ignored for unscheduled requests.
            Executa("INSERT INTO TBCONFCOMUNICACAO (CFC_CODIGO, CFC_DATA, CFC_TIPO, CFC_PROGRAMA, CFC_SOLICITANTE, CFC_SIMULTANEIDADE, AGE_CODIGO, BAL_CODIGO) VALUES (@CODIGO, @DATA, @TIPO, @PROGRAMA, @SOLICITANTE, @SIMULTANEIDADE, @AGENDAMENTO, @BALANCA)",
                new SqlParameter("@CODIGO", configuracao.Codigo), new SqlParameter("@DATA", configuracao.Data),
                new SqlParameter("@TIPO", (int)configuracao.Tipo), new SqlParameter("@PROGRAMA", configuracao.Programa ?? string.Empty),
                new SqlParameter("@SOLICITANTE", configuracao.Solicitante ?? string.Empty), new SqlParameter("@SIMULTANEIDADE", configuracao.Simultaneidade ? 1 : 0),
                new SqlParameter("@AGENDAMENTO", agendado ? codigoAgendamento : 0), new SqlParameter("@BALANCA", codigoBalanca));
            // Writes one option row per entry, all tied to the request by the same CFC_CODIGO. An
            // empty option list writes no rows.
            foreach (KeyValuePair<TipoDadoEnum, OpcoesComunicacaoEnum> opcao in configuracao.ListaOpcoesComunicacao)
                Executa("INSERT INTO TBOPCOESCOMUNICACAO (CFC_CODIGO, OPC_TIPODADO, OPC_OPCAO) VALUES (@CODIGO, @TIPODADO, @OPCAO)",
                    new SqlParameter("@CODIGO", configuracao.Codigo), new SqlParameter("@TIPODADO", (int)opcao.Key), new SqlParameter("@OPCAO", (int)opcao.Value));
            // Each scale in Balancas gets its own link row. This is separate from the single
            // BAL_CODIGO taken from codigoBalanca, which both callers in this class pass as 0.
            foreach (int balanca in configuracao.Balancas)
                Executa("INSERT INTO TBCONFCOMUNICACAOBALANCA (CFC_CODIGO, BAL_CODIGO) VALUES (@CODIGO, @BALANCA)", new SqlParameter("@CODIGO", configuracao.Codigo), new SqlParameter("@BALANCA", balanca));
            // The queue entry is written last and starts as Pendente, and LimpaRegistros never
            // deletes pending entries. The (object) cast makes the compiler pick
            // SqlParameter(string, object). If the value were a constant 0, it would otherwise
            // convert to SqlDbType and select the type overload.
            Executa("INSERT INTO TBFILACOMUNICACAO (CFC_CODIGO, FCO_DATA, FCO_ESTADO) VALUES (@CODIGO, @DATA, @ESTADO)",
                new SqlParameter("@CODIGO", configuracao.Codigo), new SqlParameter("@DATA", configuracao.Data), new SqlParameter("@ESTADO", (object)(int)EstadoComunicacaoEnum.Pendente));
        }

        /// <summary>O pedido com o código dado e suas opções por tipo de dado (TBOPCOESCOMUNICACAO); null quando não há.</summary>
        public ConfiguracaoComunicacaoTO SelecionaPorCodigo(string codigo)
        {
            // Only the first matching row is used.
            DataTable linhas = Consulta("SELECT * FROM TBCONFCOMUNICACAO WHERE CFC_CODIGO = @CODIGO", new SqlParameter("@CODIGO", codigo)).Tables[0];
            if (linhas.Rows.Count == 0)
                return null;
            DataRow linha = linhas.Rows[0];
            // Codigo is trimmed, but the option query below uses the codigo argument as given.
            // Convert.ToInt32 throws on DBNull, so CFC_TIPO, CFC_SIMULTANEIDADE and
            // CFC_PORTASERIALGERENCREDE must hold values.
            ConfiguracaoComunicacaoTO configuracao = new ConfiguracaoComunicacaoTO
            {
                Codigo = Convert.ToString(linha["CFC_CODIGO"]).Trim(),
                Data = Convert.ToDateTime(linha["CFC_DATA"]),
                Tipo = (TipoConfiguracaoComunicacaoEnum)Convert.ToInt32(linha["CFC_TIPO"]),
                Programa = Convert.ToString(linha["CFC_PROGRAMA"]),
                Solicitante = Convert.ToString(linha["CFC_SOLICITANTE"]),
                Simultaneidade = Convert.ToInt32(linha["CFC_SIMULTANEIDADE"]) != 0,
                PortaSerialGerencRede = Convert.ToInt32(linha["CFC_PORTASERIALGERENCREDE"])
            };
            // Options are read by column position, in the order of the SELECT: 0 is OPC_TIPODADO
            // and 1 is OPC_OPCAO. Each row is assigned through the list's indexer under its data
            // type.
            foreach (DataRow opcao in Consulta("SELECT OPC_TIPODADO, OPC_OPCAO FROM TBOPCOESCOMUNICACAO WHERE CFC_CODIGO = @CODIGO", new SqlParameter("@CODIGO", codigo)).Tables[0].Rows)
                configuracao.ListaOpcoesComunicacao[(TipoDadoEnum)Convert.ToInt32(opcao[0])] = (OpcoesComunicacaoEnum)Convert.ToInt32(opcao[1]);
            return configuracao;
        }

        /// <summary>
        /// Enfileira a carga automática completa de itens das balanças dadas (as que o gerenciador de rede viu mudar).
        /// </summary>
        public void SalvaPedidoCargaAutomatica(List<int> balancas, int codigoAgendamento, bool agendado)
        {
            // Note the parameter order: here codigoAgendamento comes before agendado, and they are
            // passed to ProcessaPedidoComunicacao in the other order. codigoBalanca is 0, so the
            // scales appear only in the link table.
            ConfiguracaoComunicacaoTO pedido = new ConfiguracaoComunicacaoTO { Tipo = TipoConfiguracaoComunicacaoEnum.CargaAutomatica, Programa = "CARGA AUTOMATICA", Solicitante = "GERENCIADOR DE REDE", Balancas = balancas };
            // Only the items data type is requested, with the Full option.
            pedido.ListaOpcoesComunicacao[TipoDadoEnum.Itens] = OpcoesComunicacaoEnum.Full;
            ProcessaPedidoComunicacao(pedido, agendado, codigoAgendamento, 0);
        }

        /// <summary>
        /// Apaga da fila os pedidos encerrados com mais de 30 dias e os pedidos que ficaram sem item na fila.
        /// </summary>
        public void LimpaRegistros()
        {
            // Both deletes use one cutoff, exactly 30 days of 24 hours before the current local
            // time.
            SqlParameter limite = new SqlParameter("@LIMITE", DateTime.Now.AddDays(-30));
            // Non-pending queue entries older than the cutoff are removed first. Only after that
            // can the second delete see the requests they belonged to as having no queue entry.
            Executa("DELETE FROM TBFILACOMUNICACAO WHERE FCO_DATA < @LIMITE AND FCO_ESTADO <> @PENDENTE", limite, new SqlParameter("@PENDENTE", (object)(int)EstadoComunicacaoEnum.Pendente));
            // A request is removed only when it is older than the cutoff and no queue row
            // references it, so a request with any remaining entry stays. A fresh SqlParameter
            // carries the same cutoff value, because one SqlParameter can sit in only one
            // parameter collection at a time.
            Executa("DELETE FROM TBCONFCOMUNICACAO WHERE CFC_DATA < @LIMITE AND CFC_CODIGO NOT IN (SELECT CFC_CODIGO FROM TBFILACOMUNICACAO)", new SqlParameter("@LIMITE", limite.Value));
        }

        /// <summary>
        /// The base hooks do nothing here, and ObtemParametros returns no parameters; this class
        /// works through its own queries and TOs.
        /// </summary>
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

        public bool Localiza(string codigo)
        {
            return Localiza("CFC_CODIGO", codigo);
        }

        /// <summary>
        /// Enfileira um pedido de carga automática completa de itens das balanças ativas da loja para o Controle;
        /// acumulados = a carga leva também os requisitos acumulados (CFC_ACUMULADOS).
        /// </summary>
        public void SalvaPedidoCarga(string solicitante, bool acumulados)
        {
            // Remote load request: the caller is named as solicitante and there is no scheduling.
            ConfiguracaoComunicacaoTO pedido = new ConfiguracaoComunicacaoTO { Tipo = TipoConfiguracaoComunicacaoEnum.CargaAutomatica, Programa = "CARGA REMOTA", Solicitante = solicitante };
            // The scale list comes from BalancaNegocio.SelecionaTOs(true), and that instance is
            // disposed after use. Each Codigo must parse as an int, or int.Parse throws
            // FormatException.
            using (BalancaNegocio balancas = new BalancaNegocio(NumeroUnidadeNegocio))
                pedido.Balancas = balancas.SelecionaTOs(true).Select(b => int.Parse(b.Codigo)).ToList();
            pedido.ListaOpcoesComunicacao[TipoDadoEnum.Itens] = OpcoesComunicacaoEnum.Full;
            ProcessaPedidoComunicacao(pedido, false, 0, 0);
            // CFC_ACUMULADOS is set in a separate statement after the request is queued. It finds
            // the row through the code that ProcessaPedidoComunicacao wrote back into
            // pedido.Codigo.
            Executa("UPDATE TBCONFCOMUNICACAO SET CFC_ACUMULADOS = @ACUMULADOS WHERE CFC_CODIGO = @CODIGO", new SqlParameter("@ACUMULADOS", acumulados ? 1 : 0), new SqlParameter("@CODIGO", pedido.Codigo));
        }

        /// <summary>Pede a carga das balanças depois de uma importação.</summary>
        public void EfetuaCarga(bool importouReqAcumulados, ConfiguracaoAplicacaoTO configuracao)
        {
            // The solicitante is fixed to "CARGA REMOTA", and importouReqAcumulados becomes the
            // accumulated flag.
            SalvaPedidoCarga("CARGA REMOTA", importouReqAcumulados);
        }
    }
}
