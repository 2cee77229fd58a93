using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Backend.Tests.Part008
{
    /// <summary>
    /// Cargas do srvControle para balanças do stand-in stubs/Balanca, pelo LojaController que o serviço inicia.
    /// </summary>
    [Collection("Registro")]
    public class ComunicacaoBalancasTests
    {
        private static readonly Type TipoLojas = typeof(Controle.srvControle).Assembly.GetType("Controle.Controller.LojasController");

        public ComunicacaoBalancasTests()
        {
            Alnolor.Componentes.Logger.Logger.ArquivoLog = "LOG.TXT";
        }

        private static void Chama(string metodo)
        {
            object lojas = TipoLojas.GetProperty("Instancia").GetValue(null);
            TipoLojas.GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(lojas, new object[0]);
        }

        private static int Conta(string sql)
        {
            return Convert.ToInt32(Banco.Executa("i6_loja1", sql));
        }

        private static Process Balanca(int porta, string pasta)
        {
            Process processo = Process.Start(new ProcessStartInfo("mono", "Balanca.exe servidor " + porta + " " + pasta) { UseShellExecute = false, RedirectStandardOutput = true });
            processo.StandardOutput.ReadLine();
            return processo;
        }

        /// <summary>Põe na fila o pedido 501 para a balança 1 com as opções dadas (tipo de dado, opção).</summary>
        private static void PoeNaFila(int tipoConfiguracao, string opcoes)
        {
            Banco.Executa("i6_loja1", "INSERT INTO TBCONFCOMUNICACAO VALUES ('501', CURRENT_TIMESTAMP, " + tipoConfiguracao + ", 'TESTE', 'TESTE', 0, 0, 0); " +
                "INSERT INTO TBOPCOESCOMUNICACAO VALUES " + opcoes + "; INSERT INTO TBCONFCOMUNICACAOBALANCA (CFC_CODIGO, BAL_CODIGO) VALUES ('501', 1); " +
                "INSERT INTO TBFILACOMUNICACAO (CFC_CODIGO, FCO_DATA, FCO_ESTADO) VALUES ('501', CURRENT_TIMESTAMP, 0)");
        }

        private static void Executa(string oQue)
        {
            Chama("Inicializa");
            try
            {
                DateTime limite = DateTime.Now.AddSeconds(60);
                while (Conta("SELECT COUNT(*) FROM TBFILACOMUNICACAO WHERE FCO_ESTADO IN (0, 8)") > 0)
                {
                    Assert.True(DateTime.Now < limite, oQue);
                    Thread.Sleep(500);
                }
            }
            finally
            {
                Chama("Encerra");
                Thread.Sleep(3000);
            }
        }

        [Fact]
        public void CargaCompletaChegaNaBalanca()
        {
            Banco.Cria("i6_loja1");
            string pasta = Banco.PastaDados("i6_cargas", "1|Loja 1|" + Banco.StringConexao("i6_loja1"));
            Banco.Executa("i6_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_PORTA) VALUES (1, '127.0.0.1', 47101); " +
                "INSERT INTO TBSUPERVISAOITENS (ITN_CODIGO, ITN_DESCRITIVO, ITN_PRECO, DEP_CODIGO) VALUES (10, 'PAO FRANCES', 12.90, 1), (11, 'QUEIJO', 45.50, 2); " +
                "INSERT INTO TBSUPERVISAOITEMBALANCA (BAL_CODIGO, ITN_CODIGO) VALUES (1, 10), (1, 11); INSERT INTO TBPERCENTUALGLACIAMENTO VALUES (1, 5)");
            PoeNaFila(1, "('501', 1, 1)");
            using (Process balanca = Balanca(47101, pasta))
            {
                try
                {
                    Executa("carga na fila executada");
                }
                finally
                {
                    balanca.Kill();
                }
            }
            string recebido = File.ReadAllText(Path.Combine(pasta, "balanca_47101.txt"));
            Assert.Contains("ItemTO|Preco=12.90;CodDepartamento=1;Descricao=PAO FRANCES", recebido);
            Assert.Contains("Descricao=QUEIJO", recebido);
            Assert.Contains("PercentualGlaciamentoTO|Percentual=5", recebido);
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBFILACOMUNICACAO WHERE FCO_ESTADO = 10"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBCONFCOMUNICACAOBALANCA WHERE CCB_ESTADO = 20 AND CCB_PROGRESSO = 100"));
            Assert.Equal(1, Conta("SELECT BAL_NUMEROCARGABALANCA FROM TBBALANCA"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBTAXATRANSMISSAOBALANCA WHERE TTB_BYTES > 0"));
            Assert.Contains(File.ReadAllLines(Path.Combine(pasta, "TXTRES.TXT")), l => l.StartsWith("S;01;"));
        }
    }
}
