/*
 * Drives whole scale-communication scenarios against the i6_loja1 database. Each test builds the
 * store with CriaLoja and queues request '501' with PoeNaFila, or sets up a schedule. It then
 * starts a stub scale process on a TCP port and runs the queue through the object from Loja(1).
 * Finally it checks what the stub recorded in balanca_<port>.txt and what the service wrote to the
 * database and the data folder. The queue row must exist before ExecutaFila runs. The scale
 * process is killed in a finally block, so a failed step does not leave it holding the port. Two
 * tests instead start the whole service with Inicializa, stop it with Encerra, and wait on the log
 * file or the queue state.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Alnolor.MGV6.Comuns.Enums;
using Xunit;
using static Backend.Tests.Programa;
using static Backend.Tests.Part008.ServicoControle;

namespace Backend.Tests.Part008
{
    /// <summary>
    /// Cargas do srvControle para balanças do stand-in stubs/Balanca, pelo LojaController que o serviço inicia.
    /// </summary>
    [Collection("Registro")]
    public class ComunicacaoBalancasTests
    {

        public ComunicacaoBalancasTests()
        {
            // Set before any service code runs, so log output goes to LOG.TXT.
            // ModoCentralApontaIpsRepetidos polls that file in the data folder and depends on this
            // name.
            Alnolor.Componentes.Logger.Logger.ArquivoLog = "LOG.TXT";
        }

        /// <summary>
        /// Runs a scalar query on i6_loja1 and converts the value to int. Any single numeric column
        /// works, such as BAL_NUMEROCARGABALANCA or FCO_ESTADO, not only COUNT(*).
        /// </summary>
        private static int Conta(string sql)
        {
            return Convert.ToInt32(Banco.Executa("i6_loja1", sql));
        }

        /// <summary>Põe na fila o pedido 501 para a balança 1 com as opções dadas (tipo de dado, opção).</summary>
        private static void PoeNaFila(int tipoConfiguracao, string opcoes)
        {
            // Writes every row a request needs in one batch: the TBCONFCOMUNICACAO header '501',
            // the option rows, the link to scale 1 and a queue row with FCO_ESTADO 0. Executa
            // later requires that row to leave states 0 and 8. The opcoes text is concatenated
            // into the SQL, so it must be a complete VALUES list such as "('501', 1, 2)". Only the
            // data type goes through a parameter.
            Banco.Executa("i6_loja1", "INSERT INTO TBCONFCOMUNICACAO (CFC_CODIGO, CFC_DATA, CFC_TIPO, CFC_PROGRAMA, CFC_SOLICITANTE, CFC_SIMULTANEIDADE, AGE_CODIGO, BAL_CODIGO) VALUES ('501', CURRENT_TIMESTAMP, @tipo, 'TESTE', 'TESTE', 0, 0, 0); " +
                "INSERT INTO TBOPCOESCOMUNICACAO VALUES " + opcoes + "; INSERT INTO TBCONFCOMUNICACAOBALANCA (CFC_CODIGO, BAL_CODIGO) VALUES ('501', 1); " +
                "INSERT INTO TBFILACOMUNICACAO (CFC_CODIGO, FCO_DATA, FCO_ESTADO) VALUES ('501', CURRENT_TIMESTAMP, 0)", new SqlParameter("@tipo", tipoConfiguracao));
        }

        /// <summary>Com a balança TCP na porta dada, chama o método do worker da loja 1 e roda a fila que ele deixou.</summary>
        private static void ChamaComBalanca(int porta, string pasta, string metodo)
        {
            // Disposed by using and killed in finally, so the port is freed even when the called
            // method or the queue run throws.
            using (Process balanca = IniciaBalanca(porta, pasta))
            {
                try
                {
                    object loja = Loja(1);
                    // Invokes the named method on the store object, for example
                    // VerificaEstadoBalancas or VerificaAgendamentos. The scale is still listening
                    // when ExecutaFila then runs whatever that call put in the queue.
                    ChamaEm(loja, metodo);
                    ExecutaFila(loja);
                }
                finally
                {
                    balanca.Kill();
                }
            }
        }

        /// <summary>Roda a fila como o worker da loja 1 depois da verificação de ativação.</summary>
        private static void Executa(string oQue)
        {
            ExecutaFila(Loja(1));
            // Any row still in state 0 or 8 counts as unprocessed. oQue becomes the failure
            // message and names the step that left the queue behind.
            Assert.True(Conta("SELECT COUNT(*) FROM TBFILACOMUNICACAO WHERE FCO_ESTADO IN (0, 8)") == 0, oQue);
        }

        /// <summary>Loja 1 com a balança TCP 1 na porta dada e quatro itens associados a ela.</summary>
        private static string CriaLoja(int porta)
        {
            // Creates the store database, then a data folder whose store list holds one
            // pipe-separated entry: code 1, the name "Loja 1" and the connection string.
            Banco.Cria("i6_loja1");
            string pasta = Banco.PastaDados("i6_cargas", "1|Loja 1|" + Banco.StringConexao("i6_loja1"));
            Banco.Executa("i6_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_PORTA) VALUES (1, '127.0.0.1', @porta); " +
                "INSERT INTO TBSUPERVISAOITENS (ITN_CODIGO, ITN_DESCRITIVO, ITN_PRECO, DEP_CODIGO) VALUES (10, 'PAO FRANCES', 12.90, 1), (11, 'QUEIJO', 45.50, 2), (12, 'PRESUNTO', 39.90, 2), (13, 'MORTADELA', 19.90, 2); " +
                "INSERT INTO TBSUPERVISAOITEMBALANCA (BAL_CODIGO, ITN_CODIGO) VALUES (1, 10), (1, 11), (1, 12), (1, 13)", new SqlParameter("@porta", porta));
            return pasta;
        }

        private static string Recebido(string pasta, int porta)
        {
            // The stub records every load it receives in balanca_<port>.txt in the data folder.
            // When two loads reach the same port, both are in the file, as the split in the
            // changed-items test shows.
            return File.ReadAllText(Path.Combine(pasta, "balanca_" + porta + ".txt"));
        }

        [Fact]
        public void CargaCompletaChegaNaBalanca()
        {
            string pasta = CriaLoja(47101);
            // Adds extra entities linked to scale 1: glaze percentage 5, nutrition record 7 and
            // extra field 3. This makes the full load carry more than items; each appears as its
            // own record in the transcript below.
            Banco.Executa("i6_loja1", "INSERT INTO TBPERCENTUALGLACIAMENTO VALUES (1, 5); " +
                "INSERT INTO TBSUPERVISAOINFONUTRI VALUES (7, 'PAO', '50 g', 135); INSERT INTO TBSUPERVISAOBALIN (BAL_CODIGO, IN_CODIGO) VALUES (1, 7); " +
                "INSERT INTO TBCAMPOEXTRA1 VALUES (3, 'CONTEM GLUTEN'); INSERT INTO TBSUPERVISAOBALCE1 (BAL_CODIGO, CE1_CODIGO) VALUES (1, 3)");
            PoeNaFila(1, "('501', 1, 1), ('501', 2, 1), ('501', 10, 1)");
            using (Process balanca = IniciaBalanca(47101, pasta))
            {
                try
                {
                    // Runs the queue while the scale process is listening. Executa fails if the
                    // request stays pending.
                    Executa("carga na fila executada");
                }
                finally
                {
                    balanca.Kill();
                }
            }
            string recebido = Recebido(pasta, 47101);
            Assert.Contains("ItemTO|Preco=12.90;CodDepartamento=1;Descricao=PAO FRANCES", recebido);
            Assert.Contains("Descricao=MORTADELA", recebido);
            Assert.Contains("PercentualGlaciamentoTO|Percentual=5", recebido);
            Assert.Contains("InformacaoNutricionalTO|Descricao=PAO;Porcao=50 g;ValorEnergetico=135.00;ValorDiario=7", recebido);
            Assert.Contains("CampoExtraTO|Texto=CONTEM GLUTEN", recebido);
            // After a successful load, the queue row reaches state 10 and the scale row state 20
            // with progress 100. The scale's load counter becomes 1 and a transmission-rate row
            // with a positive byte count is stored.
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBFILACOMUNICACAO WHERE FCO_ESTADO = 10"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBCONFCOMUNICACAOBALANCA WHERE CCB_ESTADO = 20 AND CCB_PROGRESSO = 100"));
            Assert.Equal(1, Conta("SELECT BAL_NUMEROCARGABALANCA FROM TBBALANCA"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBTAXATRANSMISSAOBALANCA WHERE TTB_BYTES > 0"));
            // TXTRES.TXT in the data folder must hold at least one line starting with "S;01;".
            Assert.Contains(File.ReadAllLines(Path.Combine(pasta, "TXTRES.TXT")), l => l.StartsWith("S;01;"));
            // Four messages are expected, one per pattern: terminal, scale address, scale data
            // with the version the stub reports, and inventory. Each is tagged with store 1.
            Assert.Equal(4, Conta("SELECT COUNT(*) FROM TBAUTOMANAGERMESSAGE WHERE AMM_TEXTO LIKE '%;1;TERMINAL;%' OR AMM_TEXTO LIKE '%;1;BALANCA;1;127.0.0.1' OR AMM_TEXTO LIKE '%;1;DADOSBALANCA;1;PRIX STAND-IN 1.0;1;%' OR AMM_TEXTO LIKE '%;1;INVENTARIO;1'"));
        }
    
        /// <summary>
        /// Carga de alterados: com 1 de 4 itens de preço alterado vão só os alterados; com 2 de 4, a carga vira completa.
        /// </summary>
        [Fact]
        public void CargaDeAlteradosViraCompletaComMetadeAlterada()
        {
            string pasta = CriaLoja(47102);
            // ITB_ESTADO 3 on item 11 makes it the only changed item of the four. The request with
            // option value 2 must then send just that item.
            Banco.Executa("i6_loja1", "UPDATE TBSUPERVISAOITEMBALANCA SET ITB_ESTADO = 3 WHERE ITN_CODIGO = 11");
            PoeNaFila(1, "('501', 1, 2)");
            using (Process balanca = IniciaBalanca(47102, pasta))
            {
                try
                {
                    Executa("carga de alterados executada");
                    // The whole transcript of the first load must match exactly: header with load
                    // number 1, the price list holding only item 11, and the end marker. Any other
                    // item here means more than the changed items went.
                    Assert.Equal("CARGA|1\nLISTA|PrecosItensBalanca\nItemTO|Preco=45.50;CodDepartamento=2;Descricao=QUEIJO;PrecoPromocional=0.00;Codigo=11\nFIM 1\n", Recebido(pasta, 47102));
                    // Renames the finished request to '500' in all three tables so a new '501' can
                    // be queued on its own. Item 12 gets ITB_ESTADO 2, so by the summary's count
                    // two of four items are now changed.
                    Banco.Executa("i6_loja1", "UPDATE TBSUPERVISAOITEMBALANCA SET ITB_ESTADO = 2 WHERE ITN_CODIGO = 12; UPDATE TBCONFCOMUNICACAO SET CFC_CODIGO = '500'; UPDATE TBOPCOESCOMUNICACAO SET CFC_CODIGO = '500'; UPDATE TBCONFCOMUNICACAOBALANCA SET CFC_CODIGO = '500'");
                    PoeNaFila(1, "('501', 1, 2)");
                    Executa("carga de alterados que vira completa executada");
                }
                finally
                {
                    balanca.Kill();
                }
            }
            // Splits on the first load's end marker. Element 1 is the text the scale received in
            // the second run.
            string segunda = Recebido(pasta, 47102).Split(new[] { "FIM 1\n" }, StringSplitOptions.None)[1];
            // A full load uses the ItensBalanca list and carries unchanged items such as
            // MORTADELA. The price-only list must not appear in it.
            Assert.Contains("LISTA|ItensBalanca", segunda);
            Assert.Contains("Descricao=MORTADELA", segunda);
            Assert.DoesNotContain("PrecosItensBalanca", segunda);
        }
    
        /// <summary>
        /// A consulta periódica de estado põe um pedido sem dados na fila; a balança informa versão, carga,
        /// etiquetas e sobrecarga, que ficam no banco.
        /// </summary>
        [Fact]
        public void ConsultaDeEstadoGuardaEstadoERelatorios()
        {
            string pasta = CriaLoja(47103);
            // Switches the monitor row on with a 60-second alert time before the status check is
            // called.
            Banco.Executa("i6_loja1", "UPDATE TBCONFIGURACAOMONITOR SET CMO_ATIVO = 1, CMO_TEMPOALERTASERVICOS = 60");
            // The stub sends these report lines to the service: overload 31.5 and 12 printed
            // labels. The assertions expect them in TBSOBRECARGA, TBETQSIMPRESSAS and
            // BAL_NUMERO_ETIQUETA_IMPRESSA.
            File.WriteAllLines(Path.Combine(pasta, "balanca_47103.relatorios"), new[] { "SOBRECARGA|31.5", "ETIQUETAS|12" });
            ChamaComBalanca(47103, pasta, "VerificaEstadoBalancas");
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBBALANCA WHERE BAL_VERSAO = 'PRIX STAND-IN 1.0' AND BAL_NUMERO_ETIQUETA_IMPRESSA = 12"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBSOBRECARGA WHERE BAL_CODIGO = 1 AND SOB_PESO = 31.5"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBETQSIMPRESSAS WHERE BAL_CODIGO = 1 AND ETI_VALOR = 12"));
            // A status request carries no data, so the stub writes no transcript at all.
            Assert.False(File.Exists(Path.Combine(pasta, "balanca_47103.txt")));
        }
    
        /// <summary>
        /// Balança FTP: a carga completa vira arquivos na pasta da balança, com o número da carga em NCARGA.TXT; as vendas
        /// que a balança deixou na pasta entram no banco.
        /// </summary>
        [Fact]
        public void CargaDeBalancaFtpViraArquivos()
        {
            string pasta = CriaLoja(47104);
            // Scale 2 has BAL_MEIOCOMUNICACAO 2 and no IP. Its output is expected as files in
            // FTP/002, the folder named after scale 2.
            Banco.Executa("i6_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_MEIOCOMUNICACAO) VALUES (2, 2); INSERT INTO TBSUPERVISAOITEMBALANCA (BAL_CODIGO, ITN_CODIGO) VALUES (2, 10)");
            PoeNaFila(1, "('501', 1, 1)");
            // Moves the request from scale 1 to scale 2, so only the file-based scale is loaded.
            // No TCP process is started in this test.
            Banco.Executa("i6_loja1", "UPDATE TBCONFCOMUNICACAOBALANCA SET BAL_CODIGO = 2");
            string pastaFtp = Path.Combine(pasta, "FTP", "002");
            Directory.CreateDirectory(pastaFtp);
            // A sales file already in the scale folder. Its fourth field, 6.60, is the total
            // asserted in TBTRANSACAOBALANCA, and it matches 0.512 × 12.90 ≈ 6.60.
            File.WriteAllText(Path.Combine(pastaFtp, "TRANSACOES.TXT"), "10|0.512|12.90|6.60|13/12/2026 10:15:00\n");
            Executa("carga FTP executada");
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBTRANSACAOBALANCA WHERE TRA_BALANCA = 2 AND TRA_ITEM = 10 AND TRA_TOTAL = 6.60"));
            // One line per item linked to scale 2. Only item 10 is linked, so the file holds
            // exactly one line.
            Assert.Equal(new[] { "10|1|12.90|0.00|PAO FRANCES" }, File.ReadAllLines(Path.Combine(pastaFtp, "ITENS.TXT")));
            // The load number is written as four digits, so the first load gives "0001".
            Assert.Equal("0001", File.ReadAllText(Path.Combine(pastaFtp, "NCARGA.TXT")).Trim());
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBCONFCOMUNICACAOBALANCA WHERE CCB_ESTADO = 20"));
        }
    
        /// <summary>No modo central, o serviço registra no log o endereço usado por balanças de mais de uma loja.</summary>
        [Fact]
        public void ModoCentralApontaIpsRepetidos()
        {
            // Central mode needs three databases: the central one, listed with store code -1, and
            // stores 1 and 2, all entered in the data folder's store list.
            Banco.Cria("i6_central");
            Banco.Cria("i6_loja1");
            Banco.Cria("i6_loja2");
            string pasta = Banco.PastaDados("i6_ips", "-1|Central|" + Banco.StringConexao("i6_central"), "1|Loja 1|" + Banco.StringConexao("i6_loja1"), "2|Loja 2|" + Banco.StringConexao("i6_loja2"));
            Banco.Executa("i6_central", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_UTILIZACFGSERVIDORESCENTRALIZADA, CSI_IPCONTROLE) VALUES (1, 1, '127.0.0.1')");
            Banco.Executa("i6_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP) VALUES (1, '127.0.0.1')");
            Banco.Executa("i6_loja2", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP) VALUES (4, '127.0.0.1'), (5, '')");
            Chama("Inicializa");
            try
            {
                // The check runs on the service's own threads, so the test polls the log every
                // half second for up to 40 seconds.
                DateTime limite = DateTime.Now.AddSeconds(40);
                while (!File.ReadAllText(Path.Combine(pasta, "LOG.TXT")).Contains("Endereço 127.0.0.1 usado nas lojas 1,2"))
                {
                    Assert.True(DateTime.Now < limite, "IP repetido no log");
                    Thread.Sleep(500);
                }
            }
            finally
            {
                Chama("Encerra");
                // Gives the stopped service time to wind down before another test in the
                // collection recreates the same databases.
                Thread.Sleep(3000);
            }
        }
    
        /// <summary>Com ITENS.GERA na pasta do MIT Manager, a comunicação pela rede grava ITENS.MIT, BALANCAS.MIT e ITENS.OK.</summary>
        [Fact]
        public void ArquivosDoMitManager()
        {
            string pasta = CriaLoja(47105);
            // Item 12 gets a promotional price and a description containing $#$, and scale 1 gets
            // department 2 and a note. The ITENS.MIT lines below show the description cut at $#$
            // and the prices scaled by 100.
            Banco.Executa("i6_loja1", "INSERT INTO TBDEPARTAMENTO VALUES (1, 'PADARIA'), (2, 'FRIOS'); UPDATE TBSUPERVISAOITENS SET ITN_PRECOPROMOCIONAL = 9.90, ITN_DESCRITIVO = 'PRESUNTO$#$COZIDO' WHERE ITN_CODIGO = 12; " +
                "UPDATE TBBALANCA SET BAL_CODDEPARTAMENTO = 2, BAL_OBSERVACAO = 'FRIOS 1'; UPDATE TBCONFIGURACAOAPLICACAO SET CAP_TEMPOVERIFICACARGAAUTOMATICA = 5, CAP_PRECOPROMOCIONAL = 2");
            string pastaMit = Path.Combine(pasta, "MIT");
            Directory.CreateDirectory(pastaMit);
            // The empty ITENS.GERA file in the MIT folder is what the test expects to make the
            // network communication write ITENS.MIT, BALANCAS.MIT and ITENS.OK.
            File.WriteAllText(Path.Combine(pastaMit, "ITENS.GERA"), "");
            PoeNaFila(10, "('501', 1, 1)");
            using (Process balanca = IniciaBalanca(47105, pasta))
            {
                try
                {
                    Executa("comunicação pela rede executada");
                }
                finally
                {
                    balanca.Kill();
                }
            }
            // Item 12: department 2 FRIOS, "PRESUNTO$#$COZIDO" becomes PRESUNTO, 39.90 becomes
            // 3990.00, promotional 9.90 becomes 990.00, last field 1. Item 10 has no promotion, so
            // it shows 0.00 and 0.
            Assert.Contains("12|2|FRIOS|PRESUNTO|3990.00|990.00|1", File.ReadAllLines(Path.Combine(pastaMit, "ITENS.MIT")));
            Assert.Contains("10|1|PADARIA|PAO FRANCES|1290.00|0.00|0", File.ReadAllLines(Path.Combine(pastaMit, "ITENS.MIT")));
            // One line for the one scale: code 1, department 2, address and the note "FRIOS 1".
            Assert.Equal(new[] { "1|2|127.0.0.1|FRIOS 1" }, File.ReadAllLines(Path.Combine(pastaMit, "BALANCAS.MIT")));
            Assert.True(File.Exists(Path.Combine(pastaMit, "ITENS.OK")));
        }

        /// <summary>Um agendamento diário na sua hora: o pedido que ele põe na fila leva seus tipos de dado às suas balanças.</summary>
        [Fact]
        public void AgendamentoDiarioLevaSeusDadosAsBalancas()
        {
            string pasta = CriaLoja(47107);
            // Waits only when fewer than ten seconds of the current minute remain. This keeps the
            // schedule time set to now and the schedule check within the same minute.
            while (DateTime.Now.Second > 50)
                Thread.Sleep(1000);
            // Schedule 7 is active, set to the current time with data type 1, one option row and
            // scale 1. VerificaAgendamentos is expected to queue a request from it.
            Banco.Executa("i6_loja1", "INSERT INTO TBAGENDAMENTO (AGE_CODIGO, AGE_ATIVADO, AGE_HORAEXECUCAO, CFC_TIPO) VALUES (7, 1, @HORA, 1); " +
                "INSERT INTO TBAGENDAMENTOOPCOES VALUES (7, 1, 1); INSERT INTO TBAGENDAMENTOBALANCA VALUES (7, 1)", new SqlParameter("@HORA", DateTime.Now));
            ChamaComBalanca(47107, pasta, "VerificaAgendamentos");
            // MORTADELA in the transcript shows the request created by the schedule carried item
            // data to scale 1.
            Assert.Contains("Descricao=MORTADELA", Recebido(pasta, 47107));
        }

        /// <summary>
        /// Com o serviço rodando, a carga pendente é cancelada pela verificação de ativação: a fila fica ComunicacaoCancelada, a
        /// balança ativa Finalizada e a inativa BalancaInativa.
        /// </summary>
        [Fact]
        public void ServicoCancelaCargaPelaAtivacao()
        {
            CriaLoja(47106);
            PoeNaFila(1, "('501', 1, 1)");
            // Scale 2 is inactive but is part of request '501'. The assertions expect
            // BalancaInativa for it and Finalizada for scale 1.
            Banco.Executa("i6_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ATIVA) VALUES (2, 0); INSERT INTO TBCONFCOMUNICACAOBALANCA (CFC_CODIGO, BAL_CODIGO) VALUES ('501', 2)");
            Chama("Inicializa");
            try
            {
                // No scale process is started. The running service's activation check cancels the
                // pending load, and the test polls until the queue state equals
                // ComunicacaoCancelada.
                Espera(() => Conta("SELECT FCO_ESTADO FROM TBFILACOMUNICACAO") == (int)EstadoComunicacaoEnum.ComunicacaoCancelada, "carga cancelada pela ativação");
            }
            finally
            {
                Chama("Encerra");
                Thread.Sleep(3000);
            }
            Assert.Equal((int)EstadoComunicacaoBalancaEnum.Finalizada, Conta("SELECT CCB_ESTADO FROM TBCONFCOMUNICACAOBALANCA WHERE BAL_CODIGO = 1"));
            Assert.Equal((int)EstadoComunicacaoBalancaEnum.BalancaInativa, Conta("SELECT CCB_ESTADO FROM TBCONFCOMUNICACAOBALANCA WHERE BAL_CODIGO = 2"));
        }
    }
}
