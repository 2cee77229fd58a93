/*
 * Integration tests that run the remote-load service inside the test process against real
 * databases and data folders made through Banco, then check its effects by polling tables, files,
 * logs and TCP replies. Each test creates its databases, writes the store list and configuration
 * rows, drops input files, then starts either LojasController.Instancia directly or a
 * srvCargaRemota through its non-public service events. Espera waits for the background work to
 * show up. Every test stops the controller or service in a finally block and revokes any
 * functionality it granted, because those controllers and permissions are process-wide static
 * state. The shared "Registro" collection keeps xUnit from running these tests in parallel with
 * others in that collection.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using CargaRemota;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;
using CargaRemota.Controller;
using Microsoft.Win32;
using Xunit;
using static Backend.Tests.Programa;
using static Backend.Tests.Part008.ServicoControle;

namespace Backend.Tests.Part005
{
    /// <summary>
    /// O serviço srvCargaRemota roda aqui dentro: seus eventos de serviço ligam LojasController e LojasControllerTCP,
    /// que abrem um LojaController por loja.
    /// </summary>
    [Collection("Registro")]
    public class CargaRemotaTests
    {
        /// <summary>
        /// O que o Program.Main do serviço define, e o modo que um processo novo tem (os outros testes do processo
        /// mudam esse estado estático).
        /// </summary>
        public CargaRemotaTests()
        {
            // xUnit builds a new instance for every test, so these statics are reset before each
            // one. The version 1.6.222 is the value the central test expects in its
            // version-mismatch log line.
            Logger.VersaoApp = "1.6.222";
            Logger.NomeAplicacao = "CargaRemota";
            Logger.ArquivoLog = "LOG.TXT";
            InformacoesMGV.ModoCentral = false;
            InformacoesMGV.LojaLogada = null;
        }

        private static string Log(string pasta)
        {
            // Reads the whole LOG.TXT of the data folder on every call, so callers match on
            // Contains anywhere in the accumulated log.
            return File.ReadAllText(Path.Combine(pasta, "LOG.TXT"));
        }

        private static string Consulta(string banco, string sql, params SqlParameter[] parametros)
        {
            // Convert.ToString turns both a null result and DBNull into "", so a missing row or a
            // NULL column compares equal to the empty string.
            return Convert.ToString(Banco.Executa(banco, sql, parametros));
        }

        private static string Informativa(InformativaEnum informativa)
        {
            // The informative is stored as its integer, and Consulta returns text, so the enum is
            // compared through its number as a string.
            return ((int)informativa).ToString();
        }

        private static void Evento(srvCargaRemota servico, string nome)
        {
            // The service handlers are non-public instance methods, so they are found by name
            // through reflection.
            MethodInfo metodo = typeof(srvCargaRemota).GetMethod(nome, BindingFlags.NonPublic | BindingFlags.Instance);
            // OnStart takes the service's string[] arguments and gets an empty array;
            // parameterless handlers such as OnStop, OnPause and OnContinue get null.
            metodo.Invoke(servico, metodo.GetParameters().Length == 0 ? null : new object[] { new string[0] });
        }

        private static string PedidoTcp(int porta, string linha)
        {
            // Each call opens a new connection, sends one line (the store code) and returns the
            // single reply line; ReadLine yields null if the server closes without answering.
            using (TcpClient cliente = new TcpClient("127.0.0.1", porta))
            using (StreamReader leitor = new StreamReader(cliente.GetStream()))
            {
                // AutoFlush pushes the request out before ReadLine blocks waiting for the reply.
                StreamWriter escritor = new StreamWriter(cliente.GetStream()) { AutoFlush = true };
                escritor.WriteLine(linha);
                return leitor.ReadLine();
            }
        }

        [Fact]
        public void LojaFazCargaRemotaValidadesPrecosEArquivosDeLog()
        {
            Banco.Cria("cr_loja1");
            // Each store-list line is code|name|connection string; here store 1 points at the
            // cr_loja1 database.
            string pasta = Banco.PastaDados("cargaremota-loja", "1|Loja 1|" + Banco.StringConexao("cr_loja1"));
            // Folders for import, validity files, keys, the AutoManager file and the LGMGV6.LOG
            // file, all referenced by the configuration rows below.
            foreach (string sub in new[] { "imp", "val", "chaves", "am", "log" })
                Directory.CreateDirectory(Path.Combine(pasta, sub));
            FuncionalidadesSistemaEnum[] funcionalidades = { FuncionalidadesSistemaEnum.CargaRemota, FuncionalidadesSistemaEnum.RastreabilidadeProdutoVencido, FuncionalidadesSistemaEnum.LoggerAutoManager, FuncionalidadesSistemaEnum.LoggerAlnolor };
            foreach (FuncionalidadesSistemaEnum f in funcionalidades)
                FuncionalidadesSistemaNegocio.Permite(f);
            // The configuration requires a signal file before importing, allows loading all day,
            // exports validities with a zero interval, and seeds one scale transaction (sequential
            // 1001) plus one unexported log message for store 1.
            Banco.Executa("cr_loja1", "DELETE FROM TBCONFIGURACAOAPLICACAO; INSERT INTO TBCONFIGURACAOAPLICACAO (CAP_CODIGO, CAP_PASTAIMPORTACAOARQUIVOS, CAP_CARGAREMOTAARQSINALIZACAO, CAP_HORARIOSCARGAREMOTA, CAP_PASTAINTEGRACAOVALIDADE, CAP_EXPORTARVALIDADES, " +
                "CAP_TEMPOENTREEXPORTACOESVALIDADES, CAP_ARQUIVOAUTOMANAGER, CAP_PASTALOGALNOLOR) VALUES (1, @imp, 1, '00:00-23:59', @val, 1, 0, @am, @log); " +
                "INSERT INTO TBPOLITICASEGURANCA (PSE_CODIGO, PSE_ALGORITIMOCRIPTOGRAFIA, PSE_LOCALCHAVECRIPTOGRAFIA) VALUES (1, @encrypt5, @chaves); " +
                "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_ENDERECOWSGLOBAL, CSI_PORTACONTINGENCIA) VALUES (1, '127.0.0.1', 48010); " +
                "INSERT INTO TBTRANSACAOBALANCA (TRA_SEQUENCIAL, TRA_ITEM, TRA_VALIDADE) VALUES (1001, 10, '2030-01-31'); " +
                "INSERT INTO TBAUTOMANAGERMESSAGE (AMM_DATA, AMM_TIPOMSG, LOJ_CODIGO, AMM_TEXTO, AMM_EXPORTADA) VALUES (CURRENT_TIMESTAMP, @logalnolor, 1, 'linha do log', 0)",
                new SqlParameter("@imp", pasta + "/imp"), new SqlParameter("@val", pasta + "/val"), new SqlParameter("@am", pasta + "/am\\AUTOMANAGER.TXT"), new SqlParameter("@log", pasta + "/log/LGMGV6.LOG"),
                new SqlParameter("@encrypt5", (int)TipoCriptografiaEnum.Encrypt5), new SqlParameter("@chaves", pasta + "/chaves"), new SqlParameter("@logalnolor", (int)TipoMsgLogEnum.LogAlnolor));
            File.WriteAllText(Path.Combine(pasta, "imp", "ITENS.TXT"), "12;Maca;7.90\n");
            // The empty SINALIZACAO.TXT is the signal that releases ITENS.TXT; after the load it
            // must exist as SINALIZACAO.IMP.
            File.WriteAllText(Path.Combine(pasta, "imp", "SINALIZACAO.TXT"), "");
            File.WriteAllText(Path.Combine(pasta, "chaves", "CHAVE_PRIVADA.TXT"), "chave");
            // The key folder has its own signal file, separate from the import folder's.
            File.WriteAllText(Path.Combine(pasta, "chaves", "SINALIZACAO.TXT"), "");
            // The first validity file names transaction 1001, which the load marks as sold; the
            // second has an invalid line and must be moved to ARQUIVOS_COM_ERROS.
            File.WriteAllText(Path.Combine(pasta, "val", "PDV_VALIDADE_1.TXT"), "1001;13/12/2026\n");
            File.WriteAllText(Path.Combine(pasta, "val", "PDV_VALIDADE_2.TXT"), "errada\n");
            // Just over 10 million characters, large enough that the test expects the old log
            // archived into one LGMGV6_*.zip and the file rewritten with only the exported
            // message.
            File.WriteAllText(Path.Combine(pasta, "log", "LGMGV6.LOG"), new string('x', 10300000));

            LojasController.Instancia.Inicializa();
            try
            {
                Espera(() => Consulta("cr_loja1", "SELECT ITN_DESCRITIVO FROM TBSUPERVISAOITENS WHERE ITN_CODIGO = 12") == "Maca", "itens da carga remota no banco");
                Assert.True(File.Exists(Path.Combine(pasta, "imp", "SINALIZACAO.IMP")));
                Espera(() => Consulta("cr_loja1", "SELECT CONTEUDO FROM TBARQUIVOSEGURANCA WHERE TIPO = 'PadraoArquivoCRPrivate'") == "chave", "chave importada");
                // At least one TBFILACOMUNICACAO row is the load request handed on to the Controle
                // worker.
                Espera(() => Convert.ToInt32(Banco.Executa("cr_loja1", "SELECT COUNT(*) FROM TBFILACOMUNICACAO")) >= 1, "pedido de carga para o Controle");
                Espera(() => File.Exists(Path.Combine(pasta, "val", "ARQUIVOS_COM_ERROS", "PDV_VALIDADE_2.TXT")), "arquivo com erro separado");
                // Asserted without waiting, relying on the valid file having been handled by the
                // time the invalid one was moved.
                Assert.Equal("1", Consulta("cr_loja1", "SELECT TRA_VENDIDA FROM TBTRANSACAOBALANCA WHERE TRA_SEQUENCIAL = 1001"));
                Espera(() => Directory.GetFiles(Path.Combine(pasta, "val"), "VALIDADE_PRODUTOS_VENDIDOS_*.TXT").Length == 1, "validades exportadas");
                // The pattern does not match PDV_VALIDADE_*, so the only match is the export file
                // counted above; its whole trimmed content is compared, so any change in the
                // export layout breaks this line.
                Assert.Equal("00000000100100001031012030", File.ReadAllText(Directory.GetFiles(Path.Combine(pasta, "val"), "VALIDADE_*.TXT")[0]).Trim());
                // The application name in the expected line is the one set in the constructor, and
                // the 1 is store 1.
                Espera(() => File.ReadAllText(Path.Combine(pasta, "am", "AUTOMANAGER.TXT")).Contains(";1;CargaRemota;InicioCargaRemota;"), "arquivo do AutoManager");
                Espera(() => File.ReadAllText(Path.Combine(pasta, "log", "LGMGV6.LOG")).Trim() == "linha do log", "log Alnolor");
                Assert.Single(Directory.GetFiles(Path.Combine(pasta, "log"), "LGMGV6_*.zip"));
            }
            finally
            {
                LojasController.Instancia.Encerra();
                foreach (FuncionalidadesSistemaEnum f in funcionalidades)
                    FuncionalidadesSistemaNegocio.Permite(f, false);
            }
            // Runs after Encerra: the only message allowed to stay unexported is the end-of-load
            // informative, which the stop itself writes.
            Assert.Equal("0", Consulta("cr_loja1", "SELECT COUNT(*) FROM TBAUTOMANAGERMESSAGE WHERE AMM_EXPORTADA = 0 AND AMM_INFORMATIVA <> @fim", new SqlParameter("@fim", (int)InformativaEnum.FimCargaRemota)));
        }

        [Fact]
        public void LojaVerificaOGlobalEOsServicos()
        {
            Banco.Cria("cr_loja5");
            string pasta = Banco.PastaDados("cargaremota-global", "5|Loja 5|" + Banco.StringConexao("cr_loja5"));
            Banco.Executa("cr_loja5", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_SINCRONIZACAOGLOBALATIVA, CSI_ENDERECOWSGLOBAL, CSI_PORTACONTINGENCIA) VALUES (1, 1, '127.0.0.1', 48011); " +
                "UPDATE TBCONFIGURACAOMONITOR SET CMO_ATIVO = 1");
            // An empty service key makes srvGerenciadorWeb look installed while nothing runs it,
            // which yields the "parado" alert.
            Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\srvGerenciadorWeb").Close();
            // The listener never calls Accept; the operating system still completes connections
            // into its backlog, so the Global address looks reachable.
            TcpListener global = new TcpListener(IPAddress.Loopback, 48011);
            global.Start();
            LojasController.Instancia.Inicializa();
            try
            {
                // The last-check date goes from NULL, read as "", to a value once the Global check
                // has run.
                Espera(() => Consulta("cr_loja5", "SELECT CSI_DATAULTIMAVERIFICACAOWSGLOBAL FROM TBCONFIGURACAOSISTEMA") != "", "Global verificado");
                Espera(() => Log(pasta).Contains("Serviço srvGerenciadorWeb parado."), "alerta do serviço parado");
            }
            finally
            {
                LojasController.Instancia.Encerra();
                global.Stop();
                // Passing false keeps the cleanup from throwing if the key is already gone.
                Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\srvGerenciadorWeb", false);
            }
        }

        [Fact]
        public void CentralIntegraExportaRelatoriosEControlaAsLojas()
        {
            foreach (string banco in new[] { "cr_central", "cr_loja2", "cr_loja3" })
                Banco.Cria(banco);
            // Code -1 is the central; the trailing |P marks store 2 as the main store whose
            // imported items are mirrored to store 3.
            string[] lojas = { "-1|Central|" + Banco.StringConexao("cr_central"), "2|Loja 2|" + Banco.StringConexao("cr_loja2") + "|P", "3|Loja 3|" + Banco.StringConexao("cr_loja3") };
            string pasta = Banco.PastaDados("cargaremota-central", lojas);
            Directory.CreateDirectory(Path.Combine(pasta, "imp"));
            // MGV6.INI sets the remote-load TCP port, and the next call makes the already loaded
            // INI settings be read again.
            File.WriteAllText(Path.Combine(pasta, "MGV6.INI"), "CR_PortaCargaRemotaTCP=48012\n");
            Alnolor.MGV6.Comuns.MgvIni.VerificaSePrecisaRecarregar();
            // Database version 1.6.100 differs from the 1.6.222 set in the constructor, which
            // produces the mismatch line awaited in the log.
            Banco.Executa("cr_central", "INSERT INTO TBPOLITICASEGURANCA (PSE_CODIGO, PSE_ALGORITIMOCRIPTOGRAFIA, PSE_ATIVA_CARGA_REMOTA_TCP) VALUES (1, @arquivo, 1); UPDATE VERSAO_BANCO SET VERSAO = '1.6.100'", new SqlParameter("@arquivo", (int)TipoCriptografiaEnum.Arquivo));
            // Shared by both stores and left open at the last column, so each caller appends its
            // own remote-load host; both stores use the same import folder.
            string relatorios = "DELETE FROM TBCONFIGURACAOAPLICACAO; INSERT INTO TBCONFIGURACAOAPLICACAO (CAP_CODIGO, CAP_HORAEXPORTACAOACUMULADOS, CAP_RELATORIOSACUMULADOS, CAP_PASTAIMPORTACAOARQUIVOS, CAP_PASTAEXPORTACAOACUMULADOS, CAP_ENDIPCARGAREMOTA) VALUES (1, '00:00', '1', @imp, @rel, ";
            // Store 2 names another host, so no report is produced by this process and the rel2
            // folder is never created.
            Banco.Executa("cr_loja2", relatorios + "'OUTRO-COMPUTADOR')", new SqlParameter("@imp", pasta + "/imp"), new SqlParameter("@rel", pasta + "/rel2"));
            // Store 3 has no host and one sold transaction, which becomes the single line of its
            // accumulated report.
            Banco.Executa("cr_loja3", relatorios + "NULL); INSERT INTO TBTRANSACAOBALANCA (TRA_SEQUENCIAL, TRA_ITEM, TRA_VENDIDA) VALUES (1, 10, 1)", new SqlParameter("@imp", pasta + "/imp"), new SqlParameter("@rel", pasta + "/rel3"));
            // The file lands in the import folder both stores share; it is integrated into the
            // main store, and a mirroring request for store 3 follows.
            File.WriteAllText(Path.Combine(pasta, "imp", "ITENS_DIA.TXT"), "50;Arroz;10.00\n");

            srvCargaRemota servico = new srvCargaRemota();
            Evento(servico, "OnStart");
            try
            {
                Espera(() => Log(pasta).Contains("Versão do banco (1.6.100) diferente da versão da aplicação (1.6.222)"), "versão da central verificada");
                Espera(() => Consulta("cr_loja2", "SELECT ITN_DESCRITIVO FROM TBSUPERVISAOITENS WHERE ITN_CODIGO = 50") == "Arroz", "itens da integração na loja principal");
                Espera(() => Consulta("cr_central", "SELECT LOJA FROM TBPEDIDOSINCRONIZACAODETALHE") == "3", "pedido de espelhamento da principal para a loja 3");
                // The file name carries today's date, so the check is built with DateTime.Now.
                Espera(() => File.Exists(Path.Combine(pasta, "rel3", "RELATORIO_1_" + DateTime.Now.ToString("yyyyMMdd") + ".CSV")), "relatório da loja 3, depois da loja 2 de outro computador");
                Assert.Equal("10;1;1", File.ReadAllText(Path.Combine(pasta, "rel3", "RELATORIO_1_" + DateTime.Now.ToString("yyyyMMdd") + ".CSV")).Trim());
                Assert.False(Directory.Exists(Path.Combine(pasta, "rel2")));
                // Two stores using one import folder make the service log a repeated-folder
                // warning with no CLASSE in the central database.
                Espera(() => Convert.ToInt32(Banco.Executa("cr_central", "SELECT COUNT(*) FROM TBLOGCARGAREMOTA WHERE CLASSE IS NULL")) > 0, "aviso da pasta de importação repetida");
                File.WriteAllText(Path.Combine(pasta, "imp", "ITENS.TXT"), "51;Feijao;8.00\n");
                // CargaRemota was never granted here, so the TCP request for store 3 is refused;
                // the file stays in place and TBCONFCOMUNICACAO stays empty.
                Espera(() => PedidoTcp(48012, "3") == "ERRO carga remota não permitida", "carga remota por TCP recusada sem a funcionalidade");
                Assert.True(File.Exists(Path.Combine(pasta, "imp", "ITENS.TXT")));
                Assert.Equal("0", Consulta("cr_loja3", "SELECT COUNT(*) FROM TBCONFCOMUNICACAO"));

                // OnPause is asserted without waiting, so the end message (code 2, after the start
                // code 1) is written before the handler returns.
                Evento(servico, "OnPause");
                Assert.Equal(Informativa(InformativaEnum.FimCargaRemota), Consulta("cr_loja3", "SELECT AMM_INFORMATIVA FROM TBAUTOMANAGERMESSAGE WHERE AMM_CODIGO = 2"));
                Evento(servico, "OnContinue");
                // Continuing starts store 3 again, and that start is message code 3.
                Espera(() => Consulta("cr_loja3", "SELECT AMM_INFORMATIVA FROM TBAUTOMANAGERMESSAGE WHERE AMM_CODIGO = 3") == Informativa(InformativaEnum.InicioCargaRemota), "loja reiniciada ao continuar");
                // Only store 3's connection string changes; its restart writes an end and then a
                // start, and the start is code 5.
                lojas[2] += ";Connect Timeout=20";
                File.WriteAllLines(Path.Combine(pasta, "Lojas.txt"), lojas);
                Espera(() => Consulta("cr_loja3", "SELECT AMM_INFORMATIVA FROM TBAUTOMANAGERMESSAGE WHERE AMM_CODIGO = 5") == Informativa(InformativaEnum.InicioCargaRemota), "loja reiniciada com a nova conexão");
                // Entering contingency stops the stores, and the stop of store 3 is code 6.
                File.WriteAllText(Path.Combine(pasta, "Contingencia.txt"), "EmContingencia=1\n");
                Espera(() => Consulta("cr_loja3", "SELECT AMM_INFORMATIVA FROM TBAUTOMANAGERMESSAGE WHERE AMM_CODIGO = 6") == Informativa(InformativaEnum.FimCargaRemota), "lojas paradas na contingência");
            }
            finally
            {
                Evento(servico, "OnStop");
            }
        }

        [Fact]
        public void LojasVoltamDepoisDaContingencia()
        {
            Banco.Cria("cr_loja6");
            string pasta = Banco.PastaDados("cargaremota-contingencia", "6|Loja 6|" + Banco.StringConexao("cr_loja6"));
            // Counts store 6's messages of one informative type; the test expects it to grow from
            // 1 to 2 starts across the contingency.
            Func<InformativaEnum, int> mensagens = i => Convert.ToInt32(Consulta("cr_loja6", "SELECT COUNT(*) FROM TBAUTOMANAGERMESSAGE WHERE AMM_INFORMATIVA = @i", new SqlParameter("@i", (int)i)));
            File.WriteAllText(Path.Combine(pasta, "Contingencia.txt"), "");
            // FileShare.None makes the service's first read of the contingency file fail while
            // this handle stays open.
            FileStream emUso = File.Open(Path.Combine(pasta, "Contingencia.txt"), FileMode.Open, FileAccess.Read, FileShare.None);
            LojasController.Instancia.Inicializa();
            try
            {
                // A primeira leitura, com o arquivo em uso, falha; a loja inicia na leitura seguinte.
                Espera(() => Log(pasta).Contains("CarregaCfgContingencia"), "leitura da contingência com o arquivo em uso");
                emUso.Dispose();
                Espera(() => mensagens(InformativaEnum.InicioCargaRemota) == 1, "loja iniciada");
                File.WriteAllText(Path.Combine(pasta, "Contingencia.txt"), "EmContingencia=1\n");
                Espera(() => mensagens(InformativaEnum.FimCargaRemota) == 1, "loja parada na contingência");
                File.Delete(Path.Combine(pasta, "Contingencia.txt"));
                // Deleting the file ends the contingency, so a second start message appears.
                Espera(() => mensagens(InformativaEnum.InicioCargaRemota) == 2, "loja reiniciada depois da contingência");
            }
            finally
            {
                // Disposing the stream a second time does nothing and covers a failure before the
                // earlier release.
                emUso.Dispose();
                LojasController.Instancia.Encerra();
            }
        }

        [Fact]
        public void UmSinalImportaAsTresChaves()
        {
            Banco.Cria("cr_loja7");
            string chaves = Path.Combine(Banco.PastaDados("cargaremota-chaves", "7|Loja 7|" + Banco.StringConexao("cr_loja7")), "chaves");
            Directory.CreateDirectory(chaves);
            // The configuration requires a signal file, and the key folder is the one created
            // above.
            Banco.Executa("cr_loja7", "DELETE FROM TBCONFIGURACAOAPLICACAO; INSERT INTO TBCONFIGURACAOAPLICACAO (CAP_CODIGO, CAP_CARGAREMOTAARQSINALIZACAO) VALUES (1, 1); " +
                "INSERT INTO TBPOLITICASEGURANCA (PSE_CODIGO, PSE_ALGORITIMOCRIPTOGRAFIA, PSE_LOCALCHAVECRIPTOGRAFIA) VALUES (1, @encrypt5, @chaves)",
                new SqlParameter("@encrypt5", (int)TipoCriptografiaEnum.Encrypt5), new SqlParameter("@chaves", chaves));
            foreach (string chave in new[] { "CHAVE_PRIVADA", "CHAVE_PUBLICA", "CHAVE_SSL" })
                File.WriteAllText(Path.Combine(chaves, chave + ".TXT"), chave);
            // One signal in the key folder must release all three key files at once.
            File.WriteAllText(Path.Combine(chaves, "SINALIZACAO.TXT"), "");
            FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.CargaRemota);
            LojasController.Instancia.Inicializa();
            try
            {
                Espera(() => File.Exists(Path.Combine(chaves, "SINALIZACAO.IMP")), "sinal da pasta de chaves usado");
                // Asserted without waiting: all three keys are in TBARQUIVOSEGURANCA by the time
                // the signal has been renamed.
                Assert.Equal("3", Consulta("cr_loja7", "SELECT COUNT(*) FROM TBARQUIVOSEGURANCA"));
            }
            finally
            {
                LojasController.Instancia.Encerra();
                FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.CargaRemota, false);
            }
        }

        /// <summary>
        /// A carga remota por TCP e o preço futuro de dois itens das balanças da loja pedem a carga, e o worker do Controle
        /// (depois da verificação de ativação) leva os dois à balança do stand-in.
        /// </summary>
        [Fact]
        public void CargaRemotaTcpEPrecoFuturoChegamNaBalanca()
        {
            Banco.Cria("cr_loja8");
            string pasta = Banco.PastaDados("cargaremota-balanca", "8|Loja 8|" + Banco.StringConexao("cr_loja8"));
            Directory.CreateDirectory(Path.Combine(pasta, "imp"));
            File.WriteAllText(Path.Combine(pasta, "MGV6.INI"), "CR_PortaCargaRemotaTCP=48013\n");
            Alnolor.MGV6.Comuns.MgvIni.VerificaSePrecisaRecarregar();
            Banco.Executa("cr_loja8", "UPDATE TBCONFIGURACAOAPLICACAO SET CAP_PASTAIMPORTACAOARQUIVOS = @imp, CAP_CARGAREMOTAARQSINALIZACAO = 1; " +
                "INSERT INTO TBPOLITICASEGURANCA (PSE_CODIGO, PSE_ATIVA_CARGA_REMOTA_TCP) VALUES (1, 1); INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_PORTA) VALUES (1, '127.0.0.1', 47131); " +
                "INSERT INTO TBSUPERVISAOITENS (ITN_CODIGO, ITN_DESCRITIVO, ITN_PRECO, DEP_CODIGO) VALUES (10, 'PAO FRANCES', 12.90, 1), (11, 'QUEIJO', 45.50, 2); " +
                "INSERT INTO TBSUPERVISAOITEMBALANCA (BAL_CODIGO, ITN_CODIGO) VALUES (1, 10), (1, 11); INSERT INTO TBPRECOFUTURO (CODIGO_ITEM, PRECO, DATA) VALUES (11, 39.90, CURRENT_DATE)",
                new SqlParameter("@imp", pasta + "/imp"));
            // The import changes item 10 to PAO ITALIANO at 14.50; item 11 keeps its row and gets
            // its new price from the future-price table.
            File.WriteAllText(Path.Combine(pasta, "imp", "ITENS.TXT"), "10;PAO ITALIANO;14.50\n");
            FuncionalidadesSistemaEnum[] funcionalidades = { FuncionalidadesSistemaEnum.CargaRemota, FuncionalidadesSistemaEnum.PrecoFuturo };
            foreach (FuncionalidadesSistemaEnum f in funcionalidades)
                FuncionalidadesSistemaNegocio.Permite(f);
            srvCargaRemota servico = new srvCargaRemota();
            Evento(servico, "OnStart");
            try
            {
                // The reply is OK only once the TCP listener on port 48013 is up and CargaRemota
                // is granted; the request origin is then logged as 127.0.0.1.
                Espera(() => PedidoTcp(48013, "8") == "OK", "carga remota por TCP");
                Assert.Equal("127.0.0.1", Consulta("cr_loja8", "SELECT LCR_ORIGEM FROM TBLOGCARGAREMOTATCP"));
                // One queue row comes from the remote load and one from the future price.
                Espera(() => Consulta("cr_loja8", "SELECT COUNT(*) FROM TBFILACOMUNICACAO") == "2", "pedidos da carga remota e do preço futuro");
            }
            finally
            {
                // The service is stopped before the queue runs, so only ExecutaFila sends anything
                // to the scale.
                Evento(servico, "OnStop");
                foreach (FuncionalidadesSistemaEnum f in funcionalidades)
                    FuncionalidadesSistemaNegocio.Permite(f, false);
            }
            // The scale process listens on port 47131 and writes what it receives to
            // balanca_47131.txt in the data folder.
            using (Process balanca = IniciaBalanca(47131, pasta))
            {
                try
                {
                    ExecutaFila(Loja(8));
                }
                finally
                {
                    // Killed in finally so the process never outlives the test, even when the
                    // queue run throws.
                    balanca.Kill();
                }
            }
            string recebido = File.ReadAllText(Path.Combine(pasta, "balanca_47131.txt"));
            Assert.Contains("ItemTO|Preco=14.50;CodDepartamento=1;Descricao=PAO ITALIANO", recebido);
            Assert.Contains("ItemTO|Preco=39.90;CodDepartamento=2;Descricao=QUEIJO", recebido);
            // Both queue rows must end in state 10 after the run.
            Assert.Equal("2", Consulta("cr_loja8", "SELECT COUNT(*) FROM TBFILACOMUNICACAO WHERE FCO_ESTADO = 10"));
        }
    }
}
