/*
 * Exercises the control service and the store-list controller it starts, reaching non-public
 * members through reflection. Chama invokes methods by name, Lojas reads the static Instancia
 * property, and Campo writes private fields on that instance. Tests build store databases and a
 * data folder, then watch side effects: message rows, log lines, queue rows and backup files. The
 * controller instance is shared across tests, so tests that start it stop it in finally and then
 * wait. LimpezaProcessosEBackup sets the fields a running controller would hold and calls the
 * maintenance methods directly.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alnolor.MGV6.Comuns.Utils;
using Xunit;

namespace Backend.Tests.Part008
{
    /// <summary>
    /// O serviço srvControle e o LojasController que ele inicia, contra bancos de loja do stand-in.
    /// </summary>
    [Collection("Registro")]
    public class ControleTests
    {
        /// <summary>
        /// Combined with Public in Chama, so both public and non-public instance methods are found.
        /// </summary>
        private const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;

        public ControleTests()
        {
            // Como Program.Main do serviço, antes de iniciá-lo.
            Alnolor.Componentes.Logger.Logger.ArquivoLog = "LOG.TXT";
        }

        /// <summary>
        /// Resolved by full name from the service's assembly. A wrong name gives null here and a
        /// failure at the first use.
        /// </summary>
        private static readonly Type TipoLojas = typeof(Controle.srvControle).Assembly.GetType("Controle.Controller.LojasController");

        private static object Lojas
        {
            // Read on every access, so each call works on the current shared instance.
            get { return TipoLojas.GetProperty("Instancia").GetValue(null); }
        }

        private static void Chama(object objeto, string metodo, params object[] argumentos)
        {
            // Looks the method up by name alone, so the name must not be overloaded on the type.
            // Arguments are passed positionally to Invoke.
            objeto.GetType().GetMethod(metodo, Privado | BindingFlags.Public).Invoke(objeto, argumentos);
        }

        private static void Campo(string nome, object valor)
        {
            // Writes a private field on the shared controller. The value stays for later calls and
            // tests unless it is reset, as threadsAtivas is in LimpezaProcessosEBackup.
            TipoLojas.GetField(nome, Privado).SetValue(Lojas, valor);
        }

        private static int Conta(string banco, string sql, params SqlParameter[] parametros)
        {
            return Convert.ToInt32(Banco.Executa(banco, sql, parametros));
        }

        private static int Avisos(string banco, int informativa)
        {
            // Counts messages of type 0 with the given AMM_INFORMATIVA value. The tests treat 0 as
            // a store start notice and 1 as a stop notice; each restart adds one of each.
            return Conta(banco, "SELECT COUNT(*) FROM TBAUTOMANAGERMESSAGE WHERE AMM_TIPOMSG = 0 AND AMM_INFORMATIVA = @INFORMATIVA", new SqlParameter("@INFORMATIVA", informativa));
        }

        private static void Espera(Func<bool> condicao, int segundos, string oQue)
        {
            // Polls every 500 ms. The assertion fails only once the time limit has passed, with
            // oQue as its message.
            DateTime limite = DateTime.Now.AddSeconds(segundos);
            while (!condicao())
            {
                Assert.True(DateTime.Now < limite, oQue);
                Thread.Sleep(500);
            }
        }

        private static void GravaLojas(string pasta, params string[] lojas)
        {
            // Pauses over a second before rewriting Lojas.txt, so each rewrite falls in a later
            // second than the previous file write.
            Thread.Sleep(1100);
            File.WriteAllLines(Path.Combine(pasta, "Lojas.txt"), lojas);
        }

        private static string Loja(int codigo, string banco)
        {
            // Builds one store-list line. For example, code 1 and ctl_loja1 give "1|Loja 1|"
            // followed by that database's connection string.
            return codigo + "|Loja " + codigo + "|" + Banco.StringConexao(banco);
        }

        [Fact]
        public void ServicoSupervisionaUmaThreadPorLoja()
        {
            Banco.Cria("ctl_loja1");
            Banco.Cria("ctl_loja2");
            string pasta = Banco.PastaDados("controle", Loja(1, "ctl_loja1"), Loja(2, "ctl_loja2"));
            Controle.srvControle servico = new Controle.srvControle();
            // The empty string[] is wrapped in object[]. Otherwise params would spread it into
            // zero arguments, and OnStart would get no args parameter.
            Chama(servico, "OnStart", new object[] { new string[0] });
            try
            {
                Espera(() => Avisos("ctl_loja1", 0) == 1 && Avisos("ctl_loja2", 0) == 1, 20, "SoftwareOn de cada loja");
                Assert.Contains("netsh", File.ReadAllText(Path.Combine(pasta, "LOG.TXT")));

                // Only store 2's connection string changes (a timeout is appended). The wait
                // expects store 2 alone to restart: one stop notice and a second start notice.
                GravaLojas(pasta, Loja(1, "ctl_loja1"), Loja(2, "ctl_loja2") + ";Connect Timeout=15");
                Espera(() => Avisos("ctl_loja2", 1) == 1 && Avisos("ctl_loja2", 0) == 2, 20, "loja 2 reiniciada");

                // Dropping store 2 from the list stops it, raising its stop count to 2.
                GravaLojas(pasta, Loja(1, "ctl_loja1"));
                Espera(() => Avisos("ctl_loja2", 1) == 2, 20, "loja 2 encerrada");

                // The contingency file is expected to stop the stores. Store 1's first stop notice
                // marks it, within a longer 40-second limit.
                File.WriteAllText(Path.Combine(pasta, "Contingencia.txt"), "EmContingencia=1");
                Espera(() => Avisos("ctl_loja1", 1) == 1, 40, "lojas encerradas na contingência");
                File.Delete(Path.Combine(pasta, "Contingencia.txt"));
                // Deleting the file brings the stores back, giving store 1 its second start
                // notice.
                Espera(() => Avisos("ctl_loja1", 0) == 2, 40, "lojas de volta depois da contingência");
            }
            finally
            {
                Chama(servico, "OnStop");
                Thread.Sleep(3000);
            }
            // Store 1 ends with two stop notices: one from the contingency and one from OnStop.
            Assert.Equal(2, Avisos("ctl_loja1", 1));
        }

        [Fact]
        public void ComandoTesteConexaoLojas()
        {
            Banco.Cria("ctl_loja1");
            string pasta = Banco.PastaDados("controle", Loja(1, "ctl_loja1"));
            InformacoesMGV.VerificaSeEModoCentral();
            // Sends custom command 129 to a fresh service object. The test expects the successful
            // database-connection line in the log afterwards.
            Chama(new Controle.srvControle(), "OnCustomCommand", 129);
            Assert.Contains("Conexão com o banco de dados feita com sucesso", File.ReadAllText(Path.Combine(pasta, "LOG.TXT")));
        }

        [Fact]
        public void AgendamentoPoeOPedidoNaFilaUmaVez()
        {
            Banco.Cria("ctl_central");
            Banco.Cria("ctl_loja1");
            Banco.PastaDados("controle", "-1|Central|" + Banco.StringConexao("ctl_central"), Loja(1, "ctl_loja1"));
            Banco.Executa("ctl_central", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_UTILIZACFGSERVIDORESCENTRALIZADA, CSI_IPCONTROLE) VALUES (1, 1, '127.0.0.1')");
            // Leaves at least 15 seconds of the minute, so the schedule set to now is still
            // current when the controller checks it.
            while (DateTime.Now.Second > 45)
                Thread.Sleep(1000);
            Banco.Executa("ctl_loja1", "INSERT INTO TBAGENDAMENTO VALUES (7, 1, 0, '2000-01-01', @HORA, 1, 'AGENDA')", new SqlParameter("@HORA", DateTime.Now));
            Chama(Lojas, "Inicializa");
            try
            {
                Espera(() => Conta("ctl_loja1", "SELECT COUNT(*) FROM TBFILACOMUNICACAO") > 0, 20, "pedido do agendamento na fila");
                // Keeps the controller running 12 more seconds, so a repeated schedule check would
                // have time to queue twice. The assertions require exactly one request.
                Thread.Sleep(12000);
            }
            finally
            {
                Chama(Lojas, "Encerra");
                Thread.Sleep(3000);
            }
            Assert.Equal(1, Conta("ctl_loja1", "SELECT COUNT(*) FROM TBFILACOMUNICACAO"));
            Assert.Equal(1, Conta("ctl_loja1", "SELECT COUNT(*) FROM TBCONFCOMUNICACAO WHERE AGE_CODIGO = 7"));
            // The controller is also expected to store a non-empty control IP in
            // TBCFGPAINELCONTROLE.
            Assert.Equal(1, Conta("ctl_loja1", "SELECT COUNT(*) FROM TBCFGPAINELCONTROLE WHERE CPC_ENDIPCONTROLE <> ''"));
        }

        [Fact]
        public void LimpezaProcessosEBackup()
        {
            Banco.Cria("ctl_central");
            Banco.Cria("ctl_loja1");
            string pasta = Banco.PastaDados("controle", "-1|Central|" + Banco.StringConexao("ctl_central"), Loja(1, "ctl_loja1"));
            // Keep at most 2 logs. Three TBLOGAPLICACAO rows share sequence 1 below, so cleanup
            // should leave 2 of them.
            File.WriteAllText(Path.Combine(pasta, "MGV6.INI"), "GeraLogThreadsEHandles=1\nQtdeMaximaLogsParaManter=2\n");
            string pastaBackup = Path.Combine(pasta, "BACKUP");
            Banco.Executa("ctl_central", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_UTILIZACFGSERVIDORESCENTRALIZADA, CSI_IPCONTROLE) VALUES (1, 1, '127.0.0.1'); INSERT INTO TBCFGBACKUP VALUES (1, '127.0.0.1', 1, NULL, '2000-01-01 00:00', @PASTA)", new SqlParameter("@PASTA", pastaBackup));
            // Old rows for cleanup: a cancel entry from 2020, a second monitor configuration row
            // and three log rows. The assertions expect 0, 1 and 2 of them to remain.
            Banco.Executa("ctl_loja1", "INSERT INTO TBCANCELACARGA (CCA_DATA) VALUES ('2020-01-01'); " +
                "INSERT INTO TBCONFIGURACAOMONITOR (CMO_CODIGO, CMO_ATIVO, CMO_TEMPOALERTASERVICOS, CMO_INTERVALOREFRESH) VALUES (2, 0, 5, 5); INSERT INTO TBLOGAPLICACAO (LAP_DATA, CLG_SEQUENCIAL, LAP_INFO) VALUES (CURRENT_TIMESTAMP, 1, 'a'), (CURRENT_TIMESTAMP, 1, 'b'), (CURRENT_TIMESTAMP, 1, 'c')");
            InformacoesMGV.VerificaSeEModoCentral();
            // Queues two IoT messages with sequences 1 and 2. Sequence 1 is then back-dated to
            // 2020, so cleanup should remove only that one.
            for (int sequencia = 1; sequencia <= 2; sequencia++)
                Alnolor.MGV6.Negocio.IoT.ConectorIoT.Objeto.AdicionaNaFila(new Alnolor.MGV6.Comuns.TOs.IoTTO { DeviceId = "bal-1", MensagemJson = "{}" }, 1, sequencia, 1);
            Banco.Executa("ctl_loja1", "UPDATE TBMENSAGEMIOT SET MIO_DATA = '2020-01-01' WHERE MIO_SEQUENCIA = 1");
            // Prepares what a running controller would hold: reloaded ini settings, contingency
            // configuration and active threads. The last log maintenance is three hours back, and
            // a stopwatch is set for process info.
            Alnolor.MGV6.Comuns.MgvIni.VerificaSePrecisaRecarregar();
            Chama(Lojas, "CarregaCfgContingencia");
            Campo("threadsAtivas", true);
            Campo("FLastManutencaoLog", DateTime.Now.AddHours(-3));
            Campo("swRegistraInfoProcess", new Stopwatch());
            string cargaRemota = Path.Combine(pasta, "CARGAREMOTA");
            // Copies the system sleep binary under the name CARGAREMOTA and runs it for 30
            // seconds. A process with that name exists while the three methods run.
            File.Copy("/bin/sleep", cargaRemota);
            using (Process processo = Process.Start(cargaRemota, "30"))
            {
                try
                {
                    Chama(Lojas, "LimpezaAutomaticaDeTabelas");
                    Chama(Lojas, "VerificaInicioBackup");
                    Chama(Lojas, "RegistraInfoProcess");
                }
                finally
                {
                    // Reset before the kill, so the shared controller is not left marked active
                    // for later tests.
                    Campo("threadsAtivas", false);
                    processo.Kill();
                }
            }
            Assert.Equal(1, Conta("ctl_loja1", "SELECT COUNT(*) FROM TBMENSAGEMIOT"));
            Assert.Equal(0, Conta("ctl_loja1", "SELECT COUNT(*) FROM TBCANCELACARGA"));
            Assert.Equal(1, Conta("ctl_loja1", "SELECT COUNT(*) FROM TBCONFIGURACAOMONITOR"));
            Assert.Equal(2, Conta("ctl_loja1", "SELECT COUNT(*) FROM TBLOGAPLICACAO"));
            // Takes the first two underscore-separated parts of each backup file name, so
            // ctl_loja1_<rest>.bak gives ctl_loja1. Exactly one file per database is expected.
            Assert.Equal(new[] { "ctl_central", "ctl_loja1" }, Directory.GetFiles(pastaBackup, "*.bak").Select(f => Path.GetFileName(f).Split('_')[0] + "_" + Path.GetFileName(f).Split('_')[1]).OrderBy(f => f));
            Assert.Equal(1, Conta("ctl_central", "SELECT COUNT(*) FROM TBCFGBACKUP WHERE CBK_DATAULTIMOBKP IS NOT NULL"));
            Assert.Contains("[ProcessoWindows]", File.ReadAllText(Path.Combine(pasta, "LOG.TXT")));
        }
    }
}
