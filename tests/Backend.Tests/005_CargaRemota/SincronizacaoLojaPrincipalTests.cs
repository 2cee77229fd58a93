/*
 * Tests of replication through a main store: a scheduled order in the central copies every data
 * group from the main store into each branch. Round-trip tests call MGVService export and import
 * methods directly between two stores. The first test configures the central, seeds one row per
 * group in the main store, and breaks one branch on purpose by dropping a table. It then runs the
 * scheduling and order controllers, checks both branches, the order details and a failure e-mail
 * caught by a local SMTP server. The round-trip tests open an import on store 2, export from store
 * 1, import the results and read the destination tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.WCF;
using Backend.Tests.Part008;
using CargaRemota.Controller;
using Xunit;
using static Backend.Tests.Programa;

namespace Backend.Tests.Part005
{
    /// <summary>
    /// Pedidos de sincronização via loja principal: o serviço na central agenda e processa o pedido; cada grupo de
    /// dados sai do banco da loja principal pelo MGVService e entra no banco de cada filial. Os controladores de
    /// pedidos são ligados como o LojasController do serviço os liga na central; são únicos no processo, por isso o teste
    /// os para antes e depois.
    /// </summary>
    [Collection("Registro")]
    public class SincronizacaoLojaPrincipalTests
    {
        public SincronizacaoLojaPrincipalTests()
        {
            // Same static reset as the remote-load tests, repeated for each test.
            Logger.VersaoApp = "1.6.222";
            Logger.NomeAplicacao = "CargaRemota";
            Logger.ArquivoLog = "LOG.TXT";
            InformacoesMGV.ModoCentral = false;
            InformacoesMGV.LojaLogada = null;
        }

        private static string Consulta(string banco, string sql)
        {
            // Convert.ToString turns a missing row or a NULL into "".
            return Convert.ToString(Banco.Executa(banco, sql));
        }

        [Fact]
        public void PedidoAgendadoCopiaOsGruposParaAsFiliaisEAvisaAFalhaPorEmail()
        {
            foreach (string banco in new[] { "s9_central", "s9_loja1", "s9_loja2", "s9_loja3" })
                Banco.Cria(banco);
            // Code -1 is the central; |P marks store 1 as the main store, and stores 2 and 3 are
            // its branches.
            Banco.PastaDados("s9-sincronizacao", "-1|Central|" + Banco.StringConexao("s9_central"), "1|Principal|" + Banco.StringConexao("s9_loja1") + "|P",
                "2|Filial 2|" + Banco.StringConexao("s9_loja2"), "3|Filial 3|" + Banco.StringConexao("s9_loja3"));
            // The store list and central mode are read again from the folder just written.
            Alnolor.MGV6.Negocio.Persistencia.LojaNegocio.ObtemLojasConfiguradas();
            InformacoesMGV.VerificaSeEModoCentral();
            // Both controllers are single per process and may still be running from another test,
            // so they are stopped before this one configures and starts them.
            PedidoSincronizacaoController.Instancia.Encerra();
            AgendamentoDoPedidoController.Instancia.Encerra();
            // Every data type value, listed once even if two enum names share a number, joined
            // with ';'.
            string tipos = string.Join(";", Enum.GetValues(typeof(TipoDadoEnum)).Cast<int>().Distinct());
            // E-mail account 7 points at the local SMTP on 23001; the main-store configuration
            // replicates all types every 0 minutes and sends a failure e-mail through account 7.
            Banco.Executa("s9_central", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_UTILIZACFGSERVIDORESCENTRALIZADA, CSI_IPCARGAREMOTA, CSI_PALAVRACHAVEWS) VALUES (1, 1, '127.0.0.1', 'chave'); " +
                "INSERT INTO TBCONTAEMAIL (CEM_CODIGO, CEM_SERVIDOR, CEM_PORTA, CEM_REMETENTE, CEM_DESTINATARIO) VALUES (7, '127.0.0.1', 23001, 'mgv@central', 'gerente@central'); " +
                "INSERT INTO TBCONFIGURACAOLOJAPRINCIPAL (CLP_CODIGO, CLP_HABILITAREPLICACAO, CLP_TIPOSDEDADOS, CLP_ATUALIZAPORINTERVALO, CLP_INTERVALOFIXO, CLP_MINUTOS, CLP_ENVIAREMAILFALHA, CLP_CODIGOEMAIL) " +
                "VALUES (1, 1, @tipos, 1, 1, 0, 1, 7)", new SqlParameter("@tipos", tipos));
            // Um registro de cada grupo de dados na loja principal, pela tabela (com as colunas que não têm valor padrão).
            string[] grupos = { "TBTIPOBALANCA VALUES (5, 'Prix 5')", "TBLIMITEDADOS VALUES (1, 5, 3000)", "TBDEPARTAMENTO VALUES (1, 'Hortifruti')",
                "TBPARAMETROBALANCA VALUES (1, 'Padrão')", "TBMENSAGEMPUBLICITARIA VALUES (4, '2026-12-01')", "TBMENSAGEMLINHA VALUES (4, 1, 'Oferta')",
                "TBMIDIA VALUES (501, 'Vídeo', 'v.mp4')", "TBCAMPOEXTRA2 VALUES (1, 'b')", "TBCAMPOEXTRA3 VALUES (1, 'c')", "TBCAMPOEXTRA4 VALUES (1, 'd')",
                "TBINFOEXTRA VALUES (1, 'e')", "TBCONSERVACAO VALUES (1, 'f')", "TBFORNECEDOR VALUES (1, 'g')", "TBFRACIONADOR VALUES (1, 'h')",
                "TBTARA VALUES (1, 'Pote', 0.05)", "TBSUPERVISAOINFONUTRI VALUES (1, 'Fruta', '100 g', 89)", "TBPERCENTUALGLACIAMENTO VALUES (1, 12.50)",
                "TBIMAGEM VALUES (1, 'Logo', 0, 'logo.bmp')", "TBTECLADO VALUES (1, 'Frutas')", "TBTECLA VALUES (1, 1, 1, 10)",
                "TBTEXTOGENERICO VALUES (1, CURRENT_TIMESTAMP, 'Bom dia')", "TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP) VALUES (1, '127.0.0.1')",
                "CONFIGURACAO_WIZARD VALUES (1, 'IDIOMA=1')", "TBOPERADOR (OPE_OPERADOR, OPE_SENHA) VALUES ('ana', '1')" };
            // Store 1 also gets item 10 and a TBCAMPOEXTRA1 row, which store 3 cannot receive once
            // that table is dropped.
            Banco.Executa("s9_loja1", "INSERT INTO TBSUPERVISAOITENS (ITN_CODIGO, ITN_DESCRITIVO, ITN_PRECO, DEP_CODIGO) VALUES (10, 'Banana', 5.00, 1); INSERT INTO TBCAMPOEXTRA1 VALUES (1, 'Extra um'); INSERT INTO " + string.Join("; INSERT INTO ", grupos));
            // One text made of each group table's count, the table name being the first word of
            // its entry; with 24 groups the expected result is 24 ones, and a table with 2 rows
            // would put a 2 in its place.
            string contagens = "SELECT " + string.Join(" || ", grupos.Select(g => "CAST((SELECT COUNT(*) FROM " + g.Split(' ')[0] + ") AS VARCHAR(5))"));
            // Branch 2 already has item 10 as 'Velha' at 1.00, which the replication must
            // overwrite.
            Banco.Executa("s9_loja2", "INSERT INTO TBSUPERVISAOITENS (ITN_CODIGO, ITN_DESCRITIVO, ITN_PRECO) VALUES (10, 'Velha', 1.00)");
            // Without TBCAMPOEXTRA1, branch 3 finishes with inconsistencies, which triggers the
            // e-mail.
            Banco.Executa("s9_loja3", "DROP TABLE TBCAMPOEXTRA1");

            using (ServidorSmtp smtp = new ServidorSmtp(23001))
            {
                FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.EspelhoLojaPrincipal);
                // Scheduling starts first, then the order controller that processes the scheduled
                // order.
                AgendamentoDoPedidoController.Instancia.Inicializa();
                PedidoSincronizacaoController.Instancia.Inicializa();
                try
                {
                    Espera(() => Consulta("s9_central", "SELECT PSI_STATUS FROM TBPEDIDOSINCRONIZACAO WHERE PSI_CODIGO = 1") == ((int)StatusPedidoSincronizacaoEnum.Finalizado).ToString(), "pedido agendado e processado");
                    foreach (string filial in new[] { "s9_loja2", "s9_loja3" })
                    {
                        Assert.Equal("Banana|5.00|1", Consulta(filial, "SELECT ITN_DESCRITIVO || '|' || CAST(ITN_PRECO AS VARCHAR(20)) || '|' || CAST(DEP_CODIGO AS VARCHAR(5)) FROM TBSUPERVISAOITENS WHERE ITN_CODIGO = 10"));
                        Assert.Equal(new string('1', grupos.Length), Consulta(filial, contagens));
                    }
                    Assert.Equal("Extra um", Consulta("s9_loja2", "SELECT CE1_TEXTO FROM TBCAMPOEXTRA1"));
                    Assert.Equal("Finalizado", Consulta("s9_central", "SELECT STATUS FROM TBPEDIDOSINCRONIZACAODETALHE WHERE LOJA = 2"));
                    // The detail message starts with the database error about the missing table.
                    Assert.StartsWith("FinalizadoComInconsistencias|relation \"tbcampoextra1\"", Consulta("s9_central", "SELECT STATUS || '|' || MENSAGEM FROM TBPEDIDOSINCRONIZACAODETALHE WHERE LOJA = 3"));
                    // Single requires exactly one e-mail, whose decoded text must name the
                    // recipient, hold a table, and mention the missing table.
                    string email = smtp.Espera(1, 60).Single().Decodificado;
                    Assert.Contains("gerente@central", email);
                    Assert.Contains("</thead>", email);
                    Assert.Contains("tbcampoextra1", email);
                }
                finally
                {
                    PedidoSincronizacaoController.Instancia.Encerra();
                    AgendamentoDoPedidoController.Instancia.Encerra();
                    FuncionalidadesSistemaNegocio.Permite(FuncionalidadesSistemaEnum.EspelhoLojaPrincipal, false);
                }
            }
        }

        /// <summary>Bancos das duas lojas da ida e volta; a importação é aberta na loja 2.</summary>
        private static int AbreImportacao(MGVService servico)
        {
            // Recreates both databases on every call, so each round-trip test starts empty.
            Banco.Cria("s9_rt1");
            Banco.Cria("s9_rt2");
            Banco.PastaDados("s9-idaevolta", "1|Origem|" + Banco.StringConexao("s9_rt1"), "2|Destino|" + Banco.StringConexao("s9_rt2"));
            Alnolor.MGV6.Negocio.Persistencia.LojaNegocio.ObtemLojasConfiguradas();
            // Opens the import on store 2; the returned code ties the later Importa calls to it,
            // while exports read store 1.
            return servico.IniciaImportacao(2, "chave", 1, 3).Codigo;
        }

        [Fact]
        public void TextosMensagensETecladosComSuasLinhasVaoDeUmaLojaParaOutra()
        {
            using (MGVService servico = new MGVService())
            {
                int importacao = AbreImportacao(servico);
                Banco.Executa("s9_rt1", "INSERT INTO TBCAMPOEXTRA2 VALUES (3, 'Lote'); INSERT INTO TBMENSAGEMPUBLICITARIA VALUES (4, '2026-12-01'); " +
                    "INSERT INTO TBMENSAGEMLINHA VALUES (4, 1, 'Oferta'); INSERT INTO TBMENSAGEMLINHA VALUES (4, 2, 'do dia'); " +
                    "INSERT INTO TBTECLADO VALUES (2, 'Frutas'); INSERT INTO TBTECLA VALUES (2, 1, 5, 10); INSERT INTO TBINFLAYERTECLADO VALUES (2, 1, 'Base', 1)");
                // Stale destination rows, a third message line and a key on the same keyboard,
                // must be replaced by the imported data.
                Banco.Executa("s9_rt2", "INSERT INTO TBMENSAGEMLINHA VALUES (4, 3, 'antiga'); INSERT INTO TBTECLA VALUES (2, 1, 9, 99)");
                IEnumerable<CampoExtra2TO> textos;
                IEnumerable<MensagemPublicitariaTO> mensagens;
                IEnumerable<TecladoTO> teclados;
                servico.ExportaCampoExtra2("chave", 1, out textos);
                servico.ExportaMensagensPromocionais("chave", 1, out mensagens);
                servico.ExportaTeclado("chave", 1, out teclados);
                // An empty result means no errors for that group.
                Assert.Empty(servico.ImportaCampoExtra2(importacao, textos));
                Assert.Empty(servico.ImportaMensagensPromocionais(importacao, mensagens));
                Assert.Empty(servico.ImportaTeclado(importacao, teclados));
                Assert.Equal("Lote", Consulta("s9_rt2", "SELECT CE2_TEXTO FROM TBCAMPOEXTRA2 WHERE CE2_CODIGO = 3"));
                Assert.Equal("Oferta do dia", Consulta("s9_rt2", "SELECT STRING_AGG(MLI_TEXTO, ' ' ORDER BY MLI_LINHA) FROM TBMENSAGEMLINHA WHERE MPU_CODIGO = 4"));
                Assert.Equal("Frutas|5:10|Base", Consulta("s9_rt2", "SELECT TEC_DESCRICAO || '|' || (SELECT STRING_AGG(TCL_POSICAO || ':' || ITN_CODIGO, ',') FROM TBTECLA) || '|' || (SELECT ILT_DESCRICAO FROM TBINFLAYERTECLADO WHERE ILT_MAISVENDIDO = 1) FROM TBTECLADO"));
            }
        }

        [Fact]
        public void MidiasConfiguracaoEWizardVaoDeUmaLojaParaOutra()
        {
            using (MGVService servico = new MGVService())
            {
                int importacao = AbreImportacao(servico);
                Banco.Executa("s9_rt1", "INSERT INTO TBMIDIA VALUES (501, 'Vídeo', 'v.mp4'); INSERT INTO TBTIPOBALANCA VALUES (5, 'Prix 5'); INSERT INTO TBLIMITEDADOS VALUES (1, 5, 3000); " +
                    "INSERT INTO CONFIGURACAO_WIZARD VALUES (1, 'IDIOMA=2')");
                // The extra scale type 9 must be gone after import, since the check aggregates all
                // rows and expects only Prix 5.
                Banco.Executa("s9_rt2", "INSERT INTO TBTIPOBALANCA VALUES (9, 'Sobra')");
                IEnumerable<int> codigos;
                MidiaTO midia, inexistente;
                DataSet configuracao;
                string wizard;
                servico.ExportaMidias("chave", 1, out codigos);
                // Null means success; the single code is media 501.
                Assert.Null(servico.ExportaMidia("chave", 1, codigos.Single(), out midia));
                // A missing code returns a message that includes the code asked for.
                Assert.Contains("999", servico.ExportaMidia("chave", 1, 999, out inexistente).Msg);
                servico.ExportaConfiguracaoMGV("chave", 1, out configuracao);
                servico.ExportaConfiguracoesWizard("chave", 1, out wizard);
                Assert.Empty(servico.ImportaMidia(importacao, midia));
                Assert.Empty(servico.ImportaConfiguracaoMGV(importacao, configuracao));
                Assert.Empty(servico.ImportaWizardGlobal(importacao, wizard));
                Assert.Equal("v.mp4", Consulta("s9_rt2", "SELECT MID_ARQUIVO FROM TBMIDIA WHERE MID_CODIGO = 501"));
                Assert.Equal("Prix 5|3000", Consulta("s9_rt2", "SELECT STRING_AGG(TBA_NOME, ',') || '|' || (SELECT CAST(LDA_NUMMAXLINHAS AS VARCHAR(10)) FROM TBLIMITEDADOS) FROM TBTIPOBALANCA"));
                // The wizard row for type 1 holds the origin's IDIOMA=2.
                Assert.Equal("IDIOMA=2", Consulta("s9_rt2", "SELECT CONFIGURACOES FROM CONFIGURACAO_WIZARD WHERE TIPO_APP = 1"));
            }
        }
    }
}
