/*
 * Exercises the Gerenciador Web end to end. Each test sends a request through the shared
 * ServicoGerenciadorWeb fixture, checks the reply string, and then reads the gw_loja1 database
 * through Valor to confirm the effect. All tests share one running LojasController and one
 * database. Because of that, the rows they write use distinct transaction sequentials and IoT
 * sequences. Tests that switch features, pause the controller or write files in the data folder
 * restore them in finally blocks. Some tests reach private fields and methods by reflection to
 * drive the protocol table and the send thread directly.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.IoT;
using Alnolor.MGV6.Negocio.Persistencia;
using Xunit;

namespace Backend.Tests.Part006
{
    /// <summary>Cada pedido da balança (o stand-in) ao Gerenciador Web, sua resposta e seu efeito no banco da loja.</summary>
    [Collection("Registro")]
    public class GerenciadorWebTests : IClassFixture<ServicoGerenciadorWeb>
    {
        /// <summary>
        /// xUnit builds this fixture once for the class and hands the same instance to every test,
        /// so the service started in its constructor stays up across tests.
        /// </summary>
        private readonly ServicoGerenciadorWeb gw;

        public GerenciadorWebTests(ServicoGerenciadorWeb servico)
        {
            gw = servico;
        }

        /// <summary>
        /// Runs sql on the gw_loja1 database and returns what Banco.Executa yields. SELECT results
        /// are converted by the callers; UPDATE and DELETE calls ignore the result.
        /// </summary>
        private static object Valor(string sql, params SqlParameter[] parametros)
        {
            return Banco.Executa(ServicoGerenciadorWeb.Loja, sql, parametros);
        }

        [Fact]
        public void NumeroDeCarga()
        {
            // The reply carries 0123, the BAL_NUMEROCARGAPROGRAMA 123 seeded by the fixture,
            // padded to four digits. The 0042 sent is stored as the scale's load number 42.
            Assert.Equal("50:0123", gw.Pede("carga", "07", "0042"));
            Assert.Equal(42, Convert.ToInt32(Valor("SELECT BAL_NUMEROCARGABALANCA FROM TBBALANCA WHERE BAL_CODIGO = 7")));
        }

        [Fact]
        public void Transacao()
        {
            // The weight 1250 and price 3990 read as 1.250 × 39.90 give 49.875. The assert expects
            // 49.87, so the third decimal is dropped rather than rounded up.
            Assert.Equal("51:1", gw.Pede("transacao", "07", "OPE1", "42", "Queijo", "1250", "3990", "101"));
            Assert.Equal(49.87m, Convert.ToDecimal(Valor("SELECT TRA_TOTAL FROM TBTRANSACAOBALANCA WHERE TRA_SEQUENCIAL = 101 AND TRA_AUDITADA = 1 AND TRA_DESCRITIVO = 'Queijo'")));
        }

        [Fact]
        public void Pesagem()
        {
            // A pesagem carries one field more than a transacao, the lot, which must land in
            // TRA_LOTE of the row with sequential 102.
            Assert.Equal("51:1", gw.Pede("pesagem", "07", "OPE1", "44", "Mortadela", "300", "1990", "102", "LOTE9"));
            Assert.Equal("LOTE9", Valor("SELECT TRA_LOTE FROM TBTRANSACAOBALANCA WHERE TRA_SEQUENCIAL = 102"));
        }

        [Fact]
        public void Login()
        {
            // Clears the login state of every scale first, so the check below shows that the
            // failed login left it at 0.
            Valor("UPDATE TBBALANCA SET BAL_SITUACAOLOGIN = 0");
            Assert.Equal("52:400000", gw.Pede("login", "OPE1", "errada", "07"));
            Assert.Equal(0, Convert.ToInt32(Valor("SELECT BAL_SITUACAOLOGIN FROM TBBALANCA WHERE BAL_CODIGO = 7")));
            // The right password for OPE1 gets a different reply and changes BAL_SITUACAOLOGIN to
            // 48.
            Assert.Equal("52:107015", gw.Pede("login", "OPE1", "segredo", "07"));
            Assert.Equal(48, Convert.ToInt32(Valor("SELECT BAL_SITUACAOLOGIN FROM TBBALANCA WHERE BAL_CODIGO = 7")));
        }

        [Fact]
        public void Logoff()
        {
            Assert.Equal("53:1", gw.Pede("logoff", "07"));
            Assert.Equal(49, Convert.ToInt32(Valor("SELECT BAL_SITUACAOLOGIN FROM TBBALANCA WHERE BAL_CODIGO = 7")));
        }

        [Fact]
        public void ConexaoVoltaAEnviarDepoisDeEncerrada()
        {
            // Uses its own socket instead of Pede so that the same connection can be used before
            // and after the send side is ended.
            using (TcpClient balanca = new TcpClient("127.0.0.1", ServicoGerenciadorWeb.Porta))
            {
                Assert.Equal("54:SM0170007", Balanca.ClienteGerenciadorWeb.Envia(balanca, new[] { "teste", "SM017", "0007" }));
                BindingFlags campo = BindingFlags.NonPublic | BindingFlags.Instance;
                // The private protocol table is keyed by connection handle. The highest handle is
                // taken as the one this socket just opened.
                IDictionary tabela = (IDictionary)typeof(GerenciadorWeb.Controller.LojasController).GetField("tabelaProtocolo", campo).GetValue(GerenciadorWeb.Controller.LojasController.Instancia);
                int handle = tabela.Keys.Cast<int>().Max();
                object envio = tabela[handle].GetType().GetProperty("MsgController").GetValue(tabela[handle]);
                // After this notification, the next request on the same socket must still be
                // answered.
                envio.GetType().GetMethod("NotificaEncerramento").Invoke(envio, null);
                Assert.Equal("54:SM0170007", Balanca.ClienteGerenciadorWeb.Envia(balanca, new[] { "teste", "SM017", "0007" }));
                // Encerrado sem join, uma mensagem logo depois: só a nova thread de envio segue.
                Thread anterior = (Thread)envio.GetType().GetField("threadLoja", campo).GetValue(envio);
                envio.GetType().GetMethod("Encerra").Invoke(envio, new object[] { false, false });
                MethodInfo enviaMsg = envio.GetType().GetMethod("EnviaMsg");
                // Calls EnviaMsg directly with the reply text, the address, the handle, type 54
                // converted to the method's enum parameter type, and the table entry. This starts
                // a new send thread for the connection.
                enviaMsg.Invoke(envio, new[] { "SM0170007", "127.0.0.1", handle, Enum.ToObject(enviaMsg.GetParameters()[3].ParameterType, 54), null, tabela[handle], "" });
                // The thread read before Encerra must finish within 2 s; otherwise two send
                // threads would serve one connection.
                Assert.True(anterior.Join(2000), "a thread de envio anterior segue ao lado da nova");
            }
        }

        [Fact]
        public void ExportaAoCheckoutExpert()
        {
            // Flags every existing transaction as already sent to the checkout, so only rows
            // created here are left unflagged.
            Valor("UPDATE TBTRANSACAOBALANCA SET TRA_ENVIADACHECKOUT = 1");
            FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.IntegracaoCheckoutExpert);
            // The listener on port 5000 is created but not started yet, so the export of the first
            // transaction below finds nothing to connect to.
            TcpListener checkout = new TcpListener(IPAddress.Loopback, 5000);
            try
            {
                // Sem o sistema Checkout Expert no ar a falha da exportação vai para o log.
                Assert.Equal("51:1", gw.Pede("transacao", "07", "OPE1", "45", "Presunto", "500", "2990", "103"));
                // Waits until the application log records the failed export before the listener
                // opens.
                Programa.Espera(() => Convert.ToInt32(Valor("SELECT COUNT(*) FROM TBLOGAPLICACAO WHERE LAP_INFO LIKE '%RealizaExportacaoChechoutExpert%'")) > 0, "falha da exportação no log");
                checkout.Start();
                Assert.Equal("51:1", gw.Pede("transacao", "07", "OPE1", "46", "Salame", "200", "4990", "104"));
                Assert.Equal("51:1", gw.Pede("transacao", "07", "OPE1", "47", "Copa", "100", "6990", "105"));
                // Only one connection is accepted. Transactions 46 and 47 must arrive on it as
                // lines in that order, and transaction 45, whose export failed, is not expected
                // ahead of them.
                var conexao = checkout.AcceptTcpClientAsync();
                Assert.True(conexao.Wait(60000), "nada chegou ao Checkout Expert");
                using (TcpClient sistema = conexao.Result)
                using (StreamReader leitor = new StreamReader(sistema.GetStream()))
                    foreach (string esperada in new[] { ";PESAGEM;46;Salame;", ";PESAGEM;47;Copa;" })
                    {
                        var linha = leitor.ReadLineAsync();
                        Assert.True(linha.Wait(60000), "não chegou ao Checkout Expert: " + esperada);
                        Assert.Contains(esperada, linha.Result);
                    }
            }
            finally
            {
                // Turns the integration off and frees port 5000 even when an assertion above
                // fails.
                FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.IntegracaoCheckoutExpert, false);
                checkout.Stop();
            }
        }

        [Fact]
        public void EstadoDaBalanca()
        {
            // Pede gives estado requests only 2 s, and no reply is expected. The effect is checked
            // in TBOPERADOR, where OPE2 must be recorded on scale 7 with OPE_ESTADO 1.
            Assert.Equal("sem resposta", gw.Pede("estado", "login", "OPE2", "07"));
            Assert.Equal("7", Valor("SELECT OPE_BALANCA FROM TBOPERADOR WHERE OPE_OPERADOR = 'OPE2' AND OPE_ESTADO = 1"));
        }

        [Fact]
        public void TesteDeConexao()
        {
            Assert.Equal("54:SM0170007", gw.Pede("teste", "SM017", "0007"));
        }

        [Fact]
        public void Comanda()
        {
            string resposta = gw.Pede("comanda", "07");
            Assert.StartsWith("55:S6", resposta);
            // Substring(5) drops the five characters "55:S6" checked above, leaving the comanda
            // number that fecha and cancela take.
            string numero = resposta.Substring(5);
            Assert.Equal("56:S", gw.Pede("fecha", "07", numero));
            // Closing the same comanda a second time is refused with N.
            Assert.Equal("56:N", gw.Pede("fecha", "07", numero));
            numero = gw.Pede("comanda", "07").Substring(5);
            Assert.Equal("57:S", gw.Pede("cancela", "07", numero));
            // The second comanda, cancelled, must have CMD_SITUACAO 2.
            Assert.Equal(2, Convert.ToInt32(Valor("SELECT CMD_SITUACAO FROM TBCOMANDA WHERE CMD_NUMERO = @numero", new SqlParameter("@numero", Convert.ToInt32(numero)))));
        }

        [Fact]
        public void MensagemIoT()
        {
            // The 300-character text makes the JSON longer than 300 characters, so the assert
            // below shows the whole message is stored.
            string json = "{\"peso\":1250,\"item\":42,\"texto\":\"" + new string('a', 300) + "\"}";
            Assert.EndsWith("0005", gw.Pede("iot", json, "5"));
            // The device id bal-7 is the BAL_DEVICEID the fixture gave scale 7, so the message is
            // tied to the scale that sent it.
            Assert.Equal(json, Valor("SELECT MIO_MENSAGEM FROM TBMENSAGEMIOT WHERE MIO_SEQUENCIA = 5 AND MIO_DEVICEID = 'bal-7'"));
        }

        [Fact]
        public void MensagemIoTSemPermissaoNaoEGuardada()
        {
            // The finally block turns IoT back on because the fixture leaves it enabled for the
            // other tests.
            FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.IoT, false);
            try
            {
                Assert.Equal("sem resposta", gw.Pede("iot", "{\"peso\":1}", "6"));
            }
            finally
            {
                FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.IoT);
            }
            // With IoT off, no row exists for sequence 6.
            Assert.Equal(0, Convert.ToInt32(Valor("SELECT COUNT(*) FROM TBMENSAGEMIOT WHERE MIO_SEQUENCIA = 6")));
        }

        [Fact]
        public void EnviaAFilaIoTANuvem()
        {
            // Local HTTP listener for the cloud endpoint; the MGV6.INI written next points
            // IoT_UrlNuvem at it.
            HttpListener nuvem = new HttpListener();
            nuvem.Prefixes.Add("http://127.0.0.1:46111/");
            nuvem.Start();
            File.WriteAllText(Path.Combine(gw.Pasta, "MGV6.INI"), "IoT_UrlNuvem=http://127.0.0.1:46111\n");
            // The 9 is the sequence later looked up as MIO_SEQUENCIA.
            ConectorIoT.Objeto.AdicionaNaFila(new IoTTO { DeviceId = "bal-7", MensagemJson = "{\"peso\":900}" }, 1, 9, 7);
            Valor("DELETE FROM TBCONFIGURACAOMONITOR; INSERT INTO TBCONFIGURACAOMONITOR (CMO_CODIGO, CMO_COMPUTADORRESPONSAVELIOT) VALUES (1, '127.0.0.1')");
            try
            {
                string recebida;
                // Earlier queued messages may arrive first, so every request is answered with 204
                // and skipped until the body is the one queued here. Each request must still
                // target the bal-7 events path.
                do
                {
                    var pedido = nuvem.GetContextAsync();
                    Assert.True(pedido.Wait(60000), "nada chegou à nuvem");
                    Assert.Equal("/devices/bal-7/messages/events", pedido.Result.Request.Url.AbsolutePath);
                    recebida = new StreamReader(pedido.Result.Request.InputStream).ReadToEnd();
                    pedido.Result.Response.StatusCode = 204;
                    pedido.Result.Response.Close();
                }
                while (recebida != "{\"peso\":900}");
                Programa.Espera(() => Convert.ToInt32(Valor("SELECT MIO_ENVIADA FROM TBMENSAGEMIOT WHERE MIO_SEQUENCIA = 9")) == 1, "mensagem marcada enviada");
                // Uma mensagem posta na fila logo antes da pausa do serviço (OnPause: Encerra) não vai mais para a nuvem.
                ConectorIoT.Objeto.AdicionaNaFila(new IoTTO { DeviceId = "bal-7", MensagemJson = "{\"peso\":901}" }, 1, 10, 7);
                GerenciadorWeb.Controller.LojasController.Instancia.Encerra();
                try
                {
                    // No request may reach the listener within 8 s, and row 10 must stay unsent.
                    Assert.False(nuvem.GetContextAsync().Wait(8000), "mensagem enviada à nuvem depois da pausa");
                    Assert.Equal(0, Convert.ToInt32(Valor("SELECT MIO_ENVIADA FROM TBMENSAGEMIOT WHERE MIO_SEQUENCIA = 10")));
                }
                finally
                {
                    // Restarts the controller and waits for the port, so the tests that follow
                    // find the service listening.
                    GerenciadorWeb.Controller.LojasController.Instancia.Inicializa();
                    gw.EsperaOuvir(true);
                }
            }
            finally
            {
                // Clears the responsible computer, removes MGV6.INI and stops the listener
                // whatever happened above.
                Valor("UPDATE TBCONFIGURACAOMONITOR SET CMO_COMPUTADORRESPONSAVELIOT = ''");
                File.Delete(Path.Combine(gw.Pasta, "MGV6.INI"));
                nuvem.Stop();
            }
        }

        [Fact]
        public void VoltaAOuvirDepoisDaContingencia()
        {
            string arquivo = Path.Combine(gw.Pasta, "Contingencia.txt");
            // With EmContingencia=1 in the data folder the service must close its port. Writing 0
            // back must make it listen and answer a teste request again.
            File.WriteAllText(arquivo, "EmContingencia=1");
            try
            {
                Assert.True(gw.EsperaOuvir(false));
            }
            finally
            {
                File.WriteAllText(arquivo, "EmContingencia=0");
            }
            Assert.True(gw.EsperaOuvir(true));
            Assert.Equal("54:SM0170007", gw.Pede("teste", "SM017", "0007"));
        }
    }
}
