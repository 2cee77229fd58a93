using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;
using Xunit;
using static Backend.Tests.Programa;
using static Backend.Tests.Part008.ServicoControle;

namespace Backend.Tests.Part008
{
    /// <summary>
    /// Gerenciador de rede serial (stand-in stubs/Balanca num pseudo-terminal do socat) e pedido de sincronização global,
    /// pelo LojaController que o serviço inicia.
    /// </summary>
    [Collection("Registro")]
    public class GerenciadorRedeTests
    {

        public GerenciadorRedeTests()
        {
            Alnolor.Componentes.Logger.Logger.ArquivoLog = "LOG.TXT";
        }

        private static int Conta(string banco, string sql, params SqlParameter[] parametros)
        {
            return Convert.ToInt32(Banco.Executa(banco, sql, parametros));
        }

        private static Process Inicia(string programa, string argumentos)
        {
            return Process.Start(new ProcessStartInfo(programa, argumentos) { UseShellExecute = false, RedirectStandardOutput = true });
        }

        /// <summary>Loja r6_loja1 com a balança TCP 1 (número de carga 7) e o gerenciador de rede na COM1.</summary>
        private static string CriaLoja(int porta)
        {
            Banco.Cria("r6_loja1");
            string pasta = Banco.PastaDados("r6_gerenciador", "1|Loja 1|" + Banco.StringConexao("r6_loja1"));
            Banco.Executa("r6_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_PORTA, BAL_NUMEROCARGAPROGRAMA) VALUES (1, '127.0.0.1', @PORTA, 7); " +
                "INSERT INTO TBSUPERVISAOITENS (ITN_CODIGO, ITN_DESCRITIVO, ITN_PRECO, DEP_CODIGO) VALUES (10, 'PAO FRANCES', 12.90, 1); INSERT INTO TBSUPERVISAOITEMBALANCA (BAL_CODIGO, ITN_CODIGO) VALUES (1, 10); " +
                "INSERT INTO TBCFGPAINELCONTROLE (CPC_CODIGO, CPC_ENDIPCONTROLE, CPC_UTILIZAGERENCREDE, CPC_PORTASERIALGERENCREDE) VALUES (1, '127.0.0.1', 1, 1); " +
                "UPDATE TBCONFIGURACAOAPLICACAO SET CAP_TEMPOVERIFICACARGAAUTOMATICA = 1", new SqlParameter("@PORTA", porta));
            return pasta;
        }

        private static void PoeNaFila(string banco, string codigo, int tipo, bool comBalanca)
        {
            Banco.Executa(banco, "INSERT INTO TBCONFCOMUNICACAO (CFC_CODIGO, CFC_DATA, CFC_TIPO, CFC_PORTASERIALGERENCREDE) VALUES (@CODIGO, CURRENT_TIMESTAMP, @TIPO, 1); " +
                (comBalanca ? "INSERT INTO TBOPCOESCOMUNICACAO VALUES (@CODIGO, 1, 1); INSERT INTO TBCONFCOMUNICACAOBALANCA (CFC_CODIGO, BAL_CODIGO) VALUES (@CODIGO, 1); " : "") +
                "INSERT INTO TBFILACOMUNICACAO (CFC_CODIGO, FCO_DATA, FCO_ESTADO) VALUES (@CODIGO, CURRENT_TIMESTAMP, 0)", new SqlParameter("@CODIGO", codigo), new SqlParameter("@TIPO", tipo));
        }

        private static int Estado(string banco, string codigo)
        {
            return Conta(banco, "SELECT FCO_ESTADO FROM TBFILACOMUNICACAO WHERE CFC_CODIGO = @CODIGO", new SqlParameter("@CODIGO", codigo));
        }

        /// <summary>
        /// O worker da loja 1 abre o gerenciador de rede da sua configuração, como a thread da loja faz, e roda a ação.
        /// </summary>
        private static void ComWorker(Action<object> acao)
        {
            object loja = Loja(1);
            object configuracao = ChamaEm(loja, "ObtemConfiguracaoPainelControle");
            ChamaEm(loja, "CriaGerenciadorRede", configuracao);
            ChamaEm(loja, "SalvaCfgPainelControle", configuracao);
            try
            {
                acao(loja);
            }
            finally
            {
                ChamaEm(loja, "Encerra");
            }
        }

        /// <summary>
        /// Com o gerenciador do stand-in num pseudo-terminal do socat ligado à COM1 da pasta e a balança TCP na porta dada,
        /// o worker da loja (ou a loja dada, já iniciada) roda a ação.
        /// </summary>
        private static void ComGerenciador(string pasta, int porta, Action<object> acao, object loja = null)
        {
            string pty = Path.Combine(pasta, "gerenciador.pty");
            using (Process socat = Inicia("socat", "pty,raw,echo=0,link=" + Path.Combine(pasta, "COM1") + " pty,raw,echo=0,link=" + pty))
            {
                Process gerenciador = null, balanca = null;
                try
                {
                    Espera(() => File.Exists(pty) && File.Exists(Path.Combine(pasta, "COM1")), "pseudo-terminais do socat");
                    gerenciador = Inicia("mono", "Balanca.exe gerenciador " + pty + " " + pasta);
                    gerenciador.StandardOutput.ReadLine();
                    balanca = Inicia("mono", "Balanca.exe servidor " + porta + " " + pasta);
                    balanca.StandardOutput.ReadLine();
                    if (loja == null)
                        ComWorker(acao);
                    else
                        acao(loja);
                }
                finally
                {
                    foreach (Process processo in new[] { gerenciador, balanca, socat })
                        if (processo != null && !processo.HasExited)
                            processo.Kill();
                }
            }
        }

        /// <summary>A versão do gerenciador fica na configuração; a balança que ele viu mudar recebe a carga automática dos itens.</summary>
        [Fact]
        public void BalancaAlteradaNoGerenciadorRecebeCargaAutomatica()
        {
            string pasta = CriaLoja(22001);
            File.WriteAllText(Path.Combine(pasta, "gerenciador.alteradas"), "1\n");
            ComGerenciador(pasta, 22001, loja =>
            {
                ChamaEm(loja, "VerificaCargaAutomaticaGerenciadorRede");
                ExecutaFila(loja);
            });
            Assert.Equal(1, Conta("r6_loja1", "SELECT COUNT(*) FROM TBCONFCOMUNICACAO C JOIN TBFILACOMUNICACAO F ON F.CFC_CODIGO = C.CFC_CODIGO WHERE C.CFC_PROGRAMA = 'CARGA AUTOMATICA' AND F.FCO_ESTADO = 10"));
            Assert.Equal(1, Conta("r6_loja1", "SELECT COUNT(*) FROM TBCFGPAINELCONTROLE WHERE CPC_VERSAOGERENCIADORREDE = 'GERENCIADOR STAND-IN 1.0'"));
            Assert.Contains("ItemTO|Preco=12.90", File.ReadAllText(Path.Combine(pasta, "balanca_22001.txt")));
        }

        /// <summary>Depois de uma comunicação pela rede, o gerenciador recebe o número da carga de cada balança; sem balanças alteradas não há carga automática.</summary>
        [Fact]
        public void GerenciadorRecebeNumerosDeCarga()
        {
            string pasta = CriaLoja(22002);
            PoeNaFila("r6_loja1", "501", 10, true);
            ComGerenciador(pasta, 22002, loja =>
            {
                ExecutaFila(loja);
                ChamaEm(loja, "VerificaCargaAutomaticaGerenciadorRede");
            });
            Assert.Equal("CARGA|1=7", File.ReadAllLines(Path.Combine(pasta, "gerenciador.txt"))[0]);
            Assert.Equal(0, Conta("r6_loja1", "SELECT COUNT(*) FROM TBCONFCOMUNICACAO WHERE CFC_PROGRAMA = 'CARGA AUTOMATICA'"));
        }

        /// <summary>O teste do gerenciador pela fila (tipo Gerenciamento, com o código que o programa dá ao pedido) dá certo quando ele responde.</summary>
        [Fact]
        public void TesteDoGerenciadorPelaFila()
        {
            string pasta = CriaLoja(22003);
            ConfiguracaoComunicacaoTO pedido = new ConfiguracaoComunicacaoTO { Tipo = TipoConfiguracaoComunicacaoEnum.Gerenciamento, PortaSerialGerencRede = 1 };
            using (ConfiguracaoComunicacaoNegocio pedidos = new ConfiguracaoComunicacaoNegocio(1))
                pedidos.ProcessaPedidoComunicacao(pedido, false, 0, 0);
            ComGerenciador(pasta, 22003, ExecutaFila);
            Assert.Equal(10, Estado("r6_loja1", pedido.Codigo));
        }

        /// <summary>O gerenciador que não abriu na primeira passada da thread da loja (sem a porta) abre numa passada seguinte.</summary>
        [Fact]
        public void GerenciadorQueNaoAbriuAbreDepois()
        {
            string pasta = CriaLoja(22005);
            object loja = Loja(1);
            ChamaEm(loja, "Inicializa", "1", Banco.StringConexao("r6_loja1"), 1, Banco.StringConexao("r6_loja1"));
            try
            {
                Espera(() => File.ReadAllText(Path.Combine(pasta, "LOG.TXT")).Contains("COM1"), "porta ausente na primeira passada");
                ComGerenciador(pasta, 22005, l => Espera(() => Conta("r6_loja1", "SELECT COUNT(*) FROM TBCFGPAINELCONTROLE WHERE CPC_VERSAOGERENCIADORREDE <> ''") == 1, "gerenciador aberto pela thread", 40), loja);
            }
            finally
            {
                ChamaEm(loja, "Encerra");
            }
        }

        /// <summary>Sem o gerenciador na porta, o teste pela fila termina em erro.</summary>
        [Fact]
        public void TesteDoGerenciadorSemRespostaFalha()
        {
            CriaLoja(22004);
            PoeNaFila("r6_loja1", "502", 8, false);
            ComWorker(ExecutaFila);
            Assert.Equal(9, Estado("r6_loja1", "502"));
        }

        /// <summary>No modo central, depois de uma comunicação pela rede, o pedido de sincronização de itens da loja fica pendente na central.</summary>
        [Fact]
        public void ModoCentralRegistraPedidoDeSincronizacao()
        {
            Alnolor.MGV6.Comuns.Utils.InformacoesMGV.LojaLogada = null;
            Banco.Cria("r6_central");
            Banco.Cria("r6_loja1");
            string pasta = Banco.PastaDados("r6_sincronizacao", "-1|Central|" + Banco.StringConexao("r6_central"), "1|Loja 1|" + Banco.StringConexao("r6_loja1"));
            Banco.Executa("r6_central", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_UTILIZACFGSERVIDORESCENTRALIZADA, CSI_IPCONTROLE) VALUES (1, 1, '127.0.0.1')");
            FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.SolicitacaoAutomaticaDireta_Inativo);
            Banco.Executa("r6_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_MEIOCOMUNICACAO) VALUES (1, 2)");
            Directory.CreateDirectory(Path.Combine(pasta, "FTP", "001"));
            PoeNaFila("r6_loja1", "501", 10, true);
            try
            {
                ExecutaFila(Loja(1));
            }
            finally
            {
                FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.SolicitacaoAutomaticaDireta_Inativo, false);
            }
            Assert.Equal(1, Conta("r6_central", "SELECT COUNT(*) FROM TBPEDIDOSINCRONIZACAO WHERE PSI_STATUS = 0 AND PSI_TIPODEPEDIDO = 'Automatico' AND PSI_TIPODESINCRONIZACAO = 'Itens'"));
            Assert.Equal(1, Conta("r6_central", "SELECT COUNT(*) FROM TBPEDIDOSINCRONIZACAODETALHE WHERE LOJA = 1 AND STATUS = 'Pendente'"));
        }
    }
}
