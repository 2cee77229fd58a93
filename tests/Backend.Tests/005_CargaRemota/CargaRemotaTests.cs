using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using CargaRemota;
using CargaRemota.Controller;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests.Part005
{
    /// <summary>
    /// O serviço srvCargaRemota roda aqui dentro: seus eventos de serviço ligam LojasController e LojasControllerTCP,
    /// que abrem um LojaController por loja.
    /// </summary>
    [Collection("Registro")]
    public class CargaRemotaTests
    {
        private static string Consulta(string banco, string sql)
        {
            return Convert.ToString(Banco.Executa(banco, sql));
        }

        private static void Espera(Func<bool> condicao, string oQue)
        {
            Stopwatch relogio = Stopwatch.StartNew();
            while (relogio.Elapsed.TotalSeconds < 45)
            {
                try
                {
                    if (condicao())
                        return;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(500);
            }
            Assert.Fail("não aconteceu: " + oQue);
        }

        private static void Evento(srvCargaRemota servico, string nome)
        {
            MethodInfo metodo = typeof(srvCargaRemota).GetMethod(nome, BindingFlags.NonPublic | BindingFlags.Instance);
            metodo.Invoke(servico, metodo.GetParameters().Length == 0 ? null : new object[] { new string[0] });
        }

        private static string PedidoTcp(int porta, string linha)
        {
            using (TcpClient cliente = new TcpClient("127.0.0.1", porta))
            using (StreamReader leitor = new StreamReader(cliente.GetStream()))
            {
                StreamWriter escritor = new StreamWriter(cliente.GetStream()) { AutoFlush = true };
                escritor.WriteLine(linha);
                return leitor.ReadLine();
            }
        }

        [Fact]
        public void LojaFazCargaRemotaValidadesPrecosEArquivosDeLog()
        {
            Banco.Cria("cr_loja1");
            string pasta = Banco.PastaDados("cargaremota-loja", "1|Loja 1|" + Banco.StringConexao("cr_loja1"));
            foreach (string sub in new[] { "imp", "val", "chaves", "am", "log" })
                Directory.CreateDirectory(Path.Combine(pasta, sub));
            foreach (string f in new[] { "CargaRemota", "PrecoFuturo", "RastreabilidadeProdutoVencido", "LoggerAutoManager", "LoggerAlnolor" })
                Banco.Executa("cr_loja1", "INSERT INTO FUNCIONALIDADE_SISTEMA VALUES ('" + f + "', 1)");
            Banco.Executa("cr_loja1", "UPDATE CONFIGURACAO_APLICACAO SET PASTA_IMPORTACAO_ARQUIVOS = '" + pasta + "/imp', CARGA_REMOTA_ARQ_SINALIZACAO = 1, HORARIOS_CARGA_REMOTA = '00:00-23:59', " +
                "PASTA_INTEGRACAO_VALIDADE = '" + pasta + "/val', EXPORTAR_VALIDADES = 1, TEMPO_ENTRE_EXPORTACOES_VALIDADES = 0, ARQUIVO_AUTO_MANAGER = '" + pasta + "/am\\AUTOMANAGER.TXT', " +
                "PASTA_LOG_ALNOLOR = '" + pasta + "/log/LGMGV6.LOG'; " +
                "UPDATE POLITICA_SEGURANCA SET ALGORITIMO_CRIPTOGRAFIA = 'Encrypt5', LOCAL_CHAVE_CRIPTOGRAFIA = '" + pasta + "/chaves'; " +
                "UPDATE CONFIGURACAO_SISTEMA SET SINCRONIZACAO_GLOBAL_HABILITADA = 0, ENDERECO_WS_GLOBAL = '127.0.0.1', PORTA_CONTINGENCIA = 48010; " +
                "INSERT INTO ITEM VALUES (10, 'Banana', 5.00); INSERT INTO PRECO_FUTURO (CODIGO_ITEM, PRECO, DATA) VALUES (10, 4.50, CURRENT_DATE); " +
                "INSERT INTO TRANSACAO_BALANCA (CODIGO_DA_TRANSACAO, ITEM, DATA_VALIDADE) VALUES (1001, 10, '2030-01-31'); " +
                "INSERT INTO MENSAGEM_LOG (TIPO, MENSAGEM, EXPORTADA, DATA) VALUES ('LogAlnolor', 'linha do log', 0, CURRENT_TIMESTAMP)");
            File.WriteAllText(Path.Combine(pasta, "imp", "ITENS.TXT"), "12;Maca;7.90\n");
            File.WriteAllText(Path.Combine(pasta, "imp", "SINALIZACAO.TXT"), "");
            File.WriteAllText(Path.Combine(pasta, "chaves", "CHAVE_PRIVADA.TXT"), "chave");
            File.WriteAllText(Path.Combine(pasta, "chaves", "SINALIZACAO.TXT"), "");
            File.WriteAllText(Path.Combine(pasta, "val", "PDV_VALIDADE_1.TXT"), "1001;13/12/2026\n");
            File.WriteAllText(Path.Combine(pasta, "val", "PDV_VALIDADE_2.TXT"), "errada\n");
            File.WriteAllText(Path.Combine(pasta, "log", "LGMGV6.LOG"), new string('x', 10300000));

            LojasController.Instancia.Inicializa();
            try
            {
                Espera(() => Consulta("cr_loja1", "SELECT DESCRICAO FROM ITEM WHERE CODIGO = 12") == "Maca", "itens da carga remota no banco");
                Assert.True(File.Exists(Path.Combine(pasta, "imp", "SINALIZACAO.IMP")));
                Espera(() => Consulta("cr_loja1", "SELECT CONTEUDO FROM ARQUIVO_SEGURANCA WHERE TIPO = 'PadraoArquivoCRPrivate'") == "chave", "chave importada");
                Espera(() => Consulta("cr_loja1", "SELECT PRECO FROM ITEM WHERE CODIGO = 10") == "4.50", "preço futuro aplicado");
                Espera(() => Convert.ToInt32(Banco.Executa("cr_loja1", "SELECT COUNT(*) FROM PEDIDO_CARGA")) >= 2, "pedidos de carga");
                Espera(() => File.Exists(Path.Combine(pasta, "val", "ARQUIVOS_COM_ERROS", "PDV_VALIDADE_2.TXT")), "arquivo com erro separado");
                Assert.Equal("1", Consulta("cr_loja1", "SELECT VENDIDA FROM TRANSACAO_BALANCA WHERE CODIGO_DA_TRANSACAO = 1001"));
                Espera(() => Directory.GetFiles(Path.Combine(pasta, "val"), "VALIDADE_PRODUTOS_VENDIDOS_*.TXT").Length == 1, "validades exportadas");
                Assert.Equal("00000000100100001031012030", File.ReadAllText(Directory.GetFiles(Path.Combine(pasta, "val"), "VALIDADE_*.TXT")[0]).Trim());
                Espera(() => File.ReadAllText(Path.Combine(pasta, "am", "AUTOMANAGER.TXT")).Contains(";1;CargaRemota;InicioCargaRemota;"), "arquivo do AutoManager");
                Espera(() => File.ReadAllText(Path.Combine(pasta, "log", "LGMGV6.LOG")).Trim() == "linha do log", "log Alnolor");
                Assert.Single(Directory.GetFiles(Path.Combine(pasta, "log"), "LGMGV6_*.zip"));
            }
            finally
            {
                LojasController.Instancia.Encerra();
            }
            Assert.Equal("0", Consulta("cr_loja1", "SELECT COUNT(*) FROM MENSAGEM_LOG WHERE EXPORTADA = 0 AND MENSAGEM NOT LIKE '%FimCargaRemota%'"));
        }

        [Fact]
        public void LojaVerificaOGlobalEOsServicos()
        {
            Banco.Cria("cr_loja5");
            string pasta = Banco.PastaDados("cargaremota-global", "5|Loja 5|" + Banco.StringConexao("cr_loja5"));
            Banco.Executa("cr_loja5", "UPDATE CONFIGURACAO_SISTEMA SET SINCRONIZACAO_GLOBAL_HABILITADA = 1, ENDERECO_WS_GLOBAL = '127.0.0.1', PORTA_CONTINGENCIA = 48011; " +
                "UPDATE CONFIGURACAO_MONITOR SET ATIVO = 1, TEMPO_ALERTA_SERVICOS = 0");
            Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\srvGerenciadorWeb").Close();
            TcpListener global = new TcpListener(IPAddress.Loopback, 48011);
            global.Start();
            LojasController.Instancia.Inicializa();
            try
            {
                Espera(() => Consulta("cr_loja5", "SELECT DATA_ULTIMA_VERIFICACAO_WS_GLOBAL FROM CONFIGURACAO_SISTEMA") != "", "Global verificado");
                Espera(() => File.ReadAllText(Path.Combine(pasta, "MGV6.log")).Contains("Serviço srvGerenciadorWeb instalado e parado."), "alerta do serviço parado");
            }
            finally
            {
                LojasController.Instancia.Encerra();
                global.Stop();
                Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\srvGerenciadorWeb", false);
            }
        }

        [Fact]
        public void CentralIntegraExportaRelatoriosEControlaAsLojas()
        {
            foreach (string banco in new[] { "cr_central", "cr_loja2", "cr_loja3" })
                Banco.Cria(banco);
            string[] lojas = { "-1|Central|" + Banco.StringConexao("cr_central"), "2|Loja 2|" + Banco.StringConexao("cr_loja2") + "|P", "3|Loja 3|" + Banco.StringConexao("cr_loja3") };
            string pasta = Banco.PastaDados("cargaremota-central", lojas);
            Directory.CreateDirectory(Path.Combine(pasta, "imp"));
            File.WriteAllText(Path.Combine(pasta, "MGV6.INI"), "CR_PortaCargaRemotaTCP=48012\n");
            Banco.Executa("cr_central", "UPDATE POLITICA_SEGURANCA SET ALGORITIMO_CRIPTOGRAFIA = 'Arquivo', ATIVA_CARGA_REMOTA_TCP = 1; UPDATE VERSAO_BANCO SET VERSAO = '1.6.100'");
            string relatorios = "HORA_EXPORTACAO_ACUMULADOS = '00:00', RELATORIOS_ACUMULADOS = '1', PASTA_IMPORTACAO_ARQUIVOS = '" + pasta + "/imp', PASTA_EXPORTACAO_ACUMULADOS = '" + pasta + "/rel";
            Banco.Executa("cr_loja2", "UPDATE CONFIGURACAO_APLICACAO SET END_IP_CARGA_REMOTA = 'OUTRO-COMPUTADOR', " + relatorios + "2'");
            Banco.Executa("cr_loja3", "UPDATE CONFIGURACAO_APLICACAO SET " + relatorios + "3'; INSERT INTO TRANSACAO_BALANCA (CODIGO_DA_TRANSACAO, ITEM, VENDIDA) VALUES (1, 10, 1)");
            File.WriteAllText(Path.Combine(pasta, "imp", "ITENS_DIA.TXT"), "50;Arroz;10.00\n");

            Alnolor.Componentes.Logger.Logger.VersaoApp = "1.6.222";
            srvCargaRemota servico = new srvCargaRemota();
            Evento(servico, "OnStart");
            try
            {
                Espera(() => File.ReadAllText(Path.Combine(pasta, "MGV6.log")).Contains("Versão do banco (1.6.100) diferente da versão da aplicação (1.6.222)."), "versão da central verificada");
                Espera(() => Consulta("cr_loja2", "SELECT DESCRICAO FROM ITEM WHERE CODIGO = 50") == "Arroz", "itens da integração na loja principal");
                Espera(() => Consulta("cr_central", "SELECT LOJA FROM PEDIDO_SINCRONIZACAO_DETALHE") == "3", "pedido de espelhamento da principal para a loja 3");
                Espera(() => File.Exists(Path.Combine(pasta, "rel3", "RELATORIO_1_" + DateTime.Now.ToString("yyyyMMdd") + ".CSV")), "relatório da loja 3, depois da loja 2 de outro computador");
                Assert.Equal("10;1;1", File.ReadAllText(Path.Combine(pasta, "rel3", "RELATORIO_1_" + DateTime.Now.ToString("yyyyMMdd") + ".CSV")).Trim());
                Assert.False(Directory.Exists(Path.Combine(pasta, "rel2")));
                Espera(() => Convert.ToInt32(Banco.Executa("cr_central", "SELECT COUNT(*) FROM LOG_CARGA_REMOTA WHERE CLASSE IS NULL")) > 0, "aviso da pasta de importação repetida");
                Espera(() => PedidoTcp(48012, "3") == "OK", "carga remota por TCP");
                Assert.Equal("CARGA REMOTA TCP", Consulta("cr_loja3", "SELECT SOLICITANTE FROM PEDIDO_CARGA"));
                Assert.Equal("127.0.0.1", Consulta("cr_loja3", "SELECT ORIGEM FROM LOG_CARGA_REMOTA_TCP"));

                Evento(servico, "OnPause");
                Assert.Contains("FimCargaRemota", Consulta("cr_loja3", "SELECT MENSAGEM FROM MENSAGEM_LOG WHERE CODIGO = 2"));
                Evento(servico, "OnContinue");
                Espera(() => Consulta("cr_loja3", "SELECT MENSAGEM FROM MENSAGEM_LOG WHERE CODIGO = 3").Contains("InicioCargaRemota"), "loja reiniciada ao continuar");
                lojas[2] += ";Connect Timeout=20";
                File.WriteAllLines(Path.Combine(pasta, "Lojas.txt"), lojas);
                Espera(() => Consulta("cr_loja3", "SELECT MENSAGEM FROM MENSAGEM_LOG WHERE CODIGO = 5").Contains("InicioCargaRemota"), "loja reiniciada com a nova conexão");
                File.WriteAllText(Path.Combine(pasta, "CONTINGENCIA.TXT"), "");
                Espera(() => Consulta("cr_loja3", "SELECT MENSAGEM FROM MENSAGEM_LOG WHERE CODIGO = 6").Contains("FimCargaRemota"), "lojas paradas na contingência");
            }
            finally
            {
                Evento(servico, "OnStop");
            }
        }
    }
}
