/*
 * Tests of the service endpoints that the remote load hosts, all running against the single
 * ServicoWebGlobal that xUnit creates once for the class. Each test either polls the databases
 * until background work shows up, or calls an endpoint directly and checks the reply and the rows
 * written. Some tests change store 1 or store 3 configuration rows; those changes stay in the
 * shared fixture for the tests that run after them.
 */
using System;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.WebService.Negocio;
using Alnolor.MGV6.WebService.Negocio.MGVService;
using Xunit;
using static Backend.Tests.Programa;

namespace Backend.Tests.Part005
{
    /// <summary>O serviço web que a carga remota hospeda, usado pela loja, pelo Gerenciador Web e pela central.</summary>
    [Collection("Registro")]
    public class ServicoWebTests : IClassFixture<ServicoWebGlobal>
    {
        /// <summary>
        /// Receives the shared fixture; taking it is what gives these tests its running services.
        /// </summary>
        public ServicoWebTests(ServicoWebGlobal global)
        {
        }

        private static int Conta(string banco, string sql, params SqlParameter[] parametros)
        {
            return Convert.ToInt32(Banco.Executa(banco, sql, parametros));
        }

        [Fact]
        public void LojaEnviaAsTransacoesBrutasAoGlobal()
        {
            // Both raw transactions must be marked as sent in store 1 before the central is
            // checked.
            Espera(() => Conta("w9_loja1", "SELECT COUNT(*) FROM TBTRANSACAOBALANCARAW WHERE TBR_ENVIADA = 0") == 0, "transações marcadas como enviadas");
            Assert.Equal(2, Conta("w9_central", "SELECT COUNT(*) FROM TBTRANSACAOBALANCARAW WHERE TBR_LOJA = 1 AND TBR_DADOS IN ('T1', 'T2')"));
            // Exactly one finished import from store 1 is expected for the two transactions.
            Assert.Equal(1, Conta("w9_central", "SELECT COUNT(*) FROM TBIMPORTACAOWS WHERE IMW_LOJA = 1 AND IMW_FINALIZADA = 1"));
        }

        [Fact]
        public void LojaReabreOServicoEmNetTcpQuandoPortaEProtocoloMudam()
        {
            // A contingência de rede lê porta e protocolo do banco da loja: segue funcionando depois da troca.
            Banco.Executa("w9_loja1", "UPDATE TBCONFIGURACAOSISTEMA SET CSI_PORTAWS = 24005, CSI_TIPOPROTOCOLOWS = @tcp", new SqlParameter("@tcp", (int)EnumProtocolo.Tcp));
            string local = null;
            Espera(() =>
            {
                MGVServiceClient cliente;
                // Builds a client for the given protocol and address and reports the endpoint
                // address it used in local.
                WSClientHelper.InicialServico(EnumProtocolo.Tcp, "127.0.0.1", 24005, "Loja 1", out cliente, out local);
                try
                {
                    bool importado = cliente.IniciaImportacao(1, "", 0, 3).Importado;
                    cliente.Close();
                    return importado;
                }
                catch (Exception)
                {
                    return false;
                }
            }, "serviço reaberto em net.tcp na porta 24005");
            // The endpoint address shows both the new port and the net.tcp binding.
            Assert.Equal("net.tcp://127.0.0.1:24005/MGV6/tcp", local);
        }

        [Fact]
        public void GerenciadorWebPedeAoGlobalONumeroDeCarga()
        {
            // Com o Global fora do ar (net.tcp) a balança fica sem resposta; a thread da loja segue usando o banco depois.
            Banco.Executa("w9_loja3", "UPDATE TBCONFIGURACAOSISTEMA SET CSI_PORTACONTINGENCIA = 24006, CSI_TIPOPROTOCOLOCONTINGENCIA = @tcp", new SqlParameter("@tcp", (int)EnumProtocolo.Tcp));
            // The 3000 passed here is the wait for this request, which ends with no reply from the
            // web manager.
            Assert.Equal("sem resposta", Balanca.ClienteGerenciadorWeb.Envia("127.0.0.1", 24004, new[] { "carga", "07", "0041" }, 3000));
            // Back to HTTP on 24001, where the Global domain serves store 3.
            Banco.Executa("w9_loja3", "UPDATE TBCONFIGURACAOSISTEMA SET CSI_PORTACONTINGENCIA = 24001, CSI_TIPOPROTOCOLOCONTINGENCIA = @http", new SqlParameter("@http", (object)(int)EnumProtocolo.Http));
            // The 456 in the reply is scale 7's program load from w9_global3, not the 123 of
            // w9_loja3.
            Assert.Equal("50:0456", Balanca.ClienteGerenciadorWeb.Envia("127.0.0.1", 24004, new[] { "carga", "07", "0042" }));
            // The 0042 sent in the request is stored as 42 in the Global's copy of store 3.
            Assert.Equal(42, Conta("w9_global3", "SELECT BAL_NUMEROCARGABALANCA FROM TBBALANCA WHERE BAL_CODIGO = 7"));
        }

        [Fact]
        public void CentralAgendaEEnviaAContingenciaDeRedeAoServicoDaLoja()
        {
            // Audit mode must arrive as 1 together with the department, as in the central row.
            Espera(() => Conta("w9_loja1", "SELECT COUNT(*) FROM TBDEPARTAMENTO WHERE DEP_CODIGO = 5 AND DEP_DESCRICAO = 'Frios' AND DEP_ATIVAMODOAUDITORIA = 1") == 1, "departamento da central, com o modo auditoria, importado pelo serviço da loja");
            Espera(() => Conta("w9_central", "SELECT COUNT(*) FROM TBPEDIDOSINCRONIZACAODETALHE D JOIN TBPEDIDOSINCRONIZACAO P ON P.PSI_CODIGO = D.CODIGO_PEDIDO " +
                "WHERE P.PSI_TIPODESINCRONIZACAO = 'ViaContingenciaDeRede' AND D.LOJA = 1 AND D.PERCENTUAL = 100 AND D.STATUS <> 'FinalizadoComInconsistencias'") > 0, "loja 1 do pedido de contingência completa");
            // The Global's config for store 3 has no endpoint, so its part of the order fails with
            // the invalid-address message while the order itself still ends as Finalizado.
            Espera(() => Conta("w9_central", "SELECT COUNT(*) FROM TBPEDIDOSINCRONIZACAO P JOIN TBPEDIDOSINCRONIZACAODETALHE D ON P.PSI_CODIGO = D.CODIGO_PEDIDO WHERE D.LOJA = 3 " +
                "AND D.STATUS = 'FinalizadoComInconsistencias' AND D.MENSAGEM = 'O endereço informado da loja 3 é inválido.' AND P.PSI_STATUS = @finalizado", new SqlParameter("@finalizado", (int)StatusPedidoSincronizacaoEnum.Finalizado)) > 0, "loja 3, sem serviço web, com falha e o pedido finalizado sem sucesso");
        }
    }
}
