using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using Alnolor.MGV6.Formularios.Acesso;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Negocio.Persistencia;

namespace PainelControle
{
    /// <summary>
    /// CLASSE PRINCIPAL EXECUTADA PELO FRAMEWORK .NET
    /// </summary>
    static class Program
    {
        /// <summary>
        /// EXIBE E INICIALIZA A FORM DO SPLASH
        /// </summary>
        /// <returns>TRUE SE A CONEXÃO FOI VÁLIDA E CONTINUA A INICIALIZAÇÃO DO APLICATIVO</returns>
        private static bool ExecutaSplash()
        {
            bool resultado = false;

            using (frSplash form = new frSplash())
            {
                form.ShowDialog();
                // Startup goes on only when the splash confirmed the connection and no update is
                // pending. A valid connection that still needs an update also stops the
                // application.
                resultado = form.ConexaoValida && !form.DeveAtualizar;
            }

            return resultado;
        }

        /// <summary>
        /// MÉTODO QUE EXECUTA O WIZARD DE ACORDO COM AS CONDIÇÕES PRÉ-ESTABELECIDAS
        /// </summary>
        private static void VerificaSeExecutaWizard()
        {
            // The wizard runs at most once per process. RodouWizard is set after the dialog closes
            // whatever its result, so later logins skip it.
            if (InformacoesMGV.ModoSetup && !InformacoesMGV.RodouWizard)
            {
                Cursor.Current = Cursors.WaitCursor;
                Alnolor.MGV6.Formularios.Comuns.WizardConfigMgv.frWizardConfiguracao wizard;

                if (InformacoesMGV.ModoCentralLoja)
                    wizard = new Alnolor.MGV6.Formularios.Comuns.WizardConfigMgv.frWizardConfiguracao(TipoAppEnum.Painel);
                else
                    wizard = new Alnolor.MGV6.Formularios.Comuns.WizardConfigMgv.frWizardConfiguracao(TipoAppEnum.PDVWindows);

                wizard.ShowDialog();
                wizard.Dispose();
                InformacoesMGV.RodouWizard = true;
            }
        }

        /// <summary>
        /// REALIZA O FLUXO DE AUTENTICAÇÃO DO USUÁRIO
        /// </summary>
        /// <returns>DialogResult.OK QUANDO O USUÁRIO ESTÁ AUTENTICADO, DialogResult.Cancel QUANDO SAIU DO APLICATIVO E DialogResult.None QUANDO O ACESSO FOI NEGADO</returns>
        private static DialogResult ExecutaLogin()
        {
            DialogResult resultado = DialogResult.None;

            if (InformacoesMGV.AutenticacaoAutomatica)
            {
                // Automatic authentication with an empty user and password is kept only while
                // access control is disabled. Otherwise the flag is cleared and the login form
                // below is shown.
                if (InformacoesMGV.UsuarioLogin.Trim() == string.Empty && InformacoesMGV.SenhaLogin.Trim() == string.Empty)
                {
                    AcessoSistemaNegocio acessoSistemaNegocio = new AcessoSistemaNegocio(InformacoesMGV.CodigoLojaOuMatriz());
                    if (!acessoSistemaNegocio.ControleAcessoDesativado())
                        InformacoesMGV.AutenticacaoAutomatica = false;
                }
                else
                {
                    AcessoSistemaNegocio acessoSistemaNegocio = new AcessoSistemaNegocio(InformacoesMGV.CodigoLojaOuMatriz());
                    UsuarioNegocio usuarioNegocio = new UsuarioNegocio(InformacoesMGV.CodigoLojaOuMatriz());
                    UsuarioTO usuario = usuarioNegocio.ConsultaUsuarioPorLogin(InformacoesMGV.UsuarioLogin);

                    // When the password check fails, the login form below is shown.
                    if (acessoSistemaNegocio.VerificaSenha(InformacoesMGV.UsuarioLogin, InformacoesMGV.SenhaLogin, usuario))
                        acessoSistemaNegocio.DefiniAcessoUsuario(InformacoesMGV.UsuarioLogin);
                    else
                        InformacoesMGV.AutenticacaoAutomatica = false;
                }
                if (InformacoesMGV.AutenticacaoAutomatica)
                    resultado = DialogResult.OK;
            }

            if (!InformacoesMGV.AutenticacaoAutomatica)
            {
                using (frLogin form = new frLogin())
                {
                    // Any result other than OK or Cancel, such as a denied access, reopens the
                    // same form instance.
                    do
                    {
                        resultado = form.ShowDialog();
                    }
                    while (resultado != DialogResult.OK && resultado != DialogResult.Cancel);
                }
            }

            return resultado;
        }

        /// <summary>
        /// ABRE A TELA PRINCIPAL DO APLICATIVO E BLOQUEIA A INTERFACE
        /// </summary>
        private static bool AbreTelaPrincipal()
        {
            bool resultado = false;

            using (frPrincipal form = new frPrincipal())
            {
                //Bloqueia a interface (fica aguardando fechamento da janela para liberá-la novamente)
                Application.Run(form);
                resultado = form.TrocarLoja;
            }

            return resultado;
        }

        [STAThread]
        static void Main(string[] args)
        {
            #region Inicialização para tratar o cursor de espera e erros do sistema

            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // This is registered before any form is created, so UI-thread exceptions are
                // logged instead of showing the default dialog.
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ApplicationThreadException);

                // This must be set before the first database access made by the splash or the
                // business classes.
                Alnolor.Componentes.ControleConexoesBancos.Objeto.GerarExcecaoSeFaltarBancoControlado = true;

                //Tratamento de parâmetros
                InformacoesMGV.DefineInformacoesMGV(args);

                Alnolor.Componentes.Logger.Logger.VersaoApp = "1.6.222";
                Alnolor.Componentes.Logger.Logger.NomeAplicacao = "PainelControle";

                Funcoes.AssociaTraducaoLogger();

                // A GlobalSQL installation is forced into central mode unless central-store mode
                // was set by the arguments.
                if (Funcoes.VerificaVersaoMGV6() == AppsMGV6Enum.GlobalSQL)
                {
                    if (!InformacoesMGV.ModoCentralLoja)
                        InformacoesMGV.ModoCentral = true;
                }

                // The version test and uninstall modes run before the single-instance check and
                // the splash. They open no connection screen and return without entering the main
                // loop.
                if (InformacoesMGV.ModoTesteDeVersao)
                {
                    EfetuaTestesDeVersao();
                    return;
                }

                if (InformacoesMGV.ModoUninstall)
                {
                    EfetuaUninstall();
                    return;
                }

                if (MgvIni.PainelControle_ApenasUmaInstanciaRodando && !Funcoes.UnicaInstancia(true))
                    return;

                //Inicializa preenchimento de dados da janela
                if (!ExecutaSplash()) return;

                //Após o splash, antes de realizar o login, executa o wizard de configuração caso necessário
                VerificaSeExecutaWizard();
                // This resets the wait cursor that the wizard path may have set.
                Cursor.Current = Cursors.Default;
                #endregion

                //Inicialização de controle do fluxo
                bool executaAplicativo = true;
                bool trocarLoja = false;

                do
                {
                    // This is true on the first pass and after the main panel requests a store
                    // switch, so login runs again for the new connection.
                    bool conexaoTrocada = LojaNegocio.VerificaTrocarLoja();

                    if (conexaoTrocada)
                    {
                        DialogResult acessoLogin = ExecutaLogin();
                        // The main panel opens only after a login that succeeded; a cancelled
                        // login ends the application, also after a store switch.
                        if (acessoLogin != DialogResult.OK)
                            executaAplicativo = false;
                    }

                    if (executaAplicativo)
                    {
                        // This holds frPrincipal.TrocarLoja. True means the user asked to switch
                        // stores and the loop repeats. False means the panel closed normally and
                        // the application ends.
                        trocarLoja = AbreTelaPrincipal();
                        if (!trocarLoja)
                            executaAplicativo = false;
                    }
                }
                while (executaAplicativo);
            }
            catch (Exception ex)
            {
                // Exceptions from startup or the main loop end the application after being logged
                // and shown.
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.Error, ex, "Program.cs", System.Reflection.MethodBase.GetCurrentMethod().Name, InformacoesMGV.CodigoUsuarioCorrente, Funcoes.TrataErro(ex));
                Alnolor.MGV6.Formularios.Controles.CustomMessageBox.Erro(new Form(), Funcoes.TrataErro(ex));
            }
        }
        private static void EfetuaUninstall()
        {
            try
            {
                // Every error is swallowed so that logging never makes the uninstall step fail.
                System.IO.File.AppendAllText(@"C:\LogUninstall.txt", "MGV 6 removido em " + DateTime.Now.ToString() + Environment.NewLine);
            }
            catch
            {
            }
        }

        private static void EfetuaTestesDeVersao()
        {
            string maindir = Alnolor.Componentes.Metodos.IncluiBarra(Alnolor.Componentes.InfoProduto.AreaSalvacaoDadosComum());
            try
            {
                // Carrega classe de tradução
                string arquivoTraducao = Alnolor.Componentes.Metodos.CompositeFullPath(maindir, "Traducao.XML");
                Alnolor.Componentes.Traducao traducao = new Alnolor.Componentes.Traducao();
                traducao.DataSetTextoIdioma = new System.Data.DataSet();
                if (System.IO.File.Exists(arquivoTraducao))
                {
                    traducao.DataSetTextoIdioma.ReadXml(arquivoTraducao);
                    traducao.Idioma = Alnolor.MGV6.Comuns.Utils.Funcoes.GetCodigoIdiomaInstalacao(Alnolor.MGV6.Comuns.Utils.Funcoes.GetLanguageMGV6());
                }

                string mgv = string.Empty;
                // Outside central mode the qualifier stays empty, and the messages name only "MGV
                // 6".
                if (InformacoesMGV.ModoCentral) mgv = "Global";

                //Testa se Nucleo ou Painel está em execução
                if (Funcoes.VerificaSeProcessoEstaRodando("MGV6.EXE", false) || Funcoes.VerificaSeProcessoEstaRodando("MGV6CENTRAL.EXE", false) || Funcoes.VerificaSeProcessoEstaRodando("PAINELCONTROLE.EXE", true))
                {
                    string msg = string.Format(traducao.PegaTexto("116511", "O MGV 6 {0} está em execução.  Feche o MGV 6 {0} e tente atualizar novamente."), mgv);
                    ExibeMsg(msg, maindir);
                    return;
                }

                //Testa se serviço Local versus Global estão ok
                if (Funcoes.VerificaServicoInstalado("MGVOperationService") && !InformacoesMGV.ModoCentral)
                {
                    string msg = traducao.PegaTexto("116512", "Este update não é para o MGV 6 Global. Não será possível continuar o update.");
                    ExibeMsg(msg, maindir);
                    return;
                }

                if (!Funcoes.VerificaServicoInstalado("MGVOperationService") && InformacoesMGV.ModoCentral)
                {
                    string msg = string.Format(traducao.PegaTexto("116513", "Este update é para o MGV 6 {0}. Não será possível continuar o update."), mgv);
                    ExibeMsg(msg, maindir);
                    return;
                }

                //Testa se serviços estão instalados
                if (!Funcoes.VerificaServicoInstalado("srvCargaRemota") && !Funcoes.VerificaServicoInstalado("srvControle") && !Funcoes.VerificaServicoInstalado("srvGerenciadorWeb"))
                {
                    string msg = string.Format(traducao.PegaTexto("116514", "O MGV 6 {0} não está instalado!  Não será possível continuar o update."), mgv);
                    ExibeMsg(msg, maindir);
                    return;
                }

                //Obtém Bancos para testar se a versão para atualizar é inferior a versão atualmente instalada

                List<LojaTO> lstLojas = LojaNegocio.RetornaListaLojas(maindir);
                // The format call passes mgv, but this text has no placeholder, so it is shown as
                // is.
                if (lstLojas.Count == 0)
                {
                    string msg = string.Format(traducao.PegaTexto("116515", "Não é possível aplicar a atualização pois não há lojas cadastradas."), mgv);
                    ExibeMsg(msg, maindir);
                    return;
                }

                //Testa apenas a primeira loja da lista.  Se houver diferença por loja, o Assistente de Upgrade irá tratar
                foreach (LojaTO loja in lstLojas)
                {
                    try
                    {
                        //Testa apenas o banco principal.  Os demais tbm serão atualizados, mas se uma loja estiver defasada o programa irá tratar
                        //Obtém versão do banco e converte em número para testar se pode atualizar
                        string versaoBanco = Funcoes.VersaoBanco(loja.StringConexaoSenhaDesmascarada);
                        string versaoUpdate = InformacoesMGV.VersaoParaTestar;

                        // The versions are compared part by part, as numbers. For example,
                        // installed "1.4.951" is newer than update "1.4.950", so the update is
                        // blocked; installed "1.6.99" is older than update "1.6.100".
                        if (Alnolor.Componentes.Metodos.ComparaVersoesApp(versaoBanco, versaoUpdate) > 0)
                        {
                            //Ex.: A versão do MGV 6 Global instalada (1.4.951) é maior que a versão do update (1.4.950).  Não será possível continuar o update.
                            string msg = string.Format(traducao.PegaTexto("116516", "A versão do MGV 6 {0} instalada ({1}) é maior que a versão do update ({2}).  Não será possível continuar o update."), mgv, versaoBanco, versaoUpdate);

                            ExibeMsg(msg, maindir);
                            break;
                        }

                        break;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception err)
            {
                // Errors in the whole check are only written to this file. In that case ExibeMsg
                // is not called, so the exit code stays 0 and no stop file is written.
                System.IO.File.AppendAllText(maindir + @"LOG\ErroTestaVersao.txt", DateTime.Now.ToString() + " - " + err.Message + Environment.NewLine);
            }
        }

        /// <summary>
        /// This shows the error, writes the stop-update file and sets exit code 1. The caller
        /// returns right after, so the updater sees both signals.
        /// </summary>
        public static void ExibeMsg(string msg, string maindir)
        {
            Alnolor.MGV6.Comuns.Mensagem.Erro(null, msg);
            Funcoes.GravaArquivoStopUpdate(maindir);

            Environment.ExitCode = 1;
        }

        /// <summary>
        /// EXECUTA APENAS QUANDO OCORRE ALGUMA EXCEÇÃO NÃO TRATADA.
        /// </summary>
        static void ApplicationThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // This only logs, and the application keeps running after an unhandled UI-thread
            // exception.
            Alnolor.MGV6.Comuns.LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.Error, e.Exception, "Program.cs", System.Reflection.MethodBase.GetCurrentMethod().Name, InformacoesMGV.CodigoUsuarioCorrente, string.Empty, false, false);
        }
    }
}
