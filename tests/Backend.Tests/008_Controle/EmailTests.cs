using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alnolor.Componentes.Mail;
using Alnolor.MGV6.Comunicacao.Balancas;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;
using Microsoft.Win32;
using Xunit;
using static Backend.Tests.Part008.ServicoControle;

namespace Backend.Tests.Part008
{
    /// <summary>
    /// Controle de validade, envio da fila de e-mails e e-mails de alerta do srvControle, com um servidor SMTP de teste.
    /// </summary>
    [Collection("Registro")]
    public class EmailTests
    {
        /// <summary>
        /// Reaches the private instance fields and methods of LojaController that the alert test
        /// sets and calls.
        /// </summary>
        private const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// An accepting ServidorSmtp listens on PortaSmtp. PortaRecusa gets a server built with
        /// true in the queue test, and has no listener at all in the scale-refusal test.
        /// </summary>
        private const int PortaSmtp = 2531;
        private const int PortaRecusa = 2532;

        /// <summary>
        /// Resolved by name from the service assembly. Assembly.GetType returns null for an unknown
        /// name, so a rename would make RodaServico throw NullReferenceException.
        /// </summary>
        private static readonly Type TipoLojas = typeof(Controle.srvControle).Assembly.GetType("Controle.Controller.LojasController");

        public EmailTests()
        {
            // Tests later read LOG.TXT from the data folder, so the logger file name must match.
            Alnolor.Componentes.Logger.Logger.ArquivoLog = "LOG.TXT";
        }

        private static int Conta(string banco, string sql)
        {
            // Banco.Executa returns the scalar of the query, and Convert.ToInt32 turns the
            // COUNT(*) result into an int.
            return Convert.ToInt32(Banco.Executa(banco, sql));
        }

        private static void ContaEmail(int codigo, int porta, string destinatario)
        {
            // CEM_CODIGO is the account number that CAP_EMAIL_* settings and
            // TBCONFIGURACAOEMAILALERTA refer to. The recipient may hold several addresses
            // separated by "; ", as the expiry test shows.
            Banco.Executa("i7_loja1", "INSERT INTO TBCONTAEMAIL (CEM_CODIGO, CEM_SERVIDOR, CEM_PORTA, CEM_REMETENTE, CEM_DESTINATARIO) VALUES (@CODIGO, '127.0.0.1', @PORTA, 'mgv6@loja.test', @DESTINATARIO)",
                new SqlParameter("@CODIGO", codigo), new SqlParameter("@PORTA", porta), new SqlParameter("@DESTINATARIO", destinatario));
        }

        /// <summary>Central com o controle em 127.0.0.1 e a loja 1; devolve a pasta de dados.</summary>
        private static string PreparaLoja(string sqlCentral = "")
        {
            Banco.Cria("i7_central");
            Banco.Cria("i7_loja1");
            // Each entry is code|name|connection string; the name "Loja Um" is what the expiry
            // e-mail shows as " 01 - Loja Um".
            string pasta = Banco.PastaDados("controle-email", "-1|Central|" + Banco.StringConexao("i7_central"), "1|Loja Um|" + Banco.StringConexao("i7_loja1"));
            // sqlCentral is appended after the semicolon, so it runs in the same batch; the empty
            // default adds nothing.
            Banco.Executa("i7_central", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_UTILIZACFGSERVIDORESCENTRALIZADA, CSI_IPCONTROLE) VALUES (1, 1, '127.0.0.1');" + sqlCentral);
            Banco.Executa("i7_loja1", "UPDATE TBCONFIGURACAOAPLICACAO SET CAP_TEMPOVERIFICACARGAAUTOMATICA = 30");
            return pasta;
        }

        private static void RodaServico(Func<bool> pronto, int segundos)
        {
            // Instancia is static, so it is read with a null target.
            object lojas = TipoLojas.GetProperty("Instancia").GetValue(null);
            // Encerra sits in finally, so the service is stopped even when the predicate throws.
            TipoLojas.GetMethod("Inicializa").Invoke(lojas, null);
            try
            {
                // Checks pronto every 500 ms until it is true or the deadline passes; 60 s allows
                // about 120 checks. A timeout does not fail here, so the asserts that follow
                // decide.
                for (DateTime limite = DateTime.Now.AddSeconds(segundos); DateTime.Now < limite && !pronto(); Thread.Sleep(500))
                {
                }
            }
            finally
            {
                TipoLojas.GetMethod("Encerra").Invoke(lojas, null);
                // Waits 3 s after Encerra before the caller's asserts read the database and log.
                Thread.Sleep(3000);
            }
        }

        [Fact]
        public void ValidadeAvisaSupervisorEClientes()
        {
            // Prefix reused by three inserts, each completed with its own values and separator.
            string transacao = "INSERT INTO TBTRANSACAOBALANCA (TRA_BALANCA, TRA_ITEM, TRA_DESCRITIVO, TRA_SEQUENCIAL, TRA_DATA, TRA_VALIDADE) VALUES ";
            PreparaLoja();
            ContaEmail(1, PortaSmtp, "supervisor@loja.test");
            ContaEmail(2, PortaSmtp, "cliente1@loja.test; cliente2@loja.test");
            // Item 101 expired a day ago on scale 3, item 102 expires in 12 hours on scale 4, and
            // item 103 in 5 days on scale 4. The test expects 101 only in the supervisor mail
            // (account 1), 102 only in the customer mail (account 2), and 103 in neither.
            Banco.Executa("i7_loja1", "UPDATE TBCONFIGURACAOAPLICACAO SET CAP_INTERVALO_VALIDADE = 30, CAP_ENVIA_EMAIL_VENCIDO_SUPERVISOR = 1, CAP_EMAIL_VENCIDO_SUPERVISOR = 1, CAP_AVISA_VENCIMENTO_EMAIL = 1, CAP_EMAIL_AVISO_VENCIDO = 2;" +
                "INSERT INTO TBDEPARTAMENTO VALUES (3, 'Acougue'); INSERT INTO TBSUPERVISAOITENS (ITN_CODIGO, ITN_DESCRITIVO, DEP_CODIGO) VALUES (101, 'PICANHA', 3);" +
                transacao + "(3, 101, 'PICANHA VENCIDA', 11, CURRENT_TIMESTAMP, @VENCIDA);" + transacao + "(4, 102, 'QUEIJO AMANHA', 12, CURRENT_TIMESTAMP, @AMANHA);" +
                transacao + "(4, 103, 'PRESUNTO SEMANA', 13, CURRENT_TIMESTAMP, @SEMANA)",
                new SqlParameter("@VENCIDA", DateTime.Now.AddDays(-1)), new SqlParameter("@AMANHA", DateTime.Now.AddHours(12)), new SqlParameter("@SEMANA", DateTime.Now.AddDays(5)));
            // Turned back off in the finally below, so later tests do not run with expiry checking
            // on.
            FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.VerificaValidade);
            using (ServidorSmtp smtp = new ServidorSmtp(PortaSmtp))
            {
                try
                {
                    // Polling stops once the SMTP server holds two messages, or after 60 s.
                    RodaServico(() => smtp.Espera(2, 0).Count >= 2, 60);
                }
                finally
                {
                    FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.VerificaValidade, false);
                }
                List<ServidorSmtp.Email> emails = smtp.Espera(2, 0);
                Assert.Equal(2, emails.Count);
                ServidorSmtp.Email supervisor = emails.Single(e => e.Para.Contains("supervisor@loja.test"));
                Assert.Contains(" 01 - Loja Um", supervisor.Decodificado);
                // The row pads values from the inserts: item 101 becomes 00101, sequence 11
                // becomes 0000011, and scale 3 becomes 03, followed by department 3 - Acougue.
                Assert.Contains("00101 - PICANHA VENCIDA</td><td>0000011</td><td>03</td><td>3 - Acougue</td>", supervisor.Decodificado);
                Assert.DoesNotContain("QUEIJO", supervisor.Decodificado);
                ServidorSmtp.Email clientes = emails.Single(e => e.Para.Contains("cliente1@loja.test"));
                // Both addresses of account 2 go on a single message rather than two.
                Assert.Contains("cliente2@loja.test", clientes.Para);
                Assert.Contains("00102 - QUEIJO AMANHA", clientes.Decodificado);
                Assert.DoesNotContain("PRESUNTO", clientes.Decodificado);
                Assert.DoesNotContain("PICANHA", clientes.Decodificado);
            }
            // Only the expired item 101 is marked both expired and e-mailed.
            Assert.Equal(1, Conta("i7_loja1", "SELECT COUNT(*) FROM TBTRANSACAOBALANCA WHERE TRA_VENCIDA = 1 AND TRA_EMAIL_ENVIADO = 1 AND TRA_ITEM = 101"));
            // Nothing is left unsent in the mail queue after the run.
            Assert.Equal(0, Conta("i7_loja1", "SELECT COUNT(*) FROM TBFILAEMAIL WHERE FEM_ENVIADO = 0"));
        }

        [Fact]
        public void FilaEnviadaERecusaFicaNaFila()
        {
            // The folder is kept to read LOG.TXT, where the refused send is logged.
            string pasta = PreparaLoja();
            Action<int, string, string> poeNaFila = (porta, destinatario, assunto) => Banco.Executa("i7_loja1", "INSERT INTO TBFILAEMAIL (FEM_DATA, FEM_ENVIADO, FEM_SERVIDOR, FEM_PORTA, FEM_USUARIO, FEM_SENHA, FEM_DOMINIO, FEM_AUTENTICACAO, FEM_SSL, FEM_CREDENCIAIS, FEM_REMETENTE, FEM_DESTINATARIO, FEM_NOTIFICAENTREGA, FEM_ASSUNTO, FEM_CORPO) VALUES " +
                "(CURRENT_TIMESTAMP, 0, '127.0.0.1', @PORTA, 'u', 's', '', 1, 0, 0, 'mgv6@loja.test', @DESTINATARIO, 0, @ASSUNTO, @CORPO)",
                new SqlParameter("@PORTA", porta), new SqlParameter("@DESTINATARIO", destinatario), new SqlParameter("@ASSUNTO", assunto), new SqlParameter("@CORPO", "<b>corpo " + assunto + "</b>"));
            poeNaFila(PortaRecusa, "recusado@loja.test", "RECUSADO");
            poeNaFila(PortaSmtp, "gerente@loja.test", "ACEITO");
            using (ServidorSmtp smtp = new ServidorSmtp(PortaSmtp))
            using (ServidorSmtp recusa = new ServidorSmtp(PortaRecusa, true))
            {
                // Waits up to 40 s for both outcomes: the accepted message captured and the
                // refusal written to the log.
                RodaServico(() => smtp.Espera(1, 0).Count >= 1 && File.ReadAllText(Path.Combine(pasta, "LOG.TXT")).Contains("não enviado"), 40);
                ServidorSmtp.Email email = smtp.Espera(1, 0).Single();
                Assert.Equal(new[] { "gerente@loja.test" }, email.Para);
                Assert.Contains("Subject: ACEITO", email.Texto);
                // The raw message must declare text/html, and the decoded body must keep the
                // markup.
                Assert.Contains("text/html", email.Texto);
                Assert.Contains("<b>corpo ACEITO</b>", email.Decodificado);
            }
            // The refused row stays at FEM_ENVIADO = 0 while the accepted one is set to 1.
            Assert.Equal(1, Conta("i7_loja1", "SELECT COUNT(*) FROM TBFILAEMAIL WHERE FEM_ENVIADO = 0 AND FEM_ASSUNTO = 'RECUSADO'"));
            Assert.Equal(1, Conta("i7_loja1", "SELECT COUNT(*) FROM TBFILAEMAIL WHERE FEM_ENVIADO = 1 AND FEM_ASSUNTO = 'ACEITO'"));
            Assert.Contains("da loja 1 não enviado", File.ReadAllText(Path.Combine(pasta, "LOG.TXT")));
        }

        [Fact]
        public void AlertasDeComunicacaoCapturaZeroESobrecarga()
        {
            string alerta = "INSERT INTO TBCONFIGURACAOEMAILALERTA (CEA_CODIGO, CEA_TIPOCOMUNICACAO, CEA_TIPOEMAILALERTA, CEM_CODIGO, CEA_ASSUNTO, CEA_MENSAGEM, CEA_CARGAMANUAL, CEA_ZONACRITICACAPTURAZERO) VALUES ";
            PreparaLoja();
            ContaEmail(1, PortaSmtp, "tecnico@loja.test");
            // Row 1 covers communication with only critical alerts on manual loads. Row 2 covers
            // tolerance and installation with error or critical alerts and a capture-zero zone of
            // 0.5. Both use mail account 1.
            Banco.Executa("i7_loja1", alerta + "(1, @COMUNICACAO, @CRITICO, 1, 'Falha de carga', 'Carga com falha', 1, NULL);" + alerta + "(2, @TOLERANCIA, @ERROOUCRITICO, 1, 'Alerta de balanca', 'Balanca {0}: {1}', 0, 0.5)",
                new SqlParameter("@COMUNICACAO", (object)(int)EnumTipoEmailComunicao.Comunicacao), new SqlParameter("@CRITICO", (int)TipoEmailEnum.ConfComunicacaoSomenteComAlertaCritico),
                new SqlParameter("@TOLERANCIA", (int)EnumTipoEmailComunicao.ToleranciaEInstalacao), new SqlParameter("@ERROOUCRITICO", (int)TipoEmailEnum.ComunicacaoEInstalacaoComAlertaErroOuCritico));
            Type tipo = typeof(Controle.srvControle).Assembly.GetType("Controle.Controller.LojaController");
            // Builds the worker through its non-public constructor without starting the service;
            // only the fields set below are filled.
            object loja = Activator.CreateInstance(tipo, true);
            tipo.GetField("_CodigoLoja", Privado).SetValue(loja, "1");
            // Code 77 is later expected in the communication e-mail body as "77<br>".
            ConfiguracaoComunicacaoTO carga = new ConfiguracaoComunicacaoTO { Codigo = "77", Data = DateTime.Now, Programa = "MGV6", Solicitante = "teste", Tipo = TipoConfiguracaoComunicacaoEnum.CargaManual };
            tipo.GetField("cfgComunicacao", Privado).SetValue(loja, carga);
            List<BalancaPrix> resultado = (List<BalancaPrix>)tipo.GetField("resultadoBalancasPrix", Privado).GetValue(loja);
            // Three results: 1041 with a socket problem, 1042 with a DLL problem, and 1043
            // synchronized. Only 1041 is expected in the critical-only mail.
            resultado.Add(new BalancaPrix { Codigo = 1041, EstadoBalanca = EstadoComunicacaoBalancaEnum.ProblemaComunicacaoPrix });
            resultado.Add(new BalancaPrix { Codigo = 1042, EstadoBalanca = EstadoComunicacaoBalancaEnum.ProblemaComunicacaoDll });
            resultado.Add(new BalancaPrix { Codigo = 1043, EstadoBalanca = EstadoComunicacaoBalancaEnum.Sincronizada });
            Action<string, object[]> chama = (metodo, argumentos) => tipo.GetMethod(metodo, Privado).Invoke(loja, argumentos);

            // Called with true, nothing is queued; the same call with false queues the
            // communication alert.
            chama("VerificaSeEnviaEMail", new object[] { true, carga });
            Assert.Equal(0, Conta("i7_loja1", "SELECT COUNT(*) FROM TBFILAEMAIL"));
            chama("VerificaSeEnviaEMail", new object[] { false, carga });
            // Scale 8 with 0.4 queues nothing and scale 9 with -0.6 queues one, giving 1 + 1 + 1 =
            // 3 rows. The body for scale 9 is expected to show 0.5 rather than -0.6.
            chama("VerificaSeEnviaEMailTolerancia", new object[] { 8, 0.4m });
            chama("VerificaSeEnviaEMailTolerancia", new object[] { 9, -0.6m });
            chama("VerificaSeEnviaEMailSobrecarga", new object[] { 12, 16.5m });
            Assert.Equal(3, Conta("i7_loja1", "SELECT COUNT(*) FROM TBFILAEMAIL WHERE FEM_ENVIADO = 0"));

            using (ServidorSmtp smtp = new ServidorSmtp(PortaSmtp))
            {
                // Sends store 1's queue directly, without the service, while the SMTP server
                // listens.
                new MailController { IsBodyHtml = true }.AvaliaPedidosEMail(1);
                List<ServidorSmtp.Email> emails = smtp.Espera(3, 10);
                Assert.Equal(3, emails.Count);
                Assert.All(emails, e => Assert.Equal(new[] { "tecnico@loja.test" }, e.Para));
                string comunicacao = emails.Single(e => e.Texto.Contains("Subject: Falha de carga")).Decodificado;
                Assert.Contains("Carga com falha<br>", comunicacao);
                Assert.Contains("Balança 1041: falha de comunicação (socket)<br>", comunicacao);
                Assert.DoesNotContain("1042", comunicacao);
                Assert.Contains("77<br>", comunicacao);
                List<string> balancas = emails.Where(e => e.Texto.Contains("Subject: Alerta de balanca")).Select(e => e.Decodificado).ToList();
                Assert.Equal(2, balancas.Count);
                // The expected text uses the decimal's current-culture ToString, so it follows the
                // culture the test runs under.
                Assert.Contains(balancas, b => b.Contains("Balanca 9: " + 0.5m));
                Assert.Contains(balancas, b => b.Contains("Balanca 12: " + 16.5m));
            }
        }

        /// <summary>Uma carga para uma balança que recusa a conexão: o e-mail de alerta da comunicação nomeia a balança (falha de socket).</summary>
        [Fact]
        public void AlertaNomeiaBalancaQueRecusaConexao()
        {
            PreparaLoja();
            ContaEmail(1, PortaSmtp, "tecnico@loja.test");
            // Scale 3 points at PortaRecusa, where nothing listens in this test, so its connection
            // is refused.
            Banco.Executa("i7_loja1", "INSERT INTO TBCONFIGURACAOEMAILALERTA (CEA_CODIGO, CEA_TIPOCOMUNICACAO, CEA_TIPOEMAILALERTA, CEM_CODIGO, CEA_ASSUNTO, CEA_MENSAGEM, CEA_CARGAMANUAL) VALUES (1, @COMUNICACAO, @TIPO, 1, 'Falha de carga', 'Carga', 1); " +
                "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_PORTA) VALUES (3, '127.0.0.1', @PORTA)",
                new SqlParameter("@COMUNICACAO", (object)(int)EnumTipoEmailComunicao.Comunicacao), new SqlParameter("@TIPO", (int)TipoEmailEnum.ConfComunicacaoComAlertaErroOuCritico), new SqlParameter("@PORTA", PortaRecusa));
            ConfiguracaoComunicacaoTO carga = new ConfiguracaoComunicacaoTO { Tipo = TipoConfiguracaoComunicacaoEnum.CargaManual, Programa = "MGV6", Balancas = new List<int> { 3 } };
            carga.ListaOpcoesComunicacao[TipoDadoEnum.Itens] = OpcoesComunicacaoEnum.Full;
            // Queues the manual item load; ExecutaFila then runs it through a worker built by
            // Loja(1).
            using (ConfiguracaoComunicacaoNegocio pedidos = new ConfiguracaoComunicacaoNegocio(1))
                pedidos.ProcessaPedidoComunicacao(carga, false, 0, 0);
            ExecutaFila(Loja(1));
            // The scalar holds only the first row's body.
            Assert.Contains("Balança 3: falha de comunicação (socket)<br>", Convert.ToString(Banco.Executa("i7_loja1", "SELECT FEM_CORPO FROM TBFILAEMAIL")));
        }

        [Fact]
        public void ServicoParadoGeraAlerta()
        {
            // Activates the monitor configuration in the central database.
            string pasta = PreparaLoja("UPDATE TBCONFIGURACAOMONITOR SET CMO_ATIVO = 1");
            // Picks the first of the three services whose process is not running; "srvControle" is
            // checked as "Controle.EXE". First throws if all three are running.
            string servico = new[] { "srvControle", "srvCargaRemota", "srvGerenciadorWeb" }.First(s => !Funcoes.VerificaSeProcessoEstaRodando(s.Substring(3) + ".EXE", false));
            // The key is removed in finally; DeleteSubKeyTree with false ignores a key that is
            // already gone.
            string chave = @"SYSTEM\CurrentControlSet\Services\" + servico, log = Path.Combine(pasta, "LOG.TXT");
            Func<bool> alertou = () => File.Exists(log) && File.ReadAllLines(log).Any(l => l.Contains("[AlertaGerenciador]") && l.Contains("Serviço " + servico + " parado"));
            Registry.LocalMachine.CreateSubKey(chave).Close();
            try
            {
                RodaServico(alertou, 30);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(chave, false);
            }
            // Rechecked here because RodaServico returns silently on timeout.
            Assert.True(alertou(), "alerta do serviço parado");
        }
    }
}
