/*
 * Keeps a tray-resident monitor running that polls, on a 2-second timer, the configured stores and
 * their scales. It shows their state in a list view with a details table, a warning log, and
 * transmission, import and remote TCP load panels, and it raises blinking and sound alerts for
 * stopped services, stores whose scales failed or are out of date, and expiring products. Load
 * fills the store combo, sets captions, starts the timers and hides the form. Each refresh tick
 * checks for a close request, a show request, the monitor configuration, a changed store file,
 * contingency and service registration, then calls RefreshMonitor unless the server is in
 * contingency. The three alerts share listaTagsHint, which drives the blinking tray icon, and
 * TocadorSom, the single sound player. Hash strings let the list view be redrawn only when its
 * content changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Formularios.Base;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;

namespace MGV6Monitor
{
    public partial class frPrincipalMonitor : frBase
    {
        /// <summary>
        /// Starts at MinValue so the first refresh in central mode runs the database version check.
        /// After that the check runs at most once every 60 minutes, and only after a successful
        /// connection.
        /// </summary>
        private DateTime dataUltimoTesteDeVersao = DateTime.MinValue;
        /// <summary>
        /// While true, FormClosing cancels the close and only hides the form. The exit menu, the
        /// session-end message and the close-request check set it to false so the form really
        /// closes.
        /// </summary>
        private bool cancelarSaida = true;
        /// <summary>
        /// Shared constants: grid column names, display formats, translation tags and the reserved
        /// combo codes used to tell synthetic combo entries apart from real stores.
        /// </summary>
        public struct CONSTANTES
        {
            public const string SEM_FILTRO = "1 = 1";
            /// <summary>
            /// RefreshLog binds the log grid's date column to this data column and the message
            /// column to LAP_INFO, replacing the property names set in the designer.
            /// </summary>
            public const string LAP_DATA = "LAP_DATA";
            public const string LAP_INFO = "LAP_INFO";
            /// <summary>
            /// Two-digit scale code, e.g. code 7 becomes "07". List view items start with this
            /// text, and RefreshBalancas and CarregaDetalhesBalancaSelecionada read the scale code
            /// back from the first two characters.
            /// </summary>
            public const string FORMATO_BALANCA = "{0:00}";
            /// <summary>
            /// Four-digit load number, e.g. 42 becomes "0042".
            /// </summary>
            public const string FORMATO_NCARGA = "{0:0000}";

            /// <summary>
            /// Translation tags read once at Load into SimTraduzido and NaoTraduzido.
            /// </summary>
            public const int SIM_TRAD = 56;
            public const int NAO_TRAD = 57;

            /// <summary>
            /// Form caption tags. AjustesGlobal picks one of the four by central or store mode and
            /// by whether the configured language is Brazilian.
            /// </summary>
            public const int TAG_CAPTION_LOJA = 120000;
            public const int TAG_CAPTION_GLOBAL = 120066;
            public const int TAG_CAPTION_LOJA_EXP = 120067;
            public const int TAG_CAPTION_GLOBAL_EXP = 120068;
            
            //Tag do ini
            public const int TAG_GLOBAL = 80;

            //Tag do label "Monitor MGV6"
            public const int TAG_LABEL = 120004;

            //Tag do aviso de produto vencido/para vencer
            public const int TAG_PROD_VENC = 120024;

            /// <summary>
            /// Hint tag added to listaTagsHint while the stopped-service warning is active. The
            /// *_LOG tags below give the texts written to the application log when each warning
            /// starts.
            /// </summary>
            public const int TAG_SERVICOS_PARADOS = 120037;

            public const int TAG_LOJA_COM_PROBLEMA = 120039;

            public const int TAG_PROD_VENC_LOG = 120025;

            public const int TAG_SERVICOS_PARADOS_LOG = 120040;

            public const int TAG_LOJA_COM_PROBLEMA_LOG = 120041;

            /// <summary>
            /// Height given to the synchronization request control at Load.
            /// </summary>
            public const int HEIGHT_PEDIDO_SINCRONIZACAO = 349;

            /// <summary>
            /// This is a combo index, not a store code. In central mode index 0 holds the central
            /// entry that shows all stores.
            /// </summary>
            public const int COD_INDEX_TODAS_AS_LOJAS = 0;

            /// <summary>
            /// Code compared with the combo's selected value to recognize the all-stores entry.
            /// Such entries are skipped when iterating stores.
            /// </summary>
            public const int COD_TODAS_AS_LOJAS = -1;

            /// <summary>
            /// Code of the synthetic synchronization entry that CarregaLojas inserts at combo index
            /// 1 in central mode. It is never queried as a store.
            /// </summary>
            public const int COD_INFO_SINCRONIZACAO = -2;
        }

        /// <summary>
        /// The values match image list indices: 5 is the green shop image, 6 red, 7 yellow and 8
        /// gray. RefreshLojas passes (int)Estado directly as the image index, so a new value needs
        /// a matching image at that index.
        /// </summary>
        private enum EstadoDaLojasEnum
        {
            atualizada = 5,
            falha = 6,
            desatualizada = 7,
            desconhecida = 8
        }

        private string SimTraduzido = string.Empty;
        private string NaoTraduzido = string.Empty;
        /// <summary>
        /// Copy of the central-mode flag, taken in AjustesGlobal.
        /// </summary>
        private bool modoGlobal = false;

        private const int WM_QUERYENDSESSION = 0x11; // The WM_QUERYENDSESSION message is sent when the user chooses to end the session or when an application calls one of the system shutdown functions

        /// <summary>
        /// CriaTextoHint pads and then cuts the tray hint text to exactly this many characters
        /// before trimming it.
        /// </summary>
        private const int MAX_CARAC_HINT = 63;

        /// <summary>
        /// Created lazily by AtualizaConfiguracaoMonitor on the first tick that finds a store.
        /// Until then it is null, and callers such as TocarAlertaSonoro and
        /// ApresentaMonitor(object, EventArgs) check for that.
        /// </summary>
        private ConfiguracaoMonitorNegocio configuracaoMonitorNegocio = null;
        /// <summary>
        /// Rebuilt by CarregaContingencia every eleventh refresh tick. Each tick reads it to decide
        /// whether RefreshMonitor runs.
        /// </summary>
        private ConfiguracaoContingencia _ConfiguracaoContingencia;

        /// <summary>
        /// Set to the form caption by AjustesGlobal. It is the tray text whenever no warning tag is
        /// active.
        /// </summary>
        private string hintDefault = string.Empty;
        /// <summary>
        /// Set on exit or on a close request. Store loops stop early when they see it, and the
        /// refresh tick no longer restarts its timer.
        /// </summary>
        private bool pedidoFecharApp = false;
        /// <summary>
        /// Caption chosen by AjustesGlobal. SetIcon writes it back to the form caption on every
        /// call.
        /// </summary>
        private string tituloOficial = string.Empty;
        /// <summary>
        /// On the session-end query it clears cancelarSaida before closing, so FormClosing lets the
        /// close through instead of hiding the form. The message is still passed on to the base
        /// handler afterwards.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            //Captura quando o usuário clica em fechar  o windows e oculta a aplicação na taskbar
            if (m.Msg == WM_QUERYENDSESSION)
            {
                this.cancelarSaida = false;
                this.Close();
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Refreshed every fifth RefreshMonitor call from the system functionality settings.
        /// Enables the periodic expiry check.
        /// </summary>
        private bool controleDeValidadeAtivo = false;
        /// <summary>
        /// Also refreshed every fifth call, from the security policy. Controls whether the remote
        /// TCP load log panel is shown and running.
        /// </summary>
        private bool cargaRemotaTCPAtiva = false;
        private List<LojaTO> lojasComProdVencido = new List<LojaTO>();
        /// <summary>
        /// Utilizado para controlar a execução do som de produtos vencidos/para vencer.
        /// </summary>
        private MP3Player TocadorSom = null;
        /// <summary>
        /// Timestamp of the store file at the last successful reload. Any difference from the
        /// current timestamp triggers a reload.
        /// </summary>
        private DateTime dataUltimaAlteracaoArqLojas = DateTime.MinValue;
        /// <summary>
        /// True while CarregaLojas resets the combo's data source and selection. Those steps raise
        /// SelectedIndexChanged, and the flag keeps that handler from starting extra refreshes.
        /// </summary>
        private bool carregandoLojas = false;
        /// <summary>
        /// Countdown for reloading settings in RefreshMonitor. The reload runs when the count is 0
        /// or less, then the count is set to 5 and decremented. Calls 1, 6, 11 and so on reload.
        /// </summary>
        private int contadorCarregarCfg = 0;
        /// <summary>
        /// Incremented on each RefreshLojas call. Only multiples of 5 do the full store analysis.
        /// </summary>
        private long contadorRefreshLojas = 0;

        /// <summary>
        /// Smallest expiry-check interval among the stores, in minutes. A result of 0 or less
        /// becomes 5. If no store answers, EncontraTempoVerifProdVencido returns Int32.MaxValue,
        /// and the elapsed-time test does not pass until settings are reloaded.
        /// </summary>
        private int intervaloEmMinutosValidade = 0;
        /// <summary>
        /// Time of the last expiry check. Starts at MinValue so the first check runs as soon as the
        /// interval is known.
        /// </summary>
        private DateTime dtaUltimaVerificacaoValidade = DateTime.MinValue;

        /// <summary>
        /// Utilizado para controle de repintura nos valores do log de balança. Permite não precisar piscar mais o DataGridView
        /// </summary>
        private string hashCodeListaBalancas = null;

        /// <summary>
        /// Text built from the store-icon captions. RefreshLojas redraws the list only when it
        /// differs. RefreshBalancas clears it so that returning to the all-stores view redraws.
        /// </summary>
        private string hashCodeListaLojas = null;

        /// <summary>
        /// Countdown for reloading the contingency settings: reload at 0, then set to 10 and count
        /// down once per tick.
        /// </summary>
        private int countLoadContingencia = 0;

        /// <summary>
        /// Marks that the expiry check started the current sound. When expiry no longer applies,
        /// the sound is stopped only if this flag is set.
        /// </summary>
        private bool emitindoAvisoSonoroProdVencido = false;

        /// <summary>
        /// Name of the icon now in the tray. Starts empty so the first SetIcon call always assigns
        /// an icon.
        /// </summary>
        private string lastIcon = string.Empty;

        #region exibição da janela / combo de lojas...

        /// <summary>
        /// True while the form is hidden in the tray. Together with isMinimized it decides whether
        /// the import and transmission events may show the monitor.
        /// </summary>
        private bool isHide = true;
        private bool isMinimized = false;
        #endregion

        /// <summary>
        /// Passed by reference to the service monitoring call and set to false on exit or on a
        /// close request.
        /// </summary>
        private bool monitorEmExecucao = true;
        /// <summary>
        /// Whether the synchronization entry is in the combo. MudouSituacaoMonitoraSincronizacao
        /// compares it with the current setting to detect that the combo must be rebuilt.
        /// </summary>
        private bool _exibeNotificacaoSincronizacao = false;
        
        /// <summary>
        /// Started at Load. Limits the synchronization-setting query to one every 30 seconds.
        /// </summary>
        private System.Diagnostics.Stopwatch swVerificaSituacaoMonitoraSinc = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Not running until the first registration, so the first tick registers at once. After
        /// that, registration happens when more than 10 seconds have passed.
        /// </summary>
        private System.Diagnostics.Stopwatch swMonitoramentoRegistroServico = new System.Diagnostics.Stopwatch();
        #region Monitoramento do estado dos serviços

        /// <summary>
        /// Created once, for the first store or central unit found, and kept for the life of the
        /// form.
        /// </summary>
        private MonitorServicoNegocio monitorServicoNegocio = null;

        #endregion



        #region TagsHint

        /// <summary>
        /// Active warning tags in insertion order, without duplicates. A non-empty list makes the
        /// tray icon blink, and the hint lists the tags in this order.
        /// </summary>
        private List<Int32> listaTagsHint = new List<int>();
        /// <summary>
        /// Which of the two icons the blink timer showed last.
        /// </summary>
        private bool exibindoWarnIcon = false;
        #endregion

        #region form overrides...

        public frPrincipalMonitor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribed in Load. Raised by the services control when it detects a problem.
        /// </summary>
        private void ucServicosWindows_onIniciaNotificacaoProblema(object sender, EventArgs e)
        {
            IniciaAvisoServicoParado();
        }

        /// <summary>
        /// Stops both blinking warnings and the sound. RemoveHintIcone(0) clears every tag,
        /// including the expiry tag, which the next expiry check adds again if products are still
        /// expiring.
        /// </summary>
        private void ucServicosWindows_onInterrompeNotificacaoProblema(object sender, EventArgs e)
        {
            this.ParaAvisoLojaComProblema();
            this.ParaAvisoServicoParado();
            this.RemoveHintIcone(0);
            this.PararSom();
        }

        /// <summary>
        /// Called on each refresh tick. Reloads the stores when the store file's timestamp changed
        /// or the central synchronization setting changed. The two hashes are set to empty so the
        /// next list refresh redraws, unless the new content is also empty.
        /// </summary>
        private void VerificaSePrecisaRecarregarLojas()
        {
            DateTime dataUltimaAlteracaoArq = LojaNegocio.DataHoraUltimaAtualizacaoArqLojas();
            if (dataUltimaAlteracaoArq.CompareTo(dataUltimaAlteracaoArqLojas) != 0 || MudouSituacaoMonitoraSincronizacao())
            {
                this.hashCodeListaBalancas = string.Empty;
                this.hashCodeListaLojas = string.Empty;
                // recarrega as Lojas para a aplicação a fim de ler os parametros de conexão.
                LojaNegocio.ObtemLojasConfiguradas(string.Empty);
                this.CarregaLojas(true);
                // Saved only after a reload that did not throw, so a failed one is retried.
                dataUltimaAlteracaoArqLojas = dataUltimaAlteracaoArq;
                
            }
        }

        /// <summary>
        /// Only relevant in central mode. The setting is queried only after more than 30 seconds
        /// have passed. The stopwatch is restarted in finally so that a failing query is retried no
        /// sooner than 30 seconds later. The exception itself reaches the refresh tick, which logs
        /// it.
        /// </summary>
        private Boolean MudouSituacaoMonitoraSincronizacao()
        {
            var mudouSituacao = false;
            if (InformacoesMGV.ModoCentral)
            {
                if (swVerificaSituacaoMonitoraSinc.ElapsedMilliseconds > 30000)
                {
                    swVerificaSituacaoMonitoraSinc.Stop();
                    try
                    {
                        mudouSituacao = this._exibeNotificacaoSincronizacao != MonitorServicoNegocio.ExibeNotificacoesDeSincronizacao(InformacoesMGV.LojaCentral.CodigoInt);
                    }
                    finally
                    {
                        swVerificaSituacaoMonitoraSinc.Restart();
                    }
                }
            }
            return mudouSituacao;
        }
        /// <summary>
        /// Restarts import monitoring only when the resolved store code differs from the one
        /// already monitored. An unchanged store costs nothing per tick.
        /// </summary>
        private void RefreshImportacao()
        {
            LojaTO loja = this.ObtemLoja();
            if (loja != null)
            {
                if (this.ucImportacao.LojaSelecionada != loja.Codigo)
                {
                    this.ucImportacao.IniciaMonitoramento(loja.Codigo);
                }
            }
        }

        /// <summary>
        /// The blink timer's Enabled state serves as the "already warning" flag, so the log entry
        /// and the sound happen once per episode and not on every report. A sound already playing
        /// is not restarted. A failure to play is logged and the visual warning goes on.
        /// </summary>
        private void IniciaAvisoServicoParado()
        {
            if (!this.tmAvisoServicosParados.Enabled)
            {
                this.tmAvisoServicosParados.Start();
                this.IniciaIconePiscando(CONSTANTES.TAG_SERVICOS_PARADOS);
                LoggerApp.GeraLog(TraducaoAlnolor.TraduzTagCache(CONSTANTES.TAG_SERVICOS_PARADOS_LOG, "Detectado serviço do windows parado - MGV6Monitor"), CategoriaLogAplicacao.AVISO, false, true);
                //Se deve tocar som
                if (TocarAlertaSonoro())
                {
                    if (!this.TocandoSom())
                    {
                        try
                        {
                            this.TocadorSom = Funcoes.TocarSom(this.configuracaoMonitorNegocio.Entidade.ArquivoSom);
                        }
                        catch (Exception ex)
                        {
                            LoggerApp.GeraLog(ex.Message, CategoriaLogAplicacao.ERRO, false, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// False until the monitor configuration is loaded. When it is loaded, sound must be
        /// enabled and the configured file must exist.
        /// </summary>
        private bool TocarAlertaSonoro()
        {
            if (this.configuracaoMonitorNegocio != null)
            {
                return this.configuracaoMonitorNegocio.Entidade.TocarSom && File.Exists(this.configuracaoMonitorNegocio.Entidade.ArquivoSom);
            }
            return false;
        }

        /// <summary>
        /// Does something only while the warning is active. The label is reset to white so it is
        /// not left red in the middle of a blink.
        /// </summary>
        private void ParaAvisoServicoParado()
        {
            if (this.tmAvisoServicosParados.Enabled)
            {
                this.tmAvisoServicosParados.Stop();
                this.RemoveHintIcone(CONSTANTES.TAG_SERVICOS_PARADOS);
                this.ucServicosWindows.SetLabelColor(Color.White);
                this.PararSom();
            }
        }

        /// <summary>
        /// Runs every 500 ms while the warning is active and alternates the services label between
        /// white and red.
        /// </summary>
        private void tmAvisoServicosParados_Tick(object sender, EventArgs e)
        {
            if (this.ucServicosWindows.GetLabelColor() == Color.White)
                this.ucServicosWindows.SetLabelColor(Color.Red);
            else
                this.ucServicosWindows.SetLabelColor(Color.White);
        }

        /// <summary>
        /// Builds a fresh contingency configuration from the common data area. The refresh tick
        /// calls it every eleventh tick.
        /// </summary>
        private void CarregaContingencia()
        {
            _ConfiguracaoContingencia = new ConfiguracaoContingencia(InfoProduto.AreaSalvacaoDadosComum());
        }

        /// <summary>
        /// Pauses the refresh timer while the combo is rebuilt and restarts it in finally only if
        /// it had been running. In central mode the central entry is put at index 0 and, when
        /// synchronization notifications are on, the synchronization entry at index 1, before the
        /// real stores. The previous selection is kept by value. If it is missing, or restoring it
        /// throws, index 0 is selected. ExecutaSelecaoComboLojas runs only when asked, after the
        /// suppressing flag is cleared.
        /// </summary>
        private void CarregaLojas(bool executaSelecaoCombo)
        {
            bool vigiaAtivo = false;

            if (tmRefreshInformacoes.Enabled)
            {
                vigiaAtivo = true;
                this.tmRefreshInformacoes.Stop();
            }

            try
            {
                this.carregandoLojas = true;
                // Read before DataSource is replaced, because the new binding resets the
                // selection.
                var codLojaSelecionada = this.cbLojas.SelectedValue;

                List<LojaTO> listaLojas = LojaNegocio.RetornaListaSomenteLojas(string.Empty);
                if (InformacoesMGV.ModoCentral)
                {
                    //Cria o option para trazer todas as lojas
                    LojaTO dataSourceGlobal = InformacoesMGV.LojaCentral;
                    dataSourceGlobal.Nome = TraducaoAlnolor.TraduzTagCache(120026, string.Empty);
                    listaLojas.Insert(0, dataSourceGlobal);

                    
                    // The setting is read here and remembered in _exibeNotificacaoSincronizacao,
                    // so MudouSituacaoMonitoraSincronizacao can detect a later change and force
                    // another rebuild.
                    if (MonitorServicoNegocio.ExibeNotificacoesDeSincronizacao(InformacoesMGV.LojaCentral.CodigoInt))
                    {
                        _exibeNotificacaoSincronizacao = true;
                        var lojaNotificacao = new LojaTO();
                        lojaNotificacao.Codigo = CONSTANTES.COD_INFO_SINCRONIZACAO.ToString();
                        lojaNotificacao.Nome = TraducaoAlnolor.TraduzTagCache(120069, string.Empty);
                        listaLojas.Insert(1, lojaNotificacao);

                    }
                    else
                        _exibeNotificacaoSincronizacao = false;
                   
                }

                // Assigning the data source raises SelectedIndexChanged. carregandoLojas is true
                // here, so that handler does nothing.
                this.cbLojas.DataSource = listaLojas;
                this.cbLojas.DisplayMember = "DescricaoTO";
                this.cbLojas.ValueMember = "Codigo";

                // On the first load nothing was selected yet, so the else branch simply picks the
                // first entry.
                if (codLojaSelecionada != null)
                {
                    try
                    {
                        //Tenta retornar a loja na seleção.
                        //Caso esteja carregando a lojas pela primeira vez e
                        //seja do modo loja, exibe-se somente a loja.
                        this.cbLojas.SelectedValue = codLojaSelecionada;
                        if (cbLojas.SelectedValue == null && cbLojas.Items.Count > 0)
                            cbLojas.SelectedIndex = 0;
                    }
                    catch
                    {
                        if (cbLojas.Items.Count > 0)
                            cbLojas.SelectedIndex = 0;
                    } 
                }
                else if (cbLojas.Items.Count > 0)
                {
                    this.cbLojas.SelectedIndex = 0;
                }
                
                this.carregandoLojas = false;
                if (executaSelecaoCombo)
                    this.ExecutaSelecaoComboLojas();

            }
            finally
            {
                this.carregandoLojas = false;
                if (vigiaAtivo)
                    tmRefreshInformacoes.Start();
            }
        }

        /// <summary>
        /// Stops any alert sound and then shows the form maximized.
        /// </summary>
        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            this.PararSom();
            ApresentaMonitor();
        }

        /// <summary>
        /// Dispose object
        /// </summary>
        /// <param name="objeto">Object to dispose</param>
        private void DisposeObject(IDisposable objeto)
        {
            if (objeto != null)
            {
                objeto.Dispose();
                objeto = null;
            }
        }

        /// <summary>
        /// Change the tray icon image
        /// </summary>
        /// <param name="icon">Icon to process</param>
        /// <param name="textoHint">Texto que aparecerá no hint ao lado do icone</param>
        private void SetIcon(Icon icon, string textoHint, string iconName)
        {
            if (!lastIcon.Equals(iconName))
            {
                DisposeObject(notifyIcon.Icon);
                notifyIcon.Icon = icon;
                lastIcon = iconName;
            }

            this.notifyIcon.Text = textoHint;
            this.notifyIcon.BalloonTipText = textoHint;
            this.Text = tituloOficial;
        }

        /// <summary>
        /// Sets the caption from the mode and language, and uses a smaller title font in central
        /// mode. In store mode it shows the first store's name in a label instead of the combo. It
        /// reads the combo, so Load calls it after CarregaLojas. The final caption also becomes the
        /// default tray hint.
        /// </summary>
        private void AjustesGlobal()
        {
            this.modoGlobal = InformacoesMGV.ModoCentral;
            if (this.modoGlobal)
            {
                if (Funcoes.IdiomaConfiguradoEmBr())
                    this.Text = TraducaoAlnolor.TraduzTagCache(CONSTANTES.TAG_CAPTION_GLOBAL, string.Empty);
                else
                    this.Text = TraducaoAlnolor.TraduzTagCache(CONSTANTES.TAG_CAPTION_GLOBAL_EXP, string.Empty);
            }
            else
            {
                if (Funcoes.IdiomaConfiguradoEmBr())
                    this.Text = TraducaoAlnolor.TraduzTagCache(CONSTANTES.TAG_CAPTION_LOJA, string.Empty);
                else
                    this.Text = TraducaoAlnolor.TraduzTagCache(CONSTANTES.TAG_CAPTION_LOJA_EXP, string.Empty);
            }

            tituloOficial = this.Text;

            this.lblMonitorMgv6.Text = TraducaoAlnolor.TraduzTagCache(CONSTANTES.TAG_LABEL, string.Empty);
            // Font size 24 is applied first. Central mode then reduces it to 17.
            this.lblMonitorMgv6.Font = Funcoes.ChangeFontSize(this.lblMonitorMgv6.Font,24);
            
            if (this.modoGlobal)
            {
                this.lblMonitorMgv6.Font = Funcoes.ChangeFontSize(this.lblMonitorMgv6.Font, 17);
                this.lblLojaNome.Visible = false;
                this.cbLojas.Visible = true;
            }
            else
            {
                if (this.cbLojas.Items.Count > 0)
                    this.cbLojas.SelectedIndex = 0;
                this.lblLojaNome.Text = this.cbLojas.Text;
                this.lblLojaNome.Visible = true;
                this.cbLojas.Visible = false;
                
            }

            hintDefault = this.Text;
        }

        private void miMonitorar_Click(object sender, EventArgs e)
        {
            this.ApresentaMonitor();
        }

        /// <summary>
        /// Maximizes, clears the hidden and minimized flags and shows the form. A failure is
        /// logged, and BringToFront runs in finally in either case.
        /// </summary>
        private void ApresentaMonitor()
        {
            try
            {
                this.WindowState = FormWindowState.Maximized;
                this.isHide = false;
                this.isMinimized = false;
                this.Show();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERRO, ex, this.GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, InformacoesMGV.CodigoUsuarioCorrente);
            }
            finally
            {
                this.BringToFront();
            }
        }

        /// <summary>
        /// Handler for the import and transmission controls' start events. It shows the form only
        /// when it is hidden or minimized and the loaded configuration allows opening the monitor.
        /// Before the configuration exists it does nothing.
        /// </summary>
        private void ApresentaMonitor(object sender, EventArgs e)
        {
            if (this.isHide || this.isMinimized)
            {
                //Caso a funcionalidade para não abrir o monitor seja off
                if (this.configuracaoMonitorNegocio != null && this.configuracaoMonitorNegocio.Entidade.AbrirMonitor)
                    this.ApresentaMonitor();
            }
        }

        /// <summary>
        /// Clearing cancelarSaida lets FormClosing really close. pedidoFecharApp makes store loops
        /// stop and keeps the refresh timer from restarting.
        /// </summary>
        private void miSair_Click(object sender, EventArgs e)
        {
            this.cancelarSaida = false;
            this.pedidoFecharApp = true;
            this.monitorEmExecucao = false;
            this.Close();
        }

        /// <summary>
        /// With cancelarSaida true, closing only hides to the tray. A real close stops every timer,
        /// shuts down the child controls and stops the sound, so no tick or background work touches
        /// disposed controls.
        /// </summary>
        private void frPrincipalMonitor_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = this.cancelarSaida;
            if (e.Cancel)
            {
                this.Hide(); //Caso não seja para cancelar somente oculta
                this.isHide = true;
            }
            else
            {
                this.tmAvisoServicosParados.Stop();
                this.tmAvisoLojaComFalha.Stop();
                this.tmPiscaIcone.Stop();
                this.tmAvisoLojaComFalha.Stop();
                this.tmRefreshInformacoes.Stop();
                this.timerFecharMonitor.Stop();

                this.ucServicosWindows.Finaliza();
                this.ucEstadoTransmissao.Encerra();
                this.ucImportacao.EncerraMonitoramento();
                this.ucPedidoSincronizacao.Encerra();
                this.ucPedidoSincronizacaoStatus1.Encerra();

                this.PararSom();
            }
        }

        /// <summary>
        /// Atualiza a View do Monitor.
        /// </summary>
        private void RefreshMonitor()
        {
            bool vigiaAtivo = false;

            if (this.tmRefreshInformacoes.Enabled)
            {
                vigiaAtivo = true;
                this.tmRefreshInformacoes.Stop();
            }

            try
            {
                // If the connection check fails, the previous flag values stay in use until the
                // next reload five calls later.
                if (!(contadorCarregarCfg > 0))
                {
                    contadorCarregarCfg = 5;
                    LojaTO lojaSelecionada = this.ObtemLoja();
                    using (FuncionalidadesSistemaNegocio funcionalidadesSistemaNegocio = new FuncionalidadesSistemaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                    {
                        if (funcionalidadesSistemaNegocio.ValidaConexao(false))
                        {
                            this.controleDeValidadeAtivo = funcionalidadesSistemaNegocio.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.ConsultarValidade);
                            using (PoliticaSegurancaNegocio politicaSegurancaNegocio = new PoliticaSegurancaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                            {
                                politicaSegurancaNegocio.CarregaPoliticaSegurancaAtual();
                                this.cargaRemotaTCPAtiva = politicaSegurancaNegocio.FPoliticaSegurancaTO.AtivaCargaRemotaTCP;
                            }
                            
                            if (this.controleDeValidadeAtivo)
                            {
                                this.intervaloEmMinutosValidade = this.EncontraTempoVerifProdVencido();

                                if (this.intervaloEmMinutosValidade <= 0)
                                    this.intervaloEmMinutosValidade = 5;
                            }
                            this.miSair.Enabled = funcionalidadesSistemaNegocio.FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum.EncerrarMonitor);
                        }
                    }
                }

                contadorCarregarCfg--;

                if (this.controleDeValidadeAtivo)
                {
                    // Example: with an interval of 5 and the last check at 10:00, the check runs
                    // again on the first refresh at or after 10:05.
                    TimeSpan tempoDesdeAUltimaVerificacao = DateTime.Now.Subtract(this.dtaUltimaVerificacaoValidade);
                    if (tempoDesdeAUltimaVerificacao.TotalMinutes >= this.intervaloEmMinutosValidade)
                    {
                        this.dtaUltimaVerificacaoValidade = DateTime.Now;
                        this.VerificaProdutosVencidos();
                    }
                }
                else
                {
                    this.RemoveHintIcone(CONSTANTES.TAG_PROD_VENC);
                }


                // Not selected means the all-stores entry or the synchronization entry. Index 0
                // shows the store list. Any other index here is the synchronization entry, which
                // shows the synchronization controls.
                if (!HaLojaSelecionada())
                {
                    if (this.cbLojas.SelectedIndex == CONSTANTES.COD_INDEX_TODAS_AS_LOJAS)
                    {
                        this.RefreshLojas();
                        HabilitaControlesSincronizacao(false);
                    }
                    else
                    {
                        HabilitaControlesSincronizacao(true);                    
                    }

                    lblEstadoLojas_E_Balancas.Text = TraducaoAlnolor.TraduzTagCache(120028, "");
                }
                else
                {
                    //remove os controles de exibição Sincronizacao
                    HabilitaControlesSincronizacao(false);
                    lblEstadoLojas_E_Balancas.Text = TraducaoAlnolor.TraduzTagCache(120009, "");
                    this.RefreshBalancas();
                    // In the single-store view this analysis runs only for its side effect of
                    // starting or stopping the store-problem warning. Its outputs are discarded.
                    if (this.configuracaoMonitorNegocio != null && this.configuracaoMonitorNegocio.Entidade.Ativo && this.configuracaoMonitorNegocio.Entidade.ExibirErroLoja)
                    {
                        List<DadosLoja> listaDadosLoja;
                        StringBuilder hashCodeAtual;
                        this.AnalisaLojas(out listaDadosLoja, out hashCodeAtual);
                    }


                }
                this.RefreshCargaRemotaTCP(this.cargaRemotaTCPAtiva);
                this.RefreshEstadoDaTransmissao();
                this.RefreshLog();
                this.RefreshImportacao();
                // The timestamp is updated only after the connection succeeds, so a failed attempt
                // is retried on the next refresh, not an hour later.
                if (InformacoesMGV.LojaCentral != null && InformacoesMGV.ModoCentral)
                {
                    if (DateTime.Now.Subtract(this.dataUltimoTesteDeVersao).TotalMinutes > 60)
                    {
                        if (Validador.ValidaConexao(false, InformacoesMGV.LojaCentral.StringConexaoSenhaDesmascarada))
                        {
                            this.dataUltimoTesteDeVersao = DateTime.Now;
                            var resultadoTesteDeVersao = Funcoes.DetectaVersaoBancoDiferenteDaApp();
                            if (resultadoTesteDeVersao != string.Empty)
                                LoggerApp.GeraLog(resultadoTesteDeVersao, CategoriaLogAplicacao.AVISO, true, true);
                        }
                    }
                }
            }
            finally
            {
                if (vigiaAtivo)
                    tmRefreshInformacoes.Start();
            }
        }

        /// <summary>
        /// The panel and log are visible only when a real store is selected and remote TCP load is
        /// active. The log control is restarted only when the store changes: it is stopped, the UI
        /// thread pauses for 100 ms, then the store code is set and it starts again. With the
        /// feature off, or no store, it is stopped.
        /// </summary>
        private void RefreshCargaRemotaTCP(Boolean cargaRemotaTCPAtiva)
        {
            Boolean lojaSelecionada = this.HaLojaSelecionada();

            this.ucLogCargaRemotaTCP.Visible = lojaSelecionada && cargaRemotaTCPAtiva;
            this.pCargaRemotaTCP.Visible = lojaSelecionada && cargaRemotaTCPAtiva;
            if (cargaRemotaTCPAtiva)
            {
                var loja = this.ObtemLoja();
                if (loja != null)
                {
                    if (this.ucLogCargaRemotaTCP.Loja != loja.CodigoInt)
                    {
                        this.ucLogCargaRemotaTCP.Para();
                        Thread.Sleep(100);
                        this.ucLogCargaRemotaTCP.Loja = loja.CodigoInt;
                        this.ucLogCargaRemotaTCP.Inicia();
                    }
                }
                else
                {
                    this.ucLogCargaRemotaTCP.Para();
                }
            }
            else
            {
                this.ucLogCargaRemotaTCP.Para();
            }
        }

        /// <summary>
        /// The nested assignment sets the status control's Visible and Enabled to habilita and
        /// shows the list view and its title only when habilita is false. For example, true shows
        /// both synchronization controls and hides the list, and false does the reverse.
        /// </summary>
        private void HabilitaControlesSincronizacao(Boolean habilita)
        {
            this.pnlTituloListView.Visible = this.listViewBalancas.Visible = !(this.ucPedidoSincronizacaoStatus1.Visible = this.ucPedidoSincronizacaoStatus1.Enabled = habilita);

            this.ucPedidoSincronizacao.Visible = this.ucPedidoSincronizacao.Enabled = habilita;
        }
        /// <summary>
        /// Atualiza o estado da transmissão dos dados para a balança
        /// </summary>
        private void RefreshEstadoDaTransmissao()
        {
            LojaTO loja = this.ObtemLoja();
            if (loja != null)
            {
                this.ucEstadoTransmissao.Encerra();
                this.ucEstadoTransmissao.UnidadeNegocio = loja.CodigoInt;
                this.ucEstadoTransmissao.Inicializa();
            }
            else
                this.ucEstadoTransmissao.Encerra();
        }

        /// <summary>
        /// Only every fifth call does the work. The scale hash is cleared so the scale view redraws
        /// when it is next shown. The selected store is remembered by the code in its item's Tag
        /// and selected again after a redraw. The list is rebuilt only when the icon captions
        /// differ from the last build. Each item's image index is the store's state value.
        /// </summary>
        private void RefreshLojas()
        {
            this.contadorRefreshLojas++;

            //Esse loop so permite a atualização que é pra ver falhas de balança se não tava na central com aba de falha balança
            if (this.contadorRefreshLojas % 5 != 0)
                return;
            
            this.hashCodeListaBalancas = null;
            string codigoLojaSelecionada = string.Empty;
            if (this.listViewBalancas.SelectedItems.Count > 0)
            {
                if (this.listViewBalancas.SelectedItems[0].Tag != null && this.listViewBalancas.SelectedItems[0].Tag is DadosLoja)
                {
                    codigoLojaSelecionada = (this.listViewBalancas.SelectedItems[0].Tag as DadosLoja).Codigo.ToString();
                }
            }

            List<DadosLoja> listaDadosLoja;
            StringBuilder hashCodeAtual;
            this.AnalisaLojas(out listaDadosLoja, out hashCodeAtual);

            bool atualizaLista = false;

            if (!(Metodos.NullAsString(hashCodeListaLojas).Trim().Equals(hashCodeAtual.ToString().Trim())))
            {
                atualizaLista = true;
                hashCodeListaLojas = hashCodeAtual.ToString();
            }

            if (atualizaLista)
            {
                this.listViewBalancas.Items.Clear();
                this.listViewBalancas.ShowItemToolTips = true;

                foreach (DadosLoja dados in listaDadosLoja)
                {
                    this.listViewBalancas.Items.Add(dados.DescricaoParaIcone, (int)dados.Estado);
                    this.listViewBalancas.Items[this.listViewBalancas.Items.Count - 1].Tag = dados;
                    this.listViewBalancas.Items[this.listViewBalancas.Items.Count - 1].ToolTipText = dados.Loja.Nome;
                    if (dados.Codigo.ToString().Equals(codigoLojaSelecionada))
                        this.listViewBalancas.Items[this.listViewBalancas.Items.Count - 1].Selected = true;
                }

                // Falls back to the first item so that ObtemLoja and the details always have a
                // store to use.
                if (this.listViewBalancas.SelectedItems.Count == 0 && this.listViewBalancas.Items.Count > 0)
                    this.listViewBalancas.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Queries every store's scales and builds a state and icon caption for each, plus a hash
        /// of all captions. Stores whose connection check fails are left out of the list and the
        /// hash. Any store whose scales failed or are out of date starts the store-problem warning,
        /// and none stops it.
        /// </summary>
        private void AnalisaLojas(out List<DadosLoja> ListaDadosLoja, out StringBuilder hashCode)
        {
            ListaDadosLoja = new List<DadosLoja>();
            var listaTodasAsLojas = LojaNegocio.RetornaListaSomenteLojas(string.Empty);

            Boolean notificaSincronizacao = false;
            if (InformacoesMGV.ModoCentral && InformacoesMGV.LojaCentral != null)
                notificaSincronizacao = MonitorServicoNegocio.ExibeNotificacoesDeSincronizacao(InformacoesMGV.LojaCentral.CodigoInt);

            hashCode = new StringBuilder();
            bool emitirErroLoja = false;
            //Acessar todas as lojas e verificar os estados delas
            var contadorLojas = 0;
            foreach (var loja in listaTodasAsLojas)
            {
                //Problema com tela branca ao mover form ou TabPage
                if (contadorLojas++ % 3 == 0)
                    Application.DoEvents();

                if (this.pedidoFecharApp)
                {
                    //Para não percorrer até o fim a acessando os bancos.
                    break;
                }
                //Estrutura para armazenar todos os dados coletados
                DadosLoja dadosLoja = new DadosLoja();
                dadosLoja.Codigo = loja.CodigoInt;
                dadosLoja.DescricaoTO = loja.Nome;
                dadosLoja.Loja = loja;
                EstadoDaLojasEnum estadoDasBalancas = EstadoDaLojasEnum.desconhecida;

                int tagEstadoExibidoNaTela;
                string estadoExibidoTela;
                //Deixar isso no final, pois precisa do estado de cada balança para formar o estado da loja.
                using (BalancaNegocio bn = new BalancaNegocio(loja.CodigoInt))
                {
                    try
                    {
                        // continue leaves the using block through the finally, so FinalizaConexao
                        // still runs for a store whose connection was never opened.
                        if (!bn.ValidaConexao(false))
                            continue;

                        bn.AbreConexao();
                        bn.TrabalharDesconectado = false;

                        var listaBalancas = bn.SelecionaTOs(false);
                        List<int> listaNumeroBalanca = new List<int>();
                        bool falhaCom = false;
                        bool desatualizada = false;
                        bool atualizada = false;
                        // The scan stops at the first scale that is out of date or failed.
                        // Example: OK, DESATUALIZADA, FALHA gives desatualizada, and OK, OK, FALHA
                        // gives falha. Only all-OK or OK mixed with other states gives atualizada,
                        // and no OK scale gives desconhecida.
                        foreach (BalancaTO balanca in listaBalancas)
                        {
                            listaNumeroBalanca.Add(Convert.ToInt32(balanca.Codigo));
                            //Verificações de estado da Balanca.
                            if (balanca.EstadoUltimaCom == EstadoBalancaControleEnum.DESATUALIZADA)
                            {
                                desatualizada = true;
                                break;
                            }
                            else if (balanca.EstadoUltimaCom == EstadoBalancaControleEnum.FALHA)
                            {
                                falhaCom = true;
                                break;
                            }
                            else if (balanca.EstadoUltimaCom == EstadoBalancaControleEnum.OK)
                            {
                                atualizada = true;
                            }
                        }

                        if (falhaCom)
                        {
                            estadoDasBalancas = EstadoDaLojasEnum.falha;
                            tagEstadoExibidoNaTela = (int)Enumerador.RecuperaTraducaoTagAttribute(EstadoBalancaControleEnum.FALHA);
                        }

                        else if (desatualizada)
                        {
                            estadoDasBalancas = EstadoDaLojasEnum.desatualizada;
                            tagEstadoExibidoNaTela = (int)Enumerador.RecuperaTraducaoTagAttribute(EstadoBalancaControleEnum.DESATUALIZADA);
                        }

                        else if (atualizada)
                        {
                            estadoDasBalancas = EstadoDaLojasEnum.atualizada;
                            tagEstadoExibidoNaTela = (int)Enumerador.RecuperaTraducaoTagAttribute(EstadoBalancaControleEnum.OK);
                        }

                        else
                        {
                            estadoDasBalancas = EstadoDaLojasEnum.desconhecida;
                            tagEstadoExibidoNaTela = (int)Enumerador.RecuperaTraducaoTagAttribute(EstadoBalancaControleEnum.DESCONHECIDA);
                        } 
                        
                        //Caso tenho coletado falhas de conexão. Exibe aviso de loja com problema
                        if (falhaCom || desatualizada)
                        {
                            emitirErroLoja = true;
                        }
                    }
                    finally
                    {
                        bn.TrabalharDesconectado = true;
                        bn.FinalizaConexao();
                    }
                }

                // An up-to-date store whose last central synchronization failed is shown as out of
                // date. This downgrade does not set emitirErroLoja, so on its own it does not
                // start the warning.
                if (estadoDasBalancas == EstadoDaLojasEnum.atualizada && notificaSincronizacao)
                {
                    if (MonitorServicoNegocio.HouveFalhaNaUltimaSincronizacao(InformacoesMGV.LojaCentral.CodigoInt, dadosLoja.Codigo))
                    {
                        estadoDasBalancas = EstadoDaLojasEnum.desatualizada;
                        tagEstadoExibidoNaTela = (int)Enumerador.RecuperaTraducaoTagAttribute(EstadoBalancaControleEnum.DESATUALIZADA);
                    }
                }

                // The translated state ends up in estadoExibidoTela and the icon caption, e.g.
                // "12 - <state text>".
                estadoExibidoTela = TraducaoAlnolor.TraduzTagCache(tagEstadoExibidoNaTela, string.Empty);
                string descricaoIcone = string.Format("{0} - {1}", loja.CodigoInt, estadoExibidoTela);
                dadosLoja.Estado = estadoDasBalancas;
                dadosLoja.DescricaoParaIcone = descricaoIcone;
                

                ListaDadosLoja.Add(dadosLoja);

                hashCode.AppendLine(descricaoIcone);
            }

            // Reads configuracaoMonitorNegocio without a null test. RefreshMonitor calls this only
            // after checking it, while RefreshLojas does not.
            if (emitirErroLoja)
            {
                if (this.configuracaoMonitorNegocio.Entidade.Ativo && this.configuracaoMonitorNegocio.Entidade.ExibirErroLoja)
                    this.IniciaAvisoLojaComProblema();
            }
            else
            {
                this.ParaAvisoLojaComProblema();
            }
        }

        /// <summary>
        /// Inicia a emição de aviso de Loja com problema
        /// </summary>
        private void IniciaAvisoLojaComProblema()
        {
            if (!this.tmAvisoLojaComFalha.Enabled)
            {
                this.tmAvisoLojaComFalha.Start();
                this.IniciaIconePiscando(CONSTANTES.TAG_LOJA_COM_PROBLEMA);
                LoggerApp.GeraLog(TraducaoAlnolor.TraduzTagCache(CONSTANTES.TAG_LOJA_COM_PROBLEMA_LOG, "Detectado loja com problema - MGV6Monitor"), CategoriaLogAplicacao.AVISO, false, true);
                //Se deve tocar som
                if (TocarAlertaSonoro())
                {
                    if (!this.TocandoSom())
                    {
                        try
                        {
                            this.TocadorSom = Funcoes.TocarSom(this.configuracaoMonitorNegocio.Entidade.ArquivoSom);
                        }
                        catch (Exception ex)
                        {
                            LoggerApp.GeraLog(ex.Message, CategoriaLogAplicacao.ERRO, false, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Para a emição de aviso de Loja com problema
        /// </summary>
        private void ParaAvisoLojaComProblema()
        {
            if (this.tmAvisoLojaComFalha.Enabled)
            {
                this.tmAvisoLojaComFalha.Stop();
                this.RemoveHintIcone(CONSTANTES.TAG_LOJA_COM_PROBLEMA);
                this.lblEstadoLojas_E_Balancas.ForeColor = Color.White;
                this.PararSom();
            }
        }

        /// <summary>
        /// Runs every 500 ms while the warning is active and alternates the list title between
        /// white and red.
        /// </summary>
        private void tmAvisoLojaComFalha_Tick(object sender, EventArgs e)
        {
            if (lblEstadoLojas_E_Balancas.ForeColor == Color.White)
                lblEstadoLojas_E_Balancas.ForeColor = Color.Red;
            else
                lblEstadoLojas_E_Balancas.ForeColor = Color.White;
        }

        /// <summary>
        /// Shows the scales of the resolved store. The store hash is cleared so the store view
        /// redraws when it is next shown. The selected scale is remembered by the first two
        /// characters of its item text, e.g. "07 - ...". The hash starts with the store code and
        /// holds each scale's code, state and last gateway date, so the list is rebuilt only when
        /// one of these or the store changes. Otherwise the selection and details stay as they are.
        /// </summary>
        private void RefreshBalancas()
        {
            this.hashCodeListaLojas = null;
            string codigoBalancaSelecionada = string.Empty;
            if (this.listViewBalancas.SelectedItems.Count > 0)
            {
                codigoBalancaSelecionada = this.listViewBalancas.SelectedItems[0].Text.Substring(0, 2);
            }

            LojaTO lojaSelecionada = this.ObtemLoja();
            if (lojaSelecionada != null)
            {
                using (BalancaNegocio balancaNegocio = new BalancaNegocio(lojaSelecionada.CodigoInt))
                {
                    try
                    {
                        //Verificar se precisa recarregar os dados
                        if (!balancaNegocio.ValidaConexao(false))
                        {
                            // With no connection, the previous store's scales and details are
                            // cleared so they are not shown as current data.
                            this.listViewBalancas.Items.Clear();
                            this.LimpaDetalhesBalanca();
                            return;
                        }

                        balancaNegocio.AbreConexao();
                        balancaNegocio.TrabalharDesconectado = false;

                        var listaBalancas = balancaNegocio.SelecionaTOs(false);

                        if (listaBalancas.Count == 0)
                            this.LimpaDetalhesBalanca();

                        Boolean recarregarLista = false;
                        StringBuilder hashCodeAtual = new StringBuilder(lojaSelecionada.Codigo + "|");

                        foreach (BalancaTO balanca in listaBalancas)
                            hashCodeAtual.AppendLine(string.Format("{0}|{1}|{2}",balanca.Codigo,balanca.EstadoUltimaCom, Metodos.NullAsString(balanca.DataUltimaComunicacaoGW)));

                        if (!hashCodeAtual.ToString().Equals(this.hashCodeListaBalancas))
                        {
                            recarregarLista = true;
                            this.hashCodeListaBalancas = hashCodeAtual.ToString();
                        }
                        
                        if (recarregarLista)
                        {
                            this.listViewBalancas.Items.Clear();   
                         
                            foreach (BalancaTO balanca in listaBalancas)
                            {
                                string codigoBalanca = string.Format(CONSTANTES.FORMATO_BALANCA, Convert.ToInt32(balanca.Codigo));
                                bool selecionaBalanca = codigoBalanca == codigoBalancaSelecionada;

                                int? codigoTraducao = Enumerador.RecuperaTraducaoTagAttribute(balanca.EstadoUltimaCom);
                                string estadoBalancaTraduzido = balanca.EstadoUltimaCom.ToString();

                                if (codigoTraducao != null)
                                {
                                    estadoBalancaTraduzido = TraducaoAlnolor.TraduzTagCache((int)codigoTraducao, string.Empty);
                                }

                                codigoBalanca = codigoBalanca + " - " + estadoBalancaTraduzido;

                                // The scale state value is used directly as the image index into
                                // the shared image list.
                                this.listViewBalancas.Items.Add(codigoBalanca, (int)balanca.EstadoUltimaCom);
                                this.listViewBalancas.Items[this.listViewBalancas.Items.Count - 1].Selected = selecionaBalanca;
                            } 
                                    
                                                        
                            // Details are loaded over the connection already open here. Selecting
                            // items raises SelectedIndexChanged, which loads the details again
                            // with a null connection argument.
                            this.CarregaDetalhesBalancaSelecionada(balancaNegocio.Conexao);
                            if (this.listViewBalancas.SelectedItems.Count == 0 && this.listViewBalancas.Items.Count > 0)
                                this.listViewBalancas.Items[0].Selected = true;
                        }
                    }
                    finally
                    {
                        balancaNegocio.TrabalharDesconectado = true;
                        balancaNegocio.FinalizaConexao();
                    }
                }
            }
            else
            {
                this.listViewBalancas.Items.Clear();
                this.LimpaDetalhesBalanca();
            }
        }

        /// <summary>
        /// Central mode always uses the central unit for configuration, logging and service
        /// monitoring. Store mode uses the store shown.
        /// </summary>
        private LojaTO ObtemGlobalOuLoja()
        {
            LojaTO globalOuLoja;

            if (InformacoesMGV.ModoCentral)
                globalOuLoja = InformacoesMGV.LojaCentral;
            else
                globalOuLoja = ObtemLoja();

            return globalOuLoja;
        }

        /// <summary>
        /// In central mode, with only the central entry there is no store. At index 0, a store
        /// clicked in the list view wins, otherwise the first real store is used. Any other index
        /// returns that entry, moving past the synchronization entry. Example with [central, sync,
        /// A, B]: index 0 with no click gives A, index 1 gives A, index 3 gives B. In store mode
        /// the first combo entry is returned.
        /// </summary>
        private LojaTO ObtemLoja()
        {
            LojaTO lojaSelecionada = null;

            if (InformacoesMGV.ModoCentral)
            {
                if (cbLojas.Items.Count > 1)
                {
                    //Todas as Lojas
                    if (this.cbLojas.SelectedIndex == CONSTANTES.COD_INDEX_TODAS_AS_LOJAS)
                    {
                        //Caso tenho clicando em uma loja na listview de balanças.
                        if (listViewBalancas.SelectedItems.Count == 1 && listViewBalancas.SelectedItems[0].Tag is DadosLoja)
                        {
                            lojaSelecionada = (listViewBalancas.SelectedItems[0].Tag as DadosLoja).Loja;
                        }
                        else
                        {
                            //Pega a loja da segunda posição do combo
                            int posItem = 1;
                            if ((cbLojas.Items[posItem] as LojaTO).CodigoInt == CONSTANTES.COD_INFO_SINCRONIZACAO)
                                posItem++;

                            if (posItem < cbLojas.Items.Count)
                                lojaSelecionada = cbLojas.Items[posItem] as LojaTO;
                        }
                    }
                    else
                    {
                        //Pega do combo a Loja Selecionada pelo index.
                        int posItem = this.cbLojas.SelectedIndex;
                        // If the synchronization entry itself is selected, the next item is
                        // returned, if there is one.
                        if ((cbLojas.Items[posItem] as LojaTO).CodigoInt == CONSTANTES.COD_INFO_SINCRONIZACAO)
                            posItem++;

                        if (posItem < cbLojas.Items.Count)
                            lojaSelecionada = cbLojas.Items[posItem] as LojaTO;
                    }
                }
            }
            else
            {
                if (cbLojas.Items.Count > 0)
                    //retorna uma loja configurada no Monitor.
                    lojaSelecionada = cbLojas.Items[0] as LojaTO;
            }
            return lojaSelecionada;
        }
        /// <summary>
        /// Fills the details table for the scale selected in the list view, reading it by its
        /// two-digit code. Nothing changes when no item is selected, and an unknown code clears the
        /// table. lblCargaAtual shows the program load number of the scale record, while
        /// lbNCargaProg shows the supervision table's number, or "----" when it returns -1. Any
        /// exception is logged and leaves the table partly filled.
        /// </summary>
        private void CarregaDetalhesBalancaSelecionada(System.Data.SqlClient.SqlConnection conexaoBD)
        {
            try
            {
                //Só o código da balança no listview so esta lá pra facilitar a seleção na combo.
                LojaTO loja = ObtemLoja();
                if (loja != null)
                {
                    using (BalancaNegocio balancaNegocio = new BalancaNegocio(loja.CodigoInt))
                    {
                        balancaNegocio.Conexao = conexaoBD;
                        if (this.listViewBalancas.SelectedItems.Count > 0)
                        {
                            string codigoBalanca = this.listViewBalancas.SelectedItems[0].Text.Substring(0, 2);
                            if (balancaNegocio.Localiza(Convert.ToInt32(codigoBalanca), null))
                            {
                                this.lblObs.Text = balancaNegocio.Observacao.Trim();
                                this.lbEndIP.Text = balancaNegocio.EnderecoIP;
                                this.lbEndRede.Text = string.Format(CONSTANTES.FORMATO_BALANCA, balancaNegocio.Codigo);

                                if (balancaNegocio.CodEtiqueta.HasValue)
                                {
                                    EtiquetaLojaTO etiqLojaTO = balancaNegocio.EtiquetaLoja.SelecionaEtiquetaLojaPorCodigo(balancaNegocio.CodEtiqueta.Value);
                                    this.lbEtqBal.Text = etiqLojaTO.DescricaoEtiqueta;
                                }
                                else
                                    this.lbEtqBal.Text = string.Empty;

                                if (balancaNegocio.TipoBalanca.Localiza(balancaNegocio.CodTipoBalanca, null))
                                    this.lbModeloBal.Text = balancaNegocio.TipoBalanca.FTipoBalancaTO.Nome;
                                else
                                    this.lbModeloBal.Text = string.Empty;

                                this.lbNCargaBal.Text = string.Format(CONSTANTES.FORMATO_NCARGA, balancaNegocio.NumeroCargaBalanca);
                                lblCargaAtual.Text = string.Format(CONSTANTES.FORMATO_NCARGA, balancaNegocio.NumeroCargaPrograma);
                                this.lbNetqBal.Text = balancaNegocio.NumeroEtiquetaImpressa.ToString();
                                this.lbVerBal.Text = balancaNegocio.VersaoBalanca;

                                if (!balancaNegocio.DataUltimaComunicacaoGW.HasValue)
                                    this.lbDataCxGW.Text = string.Empty;
                                else
                                {
                                    this.lbDataCxGW.Text = balancaNegocio.DataUltimaComunicacaoGW.Value.ToString("dd/MM/yyyy HH:mm:ss");
                                }

                                var infoCargaPrograma = balancaNegocio.SelecionaNumeroCargaProgramaPorBalancaTabelaSupervisao(Convert.ToInt32(codigoBalanca), false);
                                if (infoCargaPrograma.Item1 != -1)
                                    this.lbNCargaProg.Text = string.Format(CONSTANTES.FORMATO_NCARGA, infoCargaPrograma.Item1);
                                else
                                    this.lbNCargaProg.Text = "----";

                            }
                            else
                                this.LimpaDetalhesBalanca();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERRO, ex, this.GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name, InformacoesMGV.CodigoUsuarioCorrente);
            }
        }
        /// <summary>
        /// Clears every value label of the details table. Load also calls it to remove the
        /// designer's placeholder texts.
        /// </summary>
        private void LimpaDetalhesBalanca()
        {
            this.lbEndIP.Text = string.Empty;
            this.lbEndRede.Text = string.Empty;
            this.lbEtqBal.Text = string.Empty;
            this.lbModeloBal.Text = string.Empty;
            this.lbNCargaBal.Text = string.Empty;
            this.lbNCargaProg.Text = string.Empty;
            this.lbNetqBal.Text = string.Empty;
            this.lbVerBal.Text = string.Empty;

            this.lbDataCxGW.Text = string.Empty;
            this.lblObs.Text = string.Empty;
            lblCargaAtual.Text = string.Empty;
        }
        #endregion

        #region Atualizar visão Monitor
        /// <summary>
        /// The timer is stopped for the whole tick and restarted in finally, even after an
        /// exception, unless the monitor is closing. A slow tick therefore never overlaps the next one.
        /// </summary>
        private void tmRefreshInformacoes_Tick(object sender, EventArgs e)
        {
            try
            {
                //Pára o timer.
                this.tmRefreshInformacoes.Stop();
                //Caso o monitor deva fechar fecha e para, ponto final.
                if (this.VerificaSeDeveFecharMonitor())
                    return;

                this.VerificaSeDeveApresentarMonitor();
                this.AtualizaConfiguracaoMonitor();
                //Caso detecte que o arquivo ini de folha_loja foi alterado recarrega as lojas.
                this.VerificaSePrecisaRecarregarLojas();

                //Carrega a configuração de contingencia a cada 10 ciclos do timer

                if (!(this.countLoadContingencia > 0))
                {
                    this.CarregaContingencia();
                    this.countLoadContingencia = 10;
                    GC.Collect();
                }
                else
                    this.countLoadContingencia--;

                // Checked a second time because the steps above can be slow. A close request found
                // now stops the tick before service registration and the refresh.
                if (this.VerificaSeDeveFecharMonitor())
                    return;

                this.RegistraAtividadeServicos();

                // While the server is in contingency, only the checks above run and the views are
                // left as they are.
                if (!_ConfiguracaoContingencia.ServidorEmContingencia())
                    this.RefreshMonitor();
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.ERRO, ex, this.GetType().ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name);

            }
            finally
            {
                //re-incia o timer.
                if (!this.pedidoFecharApp)
                    tmRefreshInformacoes.Start();
            }
        }

        /// <summary>
        /// Shows the form when the show-monitor file check reports it, even while hidden in the
        /// tray.
        /// </summary>
        private void VerificaSeDeveApresentarMonitor()
        {
            if (Funcoes.VerificaArquivoApresentarMonitor())
            {
                this.ApresentaMonitor();
            }
        }

        /// <summary>
        /// Registers service activity on the first call, then only after more than 10 seconds. The
        /// monitor object is created once for the central unit or the current store. If none is
        /// available yet, creation is retried on a later call.
        /// </summary>
        private void RegistraAtividadeServicos()
        {
            if (!this.swMonitoramentoRegistroServico.IsRunning || this.swMonitoramentoRegistroServico.Elapsed.TotalSeconds > 10)
            {
                this.swMonitoramentoRegistroServico.Restart();
                if (this.monitorServicoNegocio == null)
                {
                    LojaTO lojaDeMonitoramento = this.ObtemGlobalOuLoja();
                    if (lojaDeMonitoramento != null)
                        this.monitorServicoNegocio = new MonitorServicoNegocio(lojaDeMonitoramento.CodigoInt);
                }

                if (this.monitorServicoNegocio != null)
                    this.monitorServicoNegocio.MonitoraTodosOsServicos(ref this.monitorEmExecucao);
            }
        }

        /// <summary>
        /// Retorna o intervalo de tempo a ser aplicado para alertar do produto vendido. Retorna o menor
        /// tempo encontrado de todas as lojas configuradas no sistema.
        /// </summary>
        /// <returns></returns>
        private int EncontraTempoVerifProdVencido()
        {
            int tempoVencido = Int32.MaxValue;

            //Acessar todas as lojas e verificar os estados delas
            var contadorLojas = 0;
            foreach (LojaTO loja in cbLojas.Items)
            {
                //Problema com tela branca ao mover form ou TabPage
                if (contadorLojas++ % 3 == 0)
                    Application.DoEvents();

                if (loja.CodigoInt == CONSTANTES.COD_TODAS_AS_LOJAS || loja.CodigoInt == CONSTANTES.COD_INFO_SINCRONIZACAO)
                {
                    //Considera a loja com o codigo (-1) como sendo todas, entao nao pega o valor da validade dela
                    continue;
                }

                if (this.pedidoFecharApp)
                {
                    //Para não percorrer até o fim a acessando os bancos.
                    break;
                }

                using (ConfiguracaoAplicacaoNegocio cn = new ConfiguracaoAplicacaoNegocio(loja.CodigoInt))
                {
                    if (!cn.ValidaConexao(false))
                        continue;

                    ConfiguracaoAplicacaoTO cfg = cn.CarregaDadosValidade(null);

                    //Tem que armazenar em uma propriedade da loja pois serão usados depois
                    loja.Tag = cfg;

                    if (cfg.IntevaloEmMinutosParaAplicarValidade < tempoVencido)
                    {
                        tempoVencido = cfg.IntevaloEmMinutosParaAplicarValidade;
                    }
                }
            }

            return tempoVencido;
        }

        /// <summary>
        /// Realiza o procedimento de busca pelos produtos com validade vencida
        /// </summary>
        private void VerificaProdutosVencidos()
        {
            //Variáveis para controlar processamento, caso atingir true nos dois para de fazer consultas
            bool deveEmitirSonoro = false;
            bool deveEmitirLembrete = false;
            bool produtosVencidos = false;
            string arquivoSom = null;

            //Acessar todas as lojas e verificar os estados delas
            foreach (LojaTO loja in cbLojas.Items)
            {
                if (loja.CodigoInt == CONSTANTES.COD_TODAS_AS_LOJAS || loja.CodigoInt == CONSTANTES.COD_INFO_SINCRONIZACAO)
                {
                    //Considera a loja com o codigo (-1) como sendo todas, entao nao pega o valor da validade dela
                    continue;
                }

                if (this.pedidoFecharApp)
                {
                    //Para não percorrer até o fim a acessando os bancos.
                    return;
                }

                // Stores without cached settings, because unreachable when the interval was
                // computed, are skipped.
                ConfiguracaoAplicacaoTO cfg = loja.Tag as ConfiguracaoAplicacaoTO;
                if (cfg == null)
                    continue;

                //Verifica se tem que reproduzir som
                if (cfg.EmiteAvisoSonoroVencimento && File.Exists(cfg.ArquivoSomParaAvisoVencimento))
                {
                    deveEmitirSonoro = true;
                    arquivoSom = cfg.ArquivoSomParaAvisoVencimento;
                }

                //Verifica se tem que emitir aviso no tray
                if (cfg.EmiteAvisoVencimentoMonitor)
                    deveEmitirLembrete = true;

                if (deveEmitirSonoro && deveEmitirLembrete)
                {
                    //se as duas rotinas atingiram true, para de processar laço
                    break;
                }
            }

            if (deveEmitirSonoro || deveEmitirLembrete)
            {
                this.lojasComProdVencido = new List<LojaTO>();

                //Acessar todas as lojas e verificar os estados delas
                var contadorLojas = 0;
                foreach (LojaTO loja in cbLojas.Items)
                {
                    if (loja.CodigoInt == CONSTANTES.COD_TODAS_AS_LOJAS || loja.CodigoInt == CONSTANTES.COD_INFO_SINCRONIZACAO)
                    {
                        //Considera a loja com o codigo (-1) como sendo todas, entao nao pega o valor da validade dela
                        continue;
                    }

                    //Problema com tela branca ao mover form ou TabPage
                    if (contadorLojas++ % 3 == 0)
                        Application.DoEvents();

                    if (this.pedidoFecharApp)
                    {
                        //Para não percorrer até o fim a acessando os bancos.
                        return;
                    }

                    using (TransacaoBalancaNegocio tbn = new TransacaoBalancaNegocio(loja.CodigoInt))
                    {
                        if (!tbn.ValidaConexao(false))
                            continue;

                        if (tbn.RetornaTransacoesQueEstaoParaVencer().Count > 0)
                        {
                            produtosVencidos = true;

                            //Quebra laço
                            break;
                        }
                    }
                }
            }

            // The sound plays while products are expiring. When the condition ends, it is stopped
            // only if it was this warning that started it.
            if (deveEmitirSonoro && produtosVencidos)
            {
                //A emissão de som tem que continuar até o seller confirmar o vencimento
                if (!this.TocandoSom())
                {
                    try
                    {
                        this.TocadorSom = Funcoes.TocarSom(arquivoSom);
                    }
                    catch (Exception ex)
                    {
                        LoggerApp.GeraLog(ex.Message, CategoriaLogAplicacao.ERRO, false, true);
                    }
                }
                this.emitindoAvisoSonoroProdVencido = true;
            }
            else
            {
                if (this.emitindoAvisoSonoroProdVencido)
                    PararSom();

                this.emitindoAvisoSonoroProdVencido = false;
            }

            if (deveEmitirLembrete && produtosVencidos)
            {
                this.IniciaIconePiscando(CONSTANTES.TAG_PROD_VENC);

                LoggerApp.GeraLog(TraducaoAlnolor.TraduzTagCache(CONSTANTES.TAG_PROD_VENC_LOG, "Detectado produtos com problema de validade - MGV6Monitor"), CategoriaLogAplicacao.AVISO, false, true);
            }
            else
            {
                this.RemoveHintIcone(CONSTANTES.TAG_PROD_VENC);
            }
        }

        /// <summary>
        /// True only when a player exists and reports that it is playing. A finished player counts
        /// as not playing, so a new alert can start the sound again.
        /// </summary>
        private Boolean TocandoSom()
        {
            return TocadorSom != null && TocadorSom.Estado == EstadoMp3Player.Tocando;
        }
        /// <summary>
        /// Stops and drops the player only while it is playing. This one player is shared by the
        /// service, store and expiry alerts.
        /// </summary>
        private void PararSom()
        {
            if (this.TocandoSom())
            {
                TocadorSom.Parar();
                TocadorSom = null;
            }
        }
        /// <summary>
        /// Tag 0 clears every warning tag, and any other value removes only that tag.
        /// </summary>
        private void RemoveHintIcone(int tag)
        {
            if (tag != 0)
                this.listaTagsHint.Remove(tag);
            else
                this.listaTagsHint.Clear();
        }
        /// <summary>
        /// Adding is skipped when the tag is present, so repeated detections never duplicate a hint
        /// line.
        /// </summary>
        private void IniciaIconePiscando(int tag)
        {
            if (!this.listaTagsHint.Contains(tag))
            {
                this.listaTagsHint.Add(tag);
            }
        }
        /// <summary>
        /// Joins one "» text" line per active tag, pads to MAX_CARAC_HINT, cuts to that length and
        /// trims. Example: two translated texts of 40 characters each give 86 characters, which are
        /// cut to 63, so the second line is shortened.
        /// </summary>
        private string CriaTextoHint()
        {
            string retorno = string.Empty;

            foreach (int tag in listaTagsHint)
            {
                retorno = retorno + "» " + TraducaoAlnolor.TraduzTagCache(tag, string.Empty) + "\n";
            }

            return retorno.PadRight(MAX_CARAC_HINT).Substring(0,MAX_CARAC_HINT).Trim();
        }

        /// <summary>
        /// Creates the configuration object on first use and then reuses it, switching its unit
        /// when the resolved store or central unit changes. The configuration is reloaded on every
        /// refresh tick, so changes take effect within one tick.
        /// </summary>
        private void AtualizaConfiguracaoMonitor()
        {
            LojaTO globalOuLoja = ObtemGlobalOuLoja();
            if (globalOuLoja != null)
            {
                //Inicializa Configuração Monitor
                if (this.configuracaoMonitorNegocio == null)
                    this.configuracaoMonitorNegocio = new ConfiguracaoMonitorNegocio(globalOuLoja.CodigoInt);
                else if (this.configuracaoMonitorNegocio.NumeroUnidadeNegocio != globalOuLoja.CodigoInt)
                    this.configuracaoMonitorNegocio.NumeroUnidadeNegocio = globalOuLoja.CodigoInt;

                this.configuracaoMonitorNegocio.CarregaConfiguracaoAtualMonitor(true);
            }
        }

        /// <summary>
        /// When the close-request check reports it, it disables the synchronization controls, stops
        /// both timers, marks the exit so loops and the refresh restart stop, and closes for real.
        /// Both the refresh tick and the 1-second close timer call it.
        /// </summary>
        private Boolean VerificaSeDeveFecharMonitor()
        {
            if (Funcoes.VerificaSeDeveFecharMonitor())
            {
                pedidoFecharApp = true;
                this.ucPedidoSincronizacao.Enabled = false;
                this.ucPedidoSincronizacaoStatus1.Enabled = false;
                this.monitorEmExecucao = false;
                tmRefreshInformacoes.Enabled = false;
                timerFecharMonitor.Stop();
                this.cancelarSaida = false;
                this.Close();
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Atualiza os dados do log
        /// </summary>
        private void RefreshLog()
        {
            try
            {
                LojaTO globalOuLoja = this.ObtemGlobalOuLoja();
                if (globalOuLoja != null)
                {
                    using (NVSLogAplicacao nvsLogAplicacao = new NVSLogAplicacao(globalOuLoja.CodigoInt))
                    {
                        // Only warning-category entries of the last 6 days are listed.
                        DataTable listaDados = nvsLogAplicacao.ListaLogAplicacao("CLG_SEQUENCIAL =" + ((Int32)CategoriaLogAplicacao.AVISO).ToString(), 6);

                        this.dgvLog.AutoGenerateColumns = false;
                        if (this.dgvLog.DataSource != null && this.dgvLog.DataSource is IDisposable)
                        {
                            ((IDisposable)this.dgvLog.DataSource).Dispose();
                        }

                        this.dgvLog.DataSource = listaDados;
                    }
                    this.colDataLog.DataPropertyName = CONSTANTES.LAP_DATA;
                    this.colMensagemLog.DataPropertyName = CONSTANTES.LAP_INFO;
                }
                else
                    this.dgvLog.DataSource = null;
                
            }
            catch
            {
                this.dgvLog.DataSource = null;
            }
        }

        /// <summary>
        /// Ignores the change events raised while CarregaLojas rebinds the combo.
        /// </summary>
        private void cbLojas_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.carregandoLojas)
            {
                this.ExecutaSelecaoComboLojas();
            }
        }

        /// <summary>
        /// SelectedIndex is -1 when the combo has no selection, e.g. an empty list. Then nothing is
        /// refreshed. Otherwise the details panels are shown only for a real store before
        /// refreshing.
        /// </summary>
        private void ExecutaSelecaoComboLojas()
        {
            if (this.cbLojas.SelectedIndex != -1)
            {
                this.pnlDetalhesBalanca.Visible = this.HaLojaSelecionada();
                this.pnlContainerTblDetalhesBalanca.Visible = this.HaLojaSelecionada();
                this.RefreshMonitor();
            }
        }

        /// <summary>
        /// Store mode always counts as selected. In central mode the selected value must be neither
        /// -1 nor -2. Convert.ToInt32 turns a null value into 0, which counts as selected.
        /// </summary>
        private Boolean HaLojaSelecionada()
        {
            return (!InformacoesMGV.ModoCentral ||
                (InformacoesMGV.ModoCentral &&
                Convert.ToInt32(this.cbLojas.SelectedValue) != CONSTANTES.COD_TODAS_AS_LOJAS &&
                !(Convert.ToInt32(this.cbLojas.SelectedValue) == CONSTANTES.COD_INFO_SINCRONIZACAO)));
        }

        /// <summary>
        /// Runs every 500 ms. With warnings active, it alternates the warning and normal icons with
        /// the combined hint. Otherwise it keeps the normal icon and the default hint. SetIcon
        /// swaps the icon only when its name changes.
        /// </summary>
        private void tmPiscaIcone_Tick(object sender, EventArgs e)
        {

            if (listaTagsHint.Count > 0)
            {
                //Monta o texto
                string hint = this.CriaTextoHint();
                if (!this.exibindoWarnIcon)
                {
                    this.SetIcon(Properties.Resources.warn, hint, "WARN");
                    this.exibindoWarnIcon = true;
                }
                else
                {
                    this.SetIcon(Properties.Resources.Icon, hint, "ICON");
                    this.exibindoWarnIcon = false;
                }

            }
            else
            {
                this.SetIcon(Properties.Resources.Icon, hintDefault, "ICON");
            }

        }
        /// <summary>
        /// Refreshes are paused while the drop-down is open so the list is not rebound under the
        /// user.
        /// </summary>
        private void cbLojas_DropDown(object sender, EventArgs e)
        {
            this.tmRefreshInformacoes.Stop();
        }

        private void cbLojas_DropDownClosed(object sender, EventArgs e)
        {
            this.tmRefreshInformacoes.Start();
        }

        /// <summary>
        /// In the all-stores view, a click on a store item triggers a full refresh, so ObtemLoja
        /// and the other panels follow the clicked store. In the scale view it only reloads the
        /// selected scale's details.
        /// </summary>
        private void listViewBalancas_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.HaLojaSelecionada())
                this.RefreshMonitor();
            else
            {
                this.CarregaDetalhesBalancaSelecionada(null);
            }
        }

        /// <summary>
        /// Keeps isMinimized in step with the window state for ApresentaMonitor(object, EventArgs).
        /// </summary>
        private void frPrincipalMonitor_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
                this.isMinimized = true;
            else
                this.isMinimized = false;
        }

        /// <summary>
        /// Runs every second on its own timer, so a close request is also seen while the refresh
        /// timer is stopped, e.g. while the store drop-down is open.
        /// </summary>
        private void timerFecharMonitor_Tick(object sender, EventArgs e)
        {
            this.VerificaSeDeveFecharMonitor();
        }

        #region Dados das lojas


        /// <summary>
        /// Estrutura para controlar os dados da loja
        /// </summary>
        private class DadosLoja
        {
            /// <summary>
            /// Typed through the full namespace. It is the same LojaTO type used elsewhere in the
            /// form.
            /// </summary>
            public Alnolor.MGV6.Comuns.TOs.LojaTO Loja { get; set; }
            public EstadoDaLojasEnum Estado { get; set; }
            public int Codigo { get; set; }
            public string DescricaoParaIcone { get; set; }
            public string DescricaoTO { get; set; }
        }

        #endregion

        /// <summary>
        /// The setup order matters: translations first, then the details are cleared, the stores
        /// loaded and the captions set, because AjustesGlobal reads the combo. Only then do the
        /// timers and the services control start. Each handler is removed before it is added, so a
        /// repeated Load never subscribes it twice.
        /// </summary>
        private void frPrincipalMonitor_Load(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                this.tmRefreshInformacoes.Stop();

                // Sets the normal icon first so that lastIcon matches what the tray shows.
                this.SetIcon(Properties.Resources.Icon, string.Empty,"ICON");

                TraducaoAlnolor.ObtemInstancia().RealizaTraducao(this);
                TraducaoAlnolor.ObtemInstancia().TraduzDataGridView(this.dgvLog);

                this.miMonitorar.Text = TraducaoAlnolor.ObtemInstancia().PegaTexto(miMonitorar.Tag.ToString(), miMonitorar.Text);
                this.miSair.Text = TraducaoAlnolor.ObtemInstancia().PegaTexto(miSair.Tag.ToString(), miSair.Text);
                this.SimTraduzido = TraducaoAlnolor.TraduzTagCache(CONSTANTES.SIM_TRAD, string.Empty);
                this.NaoTraduzido = TraducaoAlnolor.TraduzTagCache(CONSTANTES.NAO_TRAD, string.Empty);
                this.notifyIcon.Text = TraducaoAlnolor.ObtemInstancia().PegaTexto(CONSTANTES.TAG_CAPTION_LOJA.ToString(), string.Empty);
                this.LimpaDetalhesBalanca();
                this.CarregaLojas(false);
                this.AjustesGlobal();

                this.tmRefreshInformacoes.Start();

                this.tmPiscaIcone.Start();
                this.timerFecharMonitor.Start();
                this.ucServicosWindows.Inicializa();
                this.ucServicosWindows.onInterrompeNotificacaoProblema -= new EventHandler(this.ucServicosWindows_onInterrompeNotificacaoProblema);
                this.ucServicosWindows.onInterrompeNotificacaoProblema += new EventHandler(this.ucServicosWindows_onInterrompeNotificacaoProblema);
                this.ucServicosWindows.onIniciaNotificacaoProblema -= new EventHandler(this.ucServicosWindows_onIniciaNotificacaoProblema);
                this.ucServicosWindows.onIniciaNotificacaoProblema += new EventHandler(this.ucServicosWindows_onIniciaNotificacaoProblema);
                // The control starts hidden and disabled until a synchronization entry is chosen.
                this.ucPedidoSincronizacao.Height = CONSTANTES.HEIGHT_PEDIDO_SINCRONIZACAO;
                this.ucPedidoSincronizacao.Enabled = ucPedidoSincronizacao.Visible = false;

                this.swVerificaSituacaoMonitoraSinc.Start();
                // The monitor starts in the tray. It is shown on double-click, from the menu, by
                // the show-monitor file check, or by the import and transmission events. Hide is
                // posted so it runs after Show has made the window visible.
                this.BeginInvoke(new MethodInvoker(this.Hide));
            }
        }
    }
}
