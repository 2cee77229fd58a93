/*
 * Checks that the remaining data types and the scale reports travel through a queued request.
 * CriaLoja sets up d6_loja1 with a TCP scale on a given port and a file-based scale 2, both linked
 * to request '501'. Each test then adds entity rows, starts the stub scale and hands it to
 * Executa, which queues the request, runs it and kills the process. Results are read from the TCP
 * transcript balanca_<port>.txt, from text files under FTP/002 and from state columns in the
 * database.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using static Backend.Tests.Part008.ServicoControle;

namespace Backend.Tests.Part008
{
    /// <summary>
    /// Os demais tipos de dado (campos extras 2-4, fracionadores, conservação, fornecedores, informação extra, taras,
    /// mídias, teclado, mensagem, configuração, texto genérico, imagens das etiquetas) numa carga na fila, e os relatórios das balanças, pelo LojaController
    /// que o srvControle inicia, com balanças do stand-in stubs/Balanca.
    /// </summary>
    [Collection("Registro")]
    public class DadosBalancasTests
    {

        public DadosBalancasTests()
        {
            Alnolor.Componentes.Logger.Logger.ArquivoLog = "LOG.TXT";
        }

        private static int Conta(string sql)
        {
            return Convert.ToInt32(Banco.Executa("d6_loja1", sql));
        }

        /// <summary>Loja 1 com a balança TCP 1 (na porta dada) e a balança FTP 2, ambas no pedido 501 (do tipo dado; 6 = ENC marca os enviados).</summary>
        private static string CriaLoja(int porta, int tipo, string opcoes)
        {
            Banco.Cria("d6_loja1");
            string pasta = Banco.PastaDados("d6_cargas", "1|Loja 1|" + Banco.StringConexao("d6_loja1"));
            // Scale 1 is reached over TCP at 127.0.0.1. Scale 2, with BAL_MEIOCOMUNICACAO 2, gets
            // its load as files under FTP/002. The request type is passed as a parameter, while
            // opcoes is concatenated and must be a complete VALUES list.
            Banco.Executa("d6_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_PORTA) VALUES (1, '127.0.0.1', @porta); INSERT INTO TBBALANCA (BAL_CODIGO, BAL_MEIOCOMUNICACAO) VALUES (2, 2); " +
                "INSERT INTO TBCONFCOMUNICACAO (CFC_CODIGO, CFC_DATA, CFC_TIPO, CFC_PROGRAMA, CFC_SOLICITANTE, CFC_SIMULTANEIDADE, AGE_CODIGO, BAL_CODIGO) VALUES ('501', CURRENT_TIMESTAMP, @tipo, 'TESTE', 'TESTE', 0, 0, 0); " +
                "INSERT INTO TBOPCOESCOMUNICACAO VALUES " + opcoes + "; INSERT INTO TBCONFCOMUNICACAOBALANCA (CFC_CODIGO, BAL_CODIGO) VALUES ('501', 1), ('501', 2)",
                new SqlParameter("@porta", porta), new SqlParameter("@tipo", tipo));
            return pasta;
        }

        private static void Executa(Process balanca, string oQue)
        {
            // The queue row is added here, not in CriaLoja. After the queue is cleared, the same
            // setup can be run again with a new queue row.
            Banco.Executa("d6_loja1", "INSERT INTO TBFILACOMUNICACAO (CFC_CODIGO, FCO_DATA, FCO_ESTADO) VALUES ('501', CURRENT_TIMESTAMP, 0)");
            try
            {
                ExecutaFila(Loja(1));
                Assert.True(Conta("SELECT COUNT(*) FROM TBFILACOMUNICACAO WHERE FCO_ESTADO IN (0, 8)") == 0, oQue);
            }
            finally
            {
                // Kills the process it was given even when the run or the assertion fails, freeing
                // the port for a later start on it.
                balanca.Kill();
            }
        }

        /// <summary>
        /// Carga completa de todos os tipos de dado e da configuração: a balança TCP recebe os registros, a FTP os arquivos de cada entidade;
        /// os registros alterados ficam marcados como enviados e as exclusões pendentes somem.
        /// </summary>
        [Fact]
        public void CargaCompletaLevaOsDemaisTiposDeDado()
        {
            string pasta = CriaLoja(21001, 6, "('501', 3, 1), ('501', 4, 1), ('501', 5, 1), ('501', 6, 1), ('501', 7, 1), ('501', 8, 1), ('501', 9, 1), ('501', 11, 1), ('501', 21, 1), ('501', 22, 1), ('501', 25, 1), ('501', 42, 1), ('501', 29, 1), ('501', 33, 3)");
            // Each entry is table|link table|tag. For example, "CAMPOEXTRA2|BALCE2|CE2" inserts
            // text 5 "TEXTO CE2" and links it to scales 1 and 2 with state 2. It also adds a
            // pending deletion of code 9 for scale 1 in TBEXCLUSAOBALCE2.
            string[] tabelas = { "CAMPOEXTRA2|BALCE2|CE2", "CAMPOEXTRA3|BALCE3|CE3", "CAMPOEXTRA4|BALCE4|CE4", "FRACIONADOR|BALFRA|FRA", "CONSERVACAO|BALCON|CON", "FORNECEDOR|BALFOR|FOR", "INFOEXTRA|BALIE|IE" };
            foreach (string t in tabelas)
            {
                string[] n = t.Split('|');
                Banco.Executa("d6_loja1", "INSERT INTO TB" + n[0] + " VALUES (5, @texto); INSERT INTO TBSUPERVISAO" + n[1] + " VALUES (1, 5, 2), (2, 5, 2); INSERT INTO TBEXCLUSAO" + n[1] + " VALUES (1, 9)", new SqlParameter("@texto", "TEXTO " + n[2]));
            }
            // Adds keyboard 1 with two keys, a tare, a media file, parameter set 3, an operator, a
            // one-line message and a generic text. All are linked to the scales through BAL_
            // columns or link tables.
            Banco.Executa("d6_loja1", "UPDATE TBBALANCA SET BAL_CODTECLADO = 1, BAL_CODMSGPUBLICITARIA = 1, BAL_CODTEXTO = 1; INSERT INTO TBTECLA VALUES (1, 1, 1, 10), (1, 2, 5, 11); " +
                "INSERT INTO TBTARA VALUES (1, 'BANDEJA', 0.015); INSERT INTO TBSUPERVISAOBALTARA VALUES (1, 1), (2, 1); INSERT INTO TBMIDIA VALUES (7, 'OFERTA', 'oferta.jpg'); INSERT INTO TBSUPERVISAOBALMIDIA VALUES (1, 7, 0), (2, 7, 0); " +
                "UPDATE TBBALANCA SET BAL_CODPARAMETRO = 3; INSERT INTO TBPARAMETROBALANCA VALUES (3, 'PADRAO'); INSERT INTO TBOPERADOR (OPE_OPERADOR, OPE_SENHA) VALUES ('OPE1', 'S1'); " +
                "INSERT INTO TBMENSAGEMPUBLICITARIA VALUES (1, CURRENT_TIMESTAMP); INSERT INTO TBMENSAGEMLINHA VALUES (1, 1, 'LEVE 3 PAGUE 2'); INSERT INTO TBTEXTOGENERICO VALUES (1, CURRENT_TIMESTAMP, 'BOM DIA')");
            // Store label set 1 points to label 5, and label 6 names 5 as its principal. Image 1
            // with file logo.bmp is linked to both scales; the file is written next.
            Banco.Executa("d6_loja1", "UPDATE TBBALANCA SET ETL_CODIGO = 1; INSERT INTO TBETIQUETALOJA VALUES (1, 'PADRAO', 5); INSERT INTO TBETIQUETA (ETQ_CODIGO, ETQ_NUMERO, ETQ_TIPO, ETQ_PRINCIPAL, ETQ_XIMGCABECALHO) VALUES (5, 2, 1, 0, 40), (6, 3, 0, 5, 50); " +
                "INSERT INTO TBIMAGEM VALUES (1, 'LOGO', 0, 'logo.bmp'); INSERT INTO TBSUPERVISAOBALIMAGEM VALUES (1, 1), (2, 1)");
            // A 30-byte file starting with "BM", with 8 at offset 18 and 4 at offset 22. The
            // assertions expect width 8 and height 4 back, and the transfer file carries all 30
            // bytes in Base64.
            byte[] bitmap = new byte[30];
            bitmap[0] = (byte)'B';
            bitmap[1] = (byte)'M';
            bitmap[18] = 8;
            bitmap[22] = 4;
            File.WriteAllBytes(Path.Combine(pasta, "logo.bmp"), bitmap);
            string pastaFtp = Path.Combine(pasta, "FTP", "002");
            // The process is passed straight to Executa, which kills it after the run.
            Executa(IniciaBalanca(21001, pasta), "carga completa executada");

            string recebido = File.ReadAllText(Path.Combine(pasta, "balanca_21001.txt"));
            foreach (string esperado in new[] { "CampoExtra2TO|Texto=TEXTO CE2;Codigo=5", "CampoExtra4TO|Texto=TEXTO CE4", "FracionadorTO|Texto=TEXTO FRA", "ConservacaoTO|Texto=TEXTO CON",
                "FornecedorTO|Texto=TEXTO FOR", "InformacaoExtraTO|Texto=TEXTO IE", "TaraTO|Descricao=BANDEJA;Peso=0.015", "MidiaTO|Descricao=OFERTA;Arquivo=oferta.jpg",
                "TeclaTO|Layer=2;Posicao=5;CodItem=11", "ParametroBalancaTO|Descricao=PADRAO;Codigo=3", "ImagemEtiquetaTO|Largura=8;Altura=4;CodigoDaImagemNaTabelaImagem=1;EtiquetaCodigo=6;ImagemCodigo=246;PosX=50", "OperadorTO|Operador=OPE1", "DadosParaRedeFastTO|", "MensagemLinhaTO|Linha=1;Texto=LEVE 3 PAGUE 2", "TextoGenericoTO|Codigo=1", "TextoGenerico=BOM DIA" })
                Assert.Contains(esperado, recebido);
            // Scale 2 gets one file per entity, one pipe-separated line per record: code and text,
            // or code, description and value.
            Assert.Equal(new[] { "5|TEXTO CE3" }, File.ReadAllLines(Path.Combine(pastaFtp, "CE3.TXT")));
            Assert.Equal(new[] { "5|TEXTO FOR" }, File.ReadAllLines(Path.Combine(pastaFtp, "FRN.TXT")));
            Assert.Equal(new[] { "1|BANDEJA|0.015" }, File.ReadAllLines(Path.Combine(pastaFtp, "TARA.TXT")));
            Assert.Equal(new[] { "7|OFERTA|oferta.jpg" }, File.ReadAllLines(Path.Combine(pastaFtp, "MIDIAS.TXT")));
            // The first transfer line ends with the Base64 of the 30 bytes written above, so any
            // change to the bitmap changes this expected value.
            Assert.Equal("245|5|0|40|0|8|4|" + Convert.ToBase64String(bitmap), File.ReadAllLines(Path.Combine(pastaFtp, "TRANSFERENCIAIMAGEM.TXT"))[0]);
            // Links sent in state 2 must no longer be in state 2. Pending deletions must be gone
            // after the load.
            Assert.Equal(0, Conta("SELECT COUNT(*) FROM TBSUPERVISAOBALCE2 WHERE BCE_ESTADO = 2") + Conta("SELECT COUNT(*) FROM TBSUPERVISAOBALFOR WHERE BFO_ESTADO = 2"));
            Assert.Equal(0, Conta("SELECT COUNT(*) FROM TBEXCLUSAOBALCON"));
            // Both scales of the request, TCP and file-based, reach state 20.
            Assert.Equal(2, Conta("SELECT COUNT(*) FROM TBCONFCOMUNICACAOBALANCA WHERE CCB_ESTADO = 20"));
        }

        /// <summary>
        /// Relatórios que a balança manda antes da carga (captura de zero, transações, vendas acumuladas, DMP) ficam no banco;
        /// a balança com dados DMP de outra loja não recebe a carga, e com os desta loja recebe e deixa de ter dados DMP.
        /// </summary>
        [Fact]
        public void RelatoriosEAutorizacaoPorDadosDMP()
        {
            string pasta = CriaLoja(21002, 1, "('501', 1, 1)");
            // Scale 2 is removed from the request. Item 11, with ITN_TIPOVENDA 2, is not linked to
            // scale 1; only item 10 is.
            Banco.Executa("d6_loja1", "DELETE FROM TBCONFCOMUNICACAOBALANCA WHERE BAL_CODIGO = 2; INSERT INTO TBSUPERVISAOITENS (ITN_CODIGO, ITN_DESCRITIVO, ITN_PRECO, ITN_TIPOVENDA) VALUES (10, 'PAO', 12.90, 0), (11, 'BOLO', 45.50, 2); " +
                "INSERT INTO TBSUPERVISAOITEMBALANCA (BAL_CODIGO, ITN_CODIGO) VALUES (1, 10)");
            string relatorios = Path.Combine(pasta, "balanca_21002.relatorios");
            // Reports the stub sends before the load: DMP store 7, zero capture 0.25, 42
            // transactions at hour 10, and accumulated sales for items 10 and 11. The store code
            // here is 1, so DMP 7 makes the service refuse the load.
            File.WriteAllLines(relatorios, new[] { "DMP|7", "CAPTURAZERO|0.25", "TRANSACOES|10|42", "ACUMULADO|10|12.90|0|1.500|3", "ACUMULADO|11|45.50|2|0|2" });
            Process balanca = IniciaBalanca(21002, pasta);
            // A refused load still passes Executa, which only requires that no queue row stays in
            // state 0 or 8.
            Executa(balanca, "carga recusada");
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBTOLERANCIA WHERE BAL_CODIGO = 1 AND TOL_VALOR = 0.25"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBTRANSACOES WHERE BAL_CODIGO = 1 AND TRS_HORA = 10 AND TRS_TRANSACOES = 42"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBACUMULADOS WHERE ITN_CODIGO = 10 AND ACM_PESO = 1.5 AND ACM_QUANTIDADE = 0 AND ACM_TRANSACOES = 3"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBACUMULADOS WHERE ITN_CODIGO = 11 AND ACM_QUANTIDADE = 2 AND ACM_PESO = 0"));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBBALANCA WHERE BAL_POSSUIDADOSDMP = 1 AND BAL_LOJADMP = 7"));
            // A refused load sends nothing, so no transcript file exists.
            Assert.False(File.Exists(Path.Combine(pasta, "balanca_21002.txt")));

            // DMP store 1 matches this store, so the second run must deliver the load and clear
            // BAL_POSSUIDADOSDMP.
            File.WriteAllLines(relatorios, new[] { "DMP|1" });
            // Clears the first run's queue row so Executa can queue request '501' again.
            Banco.Executa("d6_loja1", "DELETE FROM TBFILACOMUNICACAO");
            balanca = IniciaBalanca(21002, pasta);
            Executa(balanca, "carga autorizada");
            Assert.Contains("Descricao=PAO", File.ReadAllText(Path.Combine(pasta, "balanca_21002.txt")));
            Assert.Equal(1, Conta("SELECT COUNT(*) FROM TBBALANCA WHERE BAL_CODIGO = 1 AND BAL_POSSUIDADOSDMP = 0"));
        }
    }
}
