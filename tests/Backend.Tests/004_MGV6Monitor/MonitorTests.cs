/*
 * Tests the monitor form frPrincipalMonitor against three databases (central and two stores) that
 * a class fixture creates once. Each test writes the store list with Pasta, which also resets the
 * static InformacoesMGV.ModoCentral and LojaLogada. It seeds tables with BancosMonitor.Dados,
 * which first empties a fixed set of tables, then opens the form through ComMonitor. Controls and
 * private fields are read by reflection. Espera pumps Windows messages until a condition holds, so
 * the form's timers run on the test thread. The "Registro" collection keeps these tests from
 * running in parallel with the other registry tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Controller;
using Alnolor.MGV6.Negocio.Persistencia;
using Microsoft.Win32;
using MGV6Monitor;
using Xunit;

namespace Backend.Tests.Part004
{
    /// <summary>
    /// Bancos da central e de duas lojas, criados uma vez; cada teste grava a configuração e, pelas classes dos
    /// serviços, o que eles gravam.
    /// </summary>
    public class BancosMonitor
    {
        /// <summary>
        /// As an xUnit class fixture, this constructor runs once for all tests in MonitorTests.
        /// </summary>
        public BancosMonitor()
        {
            foreach (string banco in new[] { "mon_central", "mon_loja1", "mon_loja2" })
                Banco.Cria(banco);
        }

        /// <summary>
        /// Every table in the list is emptied before sql runs, in the same batch. An empty sql
        /// therefore only clears the tables.
        /// </summary>
        public static void Dados(string banco, string sql, params SqlParameter[] parametros)
        {
            string tabelas = "TBBALANCA, TBTIPOBALANCA, TBETIQUETALOJA, TBSUPERVISAOBALANCA, TBCONFIGURACAOMONITOR, TBCONFIGURACAOAPLICACAO, TBTRANSACAOBALANCA, TBLOGAPLICACAO, TBPOLITICASEGURANCA, TBESTADOIMPORTACAO, TBFILACOMUNICACAO, TBCONFCOMUNICACAO, TBCONFCOMUNICACAOBALANCA, TBOPCOESCOMUNICACAO, TBLOGCARGAREMOTATCP, TBPEDIDOSINCRONIZACAO, TBPEDIDOSINCRONIZACAODETALHE";
            // Produces "DELETE FROM TBBALANCA; DELETE FROM TBTIPOBALANCA; …" and appends "; " plus
            // sql only when sql is non-empty. Any parameters apply to the whole batch.
            Banco.Executa(banco, string.Join("; ", tabelas.Split(',').Select(t => "DELETE FROM " + t.Trim())) + (sql.Length > 0 ? "; " + sql : ""), parametros);
        }
    }

    [Collection("Registro")]
    public class MonitorTests : IClassFixture<BancosMonitor>
    {
        /// <summary>
        /// Each prefix is "code|name|", and the connection string is appended by Pasta. The central
        /// uses code -1.
        /// </summary>
        private const string LOJA1 = "1|Loja 1|", LOJA2 = "2|Loja 2|", CENTRAL = "-1|Central|";
        /// <summary>
        /// The {0} slot takes the alarm sound path through string.Format.
        /// </summary>
        private const string CONFIG_MONITOR = "INSERT INTO TBCONFIGURACAOMONITOR (CMO_CODIGO, CMO_ATIVO, CMO_ARQUIVO_SOM, CMO_TOCAR_SOM, CMO_ABRIR_MONITOR, CMO_EXIBIR_ERRO_LOJA, CMO_EXIBE_NOTIF_SINCRONIZACAO) VALUES (1, 1, '{0}', 1, 1, 1, 1)";

        /// <summary>
        /// The central line goes first when requested. LOJA1 maps to mon_loja1, and any other
        /// prefix maps to mon_loja2.
        /// </summary>
        private static string Pasta(bool central, params string[] lojas)
        {
            var linhas = new List<string>();
            if (central)
                linhas.Add(CENTRAL + Banco.StringConexao("mon_central"));
            linhas.AddRange(lojas.Select(l => l + Banco.StringConexao(l == LOJA1 ? "mon_loja1" : "mon_loja2")));
            string pasta = Banco.PastaDados("monitor", linhas.ToArray());
            // These statics outlive a form, so they are reset here so that one test's mode or
            // logged store does not carry over to the next.
            InformacoesMGV.ModoCentral = central;
            InformacoesMGV.LojaLogada = null;
            return pasta;
        }

        private static T Campo<T>(object objeto, string nome)
        {
            // Looks up public or non-public instance fields. A wrong name yields a null FieldInfo
            // and a NullReferenceException.
            return (T)objeto.GetType().GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(objeto);
        }

        private static string[] Linhas(Control painel)
        {
            // Each panel shows its rows in a ListBox field named lista, and its items are read
            // here as strings.
            return Campo<ListBox>(painel, "lista").Items.Cast<string>().ToArray();
        }

        /// <summary>
        /// Processa as mensagens do formulário até a condição valer ou o tempo acabar.
        /// </summary>
        private static bool Espera(Func<bool> condicao, int segundos = 15)
        {
            DateTime limite = DateTime.Now.AddSeconds(segundos);
            // Application.DoEvents lets the form's timers and events run on this thread between 50
            // ms sleeps.
            while (!condicao() && DateTime.Now < limite)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            // The condition is evaluated again at the end, so the result reflects the final state
            // even if time ran out.
            return condicao();
        }

        /// <summary>
        /// O formulário como Main o inicia (Load o esconde na bandeja); encerrado ao fim.
        /// </summary>
        private static void ComMonitor(Action<frPrincipalMonitor> teste)
        {
            frPrincipalMonitor form = new frPrincipalMonitor();
            try
            {
                form.Show();
                // The form hides itself on Load, so the test waits up to 5 s for that before it
                // starts.
                Espera(() => !form.Visible, 5);
                teste(form);
            }
            finally
            {
                if (!form.IsDisposed)
                {
                    // Setting cancelarSaida to false lets Close really close the form, because
                    // otherwise Close only hides it. This step is skipped when the form was
                    // already closed and disposed, for example through miSair.
                    form.GetType().GetField("cancelarSaida", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, false);
                    form.Close();
                }
                form.Dispose();
            }
        }

        /// <summary>
        /// A funcionalidade liberada neste processo durante a ação (a licença não a dá aqui).
        /// </summary>
        private static void ComPermissao(FuncionalidadesSistemaEnum funcionalidade, Action acao)
        {
            // The grant is revoked in finally, so later tests run without it.
            FuncionalidadesSistemaNegocio.Permite(funcionalidade);
            try
            {
                acao();
            }
            finally
            {
                FuncionalidadesSistemaNegocio.Permite(funcionalidade, false);
            }
        }

        /// <summary>
        /// Um pedido de sincronização da loja 1, feito como o 008 o faz e terminado como o 005 o termina.
        /// </summary>
        private static void PedidoSincronizacao(StatusPedidoSincronizacaoEnum resultado)
        {
            // Creates one request through the controller and uses the returned message as the
            // failure text. It then marks the single pending request as in progress and saves it
            // with the requested final status. Single throws unless exactly one request is
            // pending, so each earlier call must have left nothing pending.
            string mensagem = null;
            using (PedidoDeSincronizacaoController controle = new PedidoDeSincronizacaoController())
                Assert.True(controle.FazPedidoDeSincronizacaoCargaBalanca(LojaNegocio.RetornaLoja(1), TipoDeSincronizacaoEnum.ViaLojaPrincipal, ref mensagem, TipoDePedidoEnum.Imediato), mensagem);
            using (PedidoSincronizacaoNegocio negocio = new PedidoSincronizacaoNegocio(InformacoesMGV.CodigoLojaOuMatriz()))
            {
                negocio.Entidade = negocio.SelecionaPedidosPendentes().Single();
                negocio.AtualizaStatus(StatusPedidoSincronizacaoEnum.EmAndamentoSicronismo, negocio.Entidade.Codigo);
                negocio.Codigo = negocio.Entidade.Codigo;
                negocio.Entidade.StatusDoPedido = resultado;
                negocio.Salva();
            }
        }

        [Fact]
        public void CentralMostraAsLojasEAvisaLojaComFalha()
        {
            // Central mode with both stores, and no alarm sound in the central's configuration.
            Pasta(true, LOJA1, LOJA2);
            BancosMonitor.Dados("mon_central", string.Format(CONFIG_MONITOR, ""));
            LoggerApp.GeraLog("Carga enviada", CategoriaLogAplicacao.AVISO, true, false);
            LoggerApp.GeraLog("Erro interno", CategoriaLogAplicacao.ERRO, true, false);
            // Store 1 gets balances with states 1 and 3, and store 2 a single balance with state
            // 1. These lead to the "Falha" and "Atualizada" rows expected below.
            BancosMonitor.Dados("mon_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ESTADO_ULTIMA_COM) VALUES (1, 1), (2, 3)");
            BancosMonitor.Dados("mon_loja2", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ESTADO_ULTIMA_COM) VALUES (1, 1)");
            ComMonitor(form =>
            {
                Assert.False(form.Visible);
                // The two fixed entries come before the stores, which are shown as "code - name".
                Assert.Equal(new[] { "Todas as lojas", "Sincronização das lojas", "1 - Loja 1", "2 - Loja 2" }, Campo<ComboBox>(form, "cbLojas").Items.Cast<object>().Select(i => Campo<ComboBox>(form, "cbLojas").GetItemText(i)));
                Assert.Contains("Global", form.Text);

                ListView lista = Campo<ListView>(form, "listViewBalancas");
                Assert.True(Espera(() => lista.Items.Count == 2, 20));
                Assert.Equal(new[] { "1 - Falha|6", "2 - Atualizada|5" }, lista.Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.ImageIndex));
                // The failing store turns on the failure-warning timer, which then shows its
                // notice in the tray text.
                Assert.True(Campo<System.Windows.Forms.Timer>(form, "tmAvisoLojaComFalha").Enabled);
                NotifyIcon icone = Campo<NotifyIcon>(form, "notifyIcon");
                Assert.True(Espera(() => icone.Text.Contains("» Loja com problema"), 3));
                string[] log = Campo<DataGridView>(form, "dgvLog").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value.ToString()).ToArray();
                Assert.Contains("Carga enviada", log);
                Assert.DoesNotContain("Erro interno", log);
            });
        }

        [Fact]
        public void LojaMostraBalancasEDetalhesDaSelecionada()
        {
            // Store mode with a single store. Balance 1 has a label, a load number and a
            // supervision row. Balance 2 has none of these and no last-contact date.
            Pasta(false, LOJA1);
            BancosMonitor.Dados("mon_loja1", "INSERT INTO TBTIPOBALANCA VALUES (1, 'Prix 6'); INSERT INTO TBETIQUETALOJA VALUES (5, 'Etiqueta 60x40'); "
                + "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_OBSERVACAO, BAL_ENDERECOIP, TBA_CODIGO, ETL_CODIGO, BAL_ESTADO_ULTIMA_COM, BAL_NUMEROCARGABALANCA, BAL_NUMEROCARGAPROGRAMA, BAL_NUMERO_ETIQUETA_IMPRESSA, BAL_VERSAO, BAL_DATAULTIMACOMUNICACAOGW) "
                + "VALUES (1, 'Açougue', '127.0.0.1', 1, 5, 1, 42, 43, 1234, '2.1.0', '2026-12-13 10:20:30'), (2, 'Padaria', '127.0.0.1', 1, NULL, 3, 7, 8, 55, '2.0.9', NULL); "
                + "INSERT INTO TBSUPERVISAOBALANCA VALUES (1, 44, NULL)");
            ComMonitor(form =>
            {
                Assert.Equal("1 - Loja 1", Campo<Label>(form, "lblLojaNome").Text);
                ListView lista = Campo<ListView>(form, "listViewBalancas");
                Assert.True(Espera(() => lista.Items.Count == 2 && Campo<Label>(form, "lbEndRede").Text != ""));
                Assert.Equal(new[] { "01 - Atualizada|1", "02 - Falha|3" }, lista.Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.ImageIndex));
                string[] detalhes = { "lblObs", "lbEndIP", "lbEndRede", "lbEtqBal", "lbModeloBal", "lbNCargaBal", "lblCargaAtual", "lbNetqBal", "lbVerBal", "lbDataCxGW", "lbNCargaProg" };
                // Counters are padded to four digits (42 becomes 0042), the date shows as
                // dd/MM/yyyy HH:mm:ss, and lbNCargaProg shows 0044 from TBSUPERVISAOBALANCA.
                Assert.Equal("Açougue|127.0.0.1|01|Etiqueta 60x40|Prix 6|0042|0043|1234|2.1.0|13/12/2026 10:20:30|0044", string.Join("|", detalhes.Select(d => Campo<Label>(form, d).Text)));

                lista.Items[1].Selected = true;
                Assert.Equal("02 - Falha", lista.SelectedItems[0].Text);
                // When there is no label, date or supervision row, the label is blank, and "----"
                // shows where the supervision value would be.
                Assert.Equal("Padaria|127.0.0.1|02||Prix 6|0007|0008|55|2.0.9||----", string.Join("|", detalhes.Select(d => Campo<Label>(form, d).Text)));
            });
        }

        [Fact]
        public void ApresentaOcultaAoFecharEEncerraPeloMenuOuArquivo()
        {
            string pasta = Pasta(false, LOJA1);
            BancosMonitor.Dados("mon_loja1", "");
            // The EncerrarMonitor permission is granted only for this first form, which is the one
            // that must allow miSair.
            ComPermissao(FuncionalidadesSistemaEnum.EncerrarMonitor, () => ComMonitor(form =>
            {
                // The file ApresentarMonitor.txt in the data folder makes the hidden form show
                // itself.
                File.WriteAllText(Path.Combine(pasta, "ApresentarMonitor.txt"), "");
                Assert.True(Espera(() => form.Visible));
                Assert.True(Campo<ToolStripMenuItem>(form, "miSair").Enabled);

                // Close only hides the form and does not dispose it, so miMonitorar can bring back
                // the same instance.
                form.Close();
                Assert.False(form.Visible);
                Assert.False(form.IsDisposed);
                Campo<ToolStripMenuItem>(form, "miMonitorar").PerformClick();
                Assert.True(form.Visible);

                bool fechou = false;
                form.FormClosed += (s, e) => fechou = true;
                Campo<ToolStripMenuItem>(form, "miSair").PerformClick();
                Assert.True(fechou);
            }));
            ComMonitor(form =>
            {
                // This second form has no permission, and the file FecharMonitor.txt must close it
                // within 5 s.
                File.WriteAllText(Path.Combine(pasta, "FecharMonitor.txt"), "");
                bool fechou = false;
                form.FormClosed += (s, e) => fechou = true;
                Assert.True(Espera(() => fechou, 5));
            });
        }

        [Fact]
        public void ServicoParadoPiscaETocaAteVoltar()
        {
            // An empty sound file is enough for the player to reach Tocando.
            string som = Path.Combine(Pasta(false, LOJA1), "alarme.mp3");
            File.WriteAllText(som, "");
            BancosMonitor.Dados("mon_loja1", string.Format(CONFIG_MONITOR, som));
            string chave = @"SYSTEM\CurrentControlSet\Services\srvControle";
            // The sleep copy named Controle.exe acts as the running srvControle service once
            // started.
            string controle = Path.Combine(Path.GetDirectoryName(som), "Controle.exe");
            File.Copy("/bin/sleep", controle, true);
            System.Diagnostics.Process servico = null;
            // Records whether the srvControle key existed, so finally deletes it only if this test
            // created it.
            bool instalado = Registry.LocalMachine.OpenSubKey(chave) != null;
            Registry.LocalMachine.CreateSubKey(chave).Close();
            try
            {
                ComMonitor(form =>
                {
                    var alarme = Campo<System.Windows.Forms.Timer>(form, "tmAvisoServicosParados");
                    Assert.True(Espera(() => alarme.Enabled));
                    Assert.Equal(EstadoMp3Player.Tocando, Campo<MP3Player>(form, "TocadorSom").Estado);
                    Assert.Contains(120037, Campo<List<int>>(form, "listaTagsHint"));

                    servico = System.Diagnostics.Process.Start(controle, "60");
                    // Once the process is running, the alarm timer must stop within 5 s and the
                    // player must be released.
                    Assert.True(Espera(() => !alarme.Enabled, 5));
                    Assert.Null(Campo<MP3Player>(form, "TocadorSom"));
                });
                // The stop is expected to leave exactly this text in the store's application log.
                Assert.Equal("Serviço srvControle parado", Banco.Executa("mon_loja1", "SELECT LAP_INFO FROM TBLOGAPLICACAO WHERE LAP_INFO LIKE '%srvControle parado'"));
            }
            finally
            {
                if (servico != null)
                    servico.Kill();
                if (!instalado)
                    Registry.LocalMachine.DeleteSubKey(chave, false);
            }
        }

        [Fact]
        public void ProdutoAVencerTocaEnquantoHouverProdutos()
        {
            string som = Path.Combine(Pasta(false, LOJA1), "vencimento.mp3");
            File.WriteAllText(som, "");
            // Interval 0 and the sound enabled mean that any unexpired transaction with a validity
            // date makes a due product.
            BancosMonitor.Dados("mon_loja1", "INSERT INTO TBCONFIGURACAOAPLICACAO (CAP_CODIGO, CAP_INTERVALO_VALIDADE, CAP_AVISO_SONORO_VENCIMENTO, CAP_ARQUIVO_SOM_VENCIMENTO, CAP_AVISO_VENCIMENTO_MONITOR) VALUES (1, 0, 1, @som, 1)", new SqlParameter("@som", som));
            ComPermissao(FuncionalidadesSistemaEnum.ConsultarValidade, () => ComMonitor(form =>
            {
                Action verifica = () =>
                {
                    // Resetting the last-check time to MinValue forces a new check. The wait ends
                    // once the form has stamped a new time, so each verifica stands for one
                    // finished check.
                    form.GetType().GetField("dtaUltimaVerificacaoValidade", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, DateTime.MinValue);
                    Espera(() => (DateTime)form.GetType().GetField("dtaUltimaVerificacaoValidade", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form) > DateTime.MinValue, 5);
                };
                Func<bool> tocando = () => Campo<MP3Player>(form, "TocadorSom") != null && Campo<MP3Player>(form, "TocadorSom").Estado == EstadoMp3Player.Tocando;
                verifica();
                Assert.False(tocando());

                using (TransacaoBalancaNegocio transacoes = new TransacaoBalancaNegocio(1))
                    transacoes.Insere(new TransacaoBalancaTO { Balanca = 1, Item = 10, Descritivo = "", CodigoDoOperador = "", Data = DateTime.Now, DataValidade = DateTime.Now }, "", false, "127.0.0.1");
                verifica();
                Assert.True(tocando());
                Assert.Contains(120024, Campo<List<int>>(form, "listaTagsHint"));
                // A second check while the product is still due must keep the sound playing.
                verifica();
                Assert.True(tocando());

                using (TransacaoBalancaNegocio transacoes = new TransacaoBalancaNegocio(1))
                    transacoes.MarcaTransacoesComoVencidas();
                verifica();
                Assert.False(tocando());
                Assert.DoesNotContain(120024, Campo<List<int>>(form, "listaTagsHint"));
            }));
        }

        [Fact]
        public void PaineisDeSincronizacaoCargaRemotaImportacaoETransmissao()
        {
            Pasta(true, LOJA1);
            BancosMonitor.Dados("mon_central", string.Format(CONFIG_MONITOR, "") + "; INSERT INTO TBPOLITICASEGURANCA (PSE_CODIGO, PSE_ATIVA_CARGA_REMOTA_TCP) VALUES (1, 1)");
            BancosMonitor.Dados("mon_loja1", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ESTADO_ULTIMA_COM) VALUES (1, 1)");
            // Two finished requests give the request panel two rows and the status panel the
            // latest status, Finalizado.
            PedidoSincronizacao(StatusPedidoSincronizacaoEnum.Sucesso);
            PedidoSincronizacao(StatusPedidoSincronizacaoEnum.Finalizado);
            using (LogCargaRemotaTCPNegocio log = new LogCargaRemotaTCPNegocio(1))
                log.Registra("127.0.0.1", "Arquivos importados; carga pedida.");
            ComMonitor(form =>
            {
                ComboBox lojas = Campo<ComboBox>(form, "cbLojas");
                ListView lista = Campo<ListView>(form, "listViewBalancas");
                Assert.True(Espera(() => lista.Items.Count == 1, 20));
                Assert.Equal("1 - Desatualizada|7", lista.Items[0].Text + "|" + lista.Items[0].ImageIndex);

                Control importacao = Campo<Control>(form, "ucImportacao"), transmissao = Campo<Control>(form, "ucEstadoTransmissao");
                using (EstadoImportacaoNegocio estado = new EstadoImportacaoNegocio(1))
                {
                    estado.MarcaInicioImportacao(3);
                    estado.FimArquivo(false);
                    using (ConfiguracaoComunicacaoNegocio comunicacao = new ConfiguracaoComunicacaoNegocio(1))
                        comunicacao.SalvaPedidoCargaAutomatica(new List<int> { 1 }, 0, false);
                    Assert.True(Espera(() => form.Visible && Linhas(importacao).FirstOrDefault() == "Importando arquivos: 1 de 3"));
                    Assert.True(Espera(() => Linhas(transmissao).FirstOrDefault() == "Balança 01: aguardando"));
                    using (FilaComunicacaoNegocio fila = new FilaComunicacaoNegocio(1))
                    {
                        Assert.True(fila.Localiza(Convert.ToInt32(((FilaComunicacaoTO)fila.SelecionaPendencias()[0]).Codigo)));
                        fila.EstadoComunicacao = EstadoComunicacaoEnum.IniciaEmAndamento;
                        fila.Salva();
                    }
                    Assert.True(Espera(() => Linhas(transmissao).FirstOrDefault() == "Balança 01: transmitindo 0%"));
                    estado.FimArquivo(false);
                    estado.FimArquivo(false);
                    Assert.True(Espera(() => Linhas(importacao).FirstOrDefault() == "Nenhuma importação em andamento"));
                }

                // Index 1 is the synchronization entry, which shows the request panels and hides
                // the balance list.
                lojas.SelectedIndex = 1;
                Control pedidos = Campo<Control>(form, "ucPedidoSincronizacao"), situacao = Campo<Control>(form, "ucPedidoSincronizacaoStatus1");
                Assert.True(Espera(() => Linhas(situacao).Length == 1 && Linhas(pedidos).Length == 2));
                Assert.True(pedidos.Visible && !lista.Visible);
                Assert.StartsWith("Loja 1: Finalizado  ", Linhas(situacao)[0]);
                Assert.EndsWith("Loja 1  Sucesso", Linhas(pedidos)[1]);

                lojas.SelectedIndex = 2;
                Control cargaRemota = Campo<Control>(form, "ucLogCargaRemotaTCP");
                Assert.True(Espera(() => cargaRemota.Visible && Linhas(cargaRemota).Length == 1));
                Assert.EndsWith("127.0.0.1: Arquivos importados; carga pedida.", Linhas(cargaRemota)[0]);
            });
        }

        [Fact]
        public void SemLojasIniciaEAtualizaMesmoComAEntradaDeSincronizacao()
        {
            // The form has reloaded its configuration at least once, with contadorCarregarCfg
            // greater than 0 and below 5.
            Func<frPrincipalMonitor, bool> atualizou = form => Campo<int>(form, "contadorCarregarCfg") is int c && c > 0 && c < 5;
            // No central and no stores, so the form starts with an empty list.
            string lojas = Path.Combine(Pasta(false), "Lojas.txt");
            ComMonitor(form =>
            {
                Assert.True(Espera(() => atualizou(form), 8));
                // A store added while another program holds the file: the failed reload is retried.
                using (StreamWriter escrita = new StreamWriter(new FileStream(lojas, FileMode.Append, FileAccess.Write, FileShare.None)))
                {
                    escrita.WriteLine(LOJA1 + Banco.StringConexao("mon_loja1"));
                    escrita.Flush();
                    // The file stays locked for 3 s while messages are pumped, so reloads during
                    // that time fail.
                    Espera(() => false, 3);
                }
                Assert.True(Espera(() => Campo<ComboBox>(form, "cbLojas").Items.Count == 1, 5));
            });

            lojas = Path.Combine(Pasta(true), "Lojas.txt");
            BancosMonitor.Dados("mon_central", string.Format(CONFIG_MONITOR, ""));
            ComMonitor(form =>
            {
                // A central with no stores still offers the two fixed entries.
                Assert.Equal(2, Campo<ComboBox>(form, "cbLojas").Items.Count);
                Assert.True(Espera(() => atualizou(form), 8));
                // After a reload that fails (the central gone from the file), choosing an entry still works.
                File.WriteAllText(lojas, "");
                Espera(() => false, 3);
                // Selecting the synchronization entry must still enable its panel.
                Campo<ComboBox>(form, "cbLojas").SelectedIndex = 1;
                Assert.True(Campo<Control>(form, "ucPedidoSincronizacao").Enabled);
            });
        }
    }
}
