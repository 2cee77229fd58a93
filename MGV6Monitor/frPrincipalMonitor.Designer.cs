namespace MGV6Monitor
{
    partial class frPrincipalMonitor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frPrincipalMonitor));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miMonitorar = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.miSair = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pEsquerdo = new System.Windows.Forms.Panel();
            this.ucEstadoTransmissao = new Alnolor.MGV6.Formularios.Comuns.Configuracao.ucEstadoTransmissao();
            this.ucImportacao = new Alnolor.MGV6.Formularios.Comuns.Configuracao.ucImportacao();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.dgvLog = new System.Windows.Forms.DataGridView();
            this.colDataLog = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMensagemLog = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel6 = new System.Windows.Forms.Panel();
            this.lblMonitorMgv6 = new System.Windows.Forms.Label();
            this.ucServicosWindows = new Alnolor.MGV6.Formularios.UserControlsMonitor.ucServicosWindows();
            this.pDireito = new System.Windows.Forms.Panel();
            this.ucPedidoSincronizacaoStatus1 = new Alnolor.MGV6.Formularios.UserControlsMonitor.ucPedidoSincronizacaoStatus();
            this.ucPedidoSincronizacao = new Alnolor.MGV6.Formularios.UserControlsMonitor.ucPedidoSincronizacao();
            this.listViewBalancas = new System.Windows.Forms.ListView();
            this.pnlTituloListView = new System.Windows.Forms.Panel();
            this.lblEstadoLojas_E_Balancas = new System.Windows.Forms.Label();
            this.ucLogCargaRemotaTCP = new Alnolor.MGV6.Formularios.UserControlsMonitor.ucLogCargaRemotaTCP();
            this.pCargaRemotaTCP = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlDetalhesBalanca = new System.Windows.Forms.Panel();
            this.lbEndRede = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.pnlContainerTblDetalhesBalanca = new System.Windows.Forms.Panel();
            this.tblDetalhesBalanca = new System.Windows.Forms.TableLayoutPanel();
            this.labelNcargaAtual = new System.Windows.Forms.Label();
            this.lblCargaAtual = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lbDataCxGW = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.lbVerBal = new System.Windows.Forms.Label();
            this.lbModeloBal = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.lbEndIP = new System.Windows.Forms.Label();
            this.lbNCargaBal = new System.Windows.Forms.Label();
            this.lbNCargaProg = new System.Windows.Forms.Label();
            this.lbEtqBal = new System.Windows.Forms.Label();
            this.lbNetqBal = new System.Windows.Forms.Label();
            this.lblObs = new System.Windows.Forms.Label();
            this.pnlComboLojas = new System.Windows.Forms.Panel();
            this.lblLojaNome = new System.Windows.Forms.Label();
            this.lblLoja = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.cbLojas = new System.Windows.Forms.ComboBox();
            this.tmRefreshInformacoes = new System.Windows.Forms.Timer(this.components);
            this.label13 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tmPiscaIcone = new System.Windows.Forms.Timer(this.components);
            this.tmAvisoServicosParados = new System.Windows.Forms.Timer(this.components);
            this.tmAvisoLojaComFalha = new System.Windows.Forms.Timer(this.components);
            this.timerFecharMonitor = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.pEsquerdo.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLog)).BeginInit();
            this.panel6.SuspendLayout();
            this.pDireito.SuspendLayout();
            this.pnlTituloListView.SuspendLayout();
            this.pCargaRemotaTCP.SuspendLayout();
            this.pnlDetalhesBalanca.SuspendLayout();
            this.pnlContainerTblDetalhesBalanca.SuspendLayout();
            this.tblDetalhesBalanca.SuspendLayout();
            this.pnlComboLojas.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Tag = "120000";
            this.notifyIcon.Text = "Monitor MGV6XX";
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miMonitorar,
            this.toolStripMenuItem1,
            this.miSair});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(142, 54);
            // 
            // miMonitorar
            // 
            this.miMonitorar.Image = global::MGV6Monitor.Properties.Resources.action_log;
            this.miMonitorar.Name = "miMonitorar";
            this.miMonitorar.Size = new System.Drawing.Size(141, 22);
            this.miMonitorar.Tag = "120001";
            this.miMonitorar.Text = "MonitorarXX";
            this.miMonitorar.Click += new System.EventHandler(this.miMonitorar_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(138, 6);
            // 
            // miSair
            // 
            this.miSair.Image = global::MGV6Monitor.Properties.Resources.stop_16_h;
            this.miSair.Name = "miSair";
            this.miSair.Size = new System.Drawing.Size(141, 22);
            this.miSair.Tag = "120002";
            this.miSair.Text = "SairXX";
            this.miSair.Click += new System.EventHandler(this.miSair_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "bal_desconhecido.png");
            this.imageList.Images.SetKeyName(1, "bal_atualizada.png");
            this.imageList.Images.SetKeyName(2, "bal_desatualizada.png");
            this.imageList.Images.SetKeyName(3, "bal_falha.png");
            this.imageList.Images.SetKeyName(4, "bal_desabilitado.png");
            this.imageList.Images.SetKeyName(5, "shop_green.png");
            this.imageList.Images.SetKeyName(6, "shop_red.png");
            this.imageList.Images.SetKeyName(7, "shop_yellow.png");
            this.imageList.Images.SetKeyName(8, "shop_gray.png");
            this.imageList.Images.SetKeyName(9, "pc_gray.png");
            this.imageList.Images.SetKeyName(10, "pc_green.png");
            this.imageList.Images.SetKeyName(11, "pc_red.png");
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.Black;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pEsquerdo);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pDireito);
            this.splitContainer1.Size = new System.Drawing.Size(1008, 730);
            this.splitContainer1.SplitterDistance = 504;
            this.splitContainer1.TabIndex = 5;
            // 
            // pEsquerdo
            // 
            this.pEsquerdo.Controls.Add(this.ucEstadoTransmissao);
            this.pEsquerdo.Controls.Add(this.ucImportacao);
            this.pEsquerdo.Controls.Add(this.panel1);
            this.pEsquerdo.Controls.Add(this.panel2);
            this.pEsquerdo.Controls.Add(this.dgvLog);
            this.pEsquerdo.Controls.Add(this.panel6);
            this.pEsquerdo.Controls.Add(this.ucServicosWindows);
            this.pEsquerdo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pEsquerdo.Location = new System.Drawing.Point(0, 0);
            this.pEsquerdo.Name = "pEsquerdo";
            this.pEsquerdo.Size = new System.Drawing.Size(504, 730);
            this.pEsquerdo.TabIndex = 18;
            // 
            // ucEstadoTransmissao
            // 
            this.ucEstadoTransmissao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucEstadoTransmissao.ExibeBotaoCancelarCarga = false;
            this.ucEstadoTransmissao.Location = new System.Drawing.Point(0, 125);
            this.ucEstadoTransmissao.MinimumSize = new System.Drawing.Size(0, 250);
            this.ucEstadoTransmissao.Name = "ucEstadoTransmissao";
            this.ucEstadoTransmissao.Size = new System.Drawing.Size(504, 286);
            this.ucEstadoTransmissao.TabIndex = 32;
            this.ucEstadoTransmissao.TelaMonitor = true;
            this.ucEstadoTransmissao.UnidadeNegocio = 0;
            this.ucEstadoTransmissao.onIniciaEstadoTransmissao += new System.EventHandler(this.ApresentaMonitor);
            // 
            // ucImportacao
            // 
            this.ucImportacao.Dock = System.Windows.Forms.DockStyle.Top;
            this.ucImportacao.Location = new System.Drawing.Point(0, 85);
            this.ucImportacao.LojaSelecionada = "";
            this.ucImportacao.Name = "ucImportacao";
            this.ucImportacao.Size = new System.Drawing.Size(504, 40);
            this.ucImportacao.TabIndex = 33;
            this.ucImportacao.UnicaLoja = true;
            this.ucImportacao.onIniciaMonitoramento += new System.EventHandler(this.ApresentaMonitor);
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = global::MGV6Monitor.Properties.Resources.titulo_monitor;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.Controls.Add(this.label3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 45);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(504, 40);
            this.panel1.TabIndex = 29;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(504, 40);
            this.label3.TabIndex = 0;
            this.label3.Tag = "120003";
            this.label3.Text = "Importação em execuçãoXX";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel2
            // 
            this.panel2.BackgroundImage = global::MGV6Monitor.Properties.Resources.titulo_monitor;
            this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel2.Controls.Add(this.label4);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 411);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(504, 40);
            this.panel2.TabIndex = 30;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(504, 40);
            this.label4.TabIndex = 0;
            this.label4.Tag = "120007";
            this.label4.Text = "Log do MGV 6XX";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dgvLog
            // 
            this.dgvLog.AllowUserToAddRows = false;
            this.dgvLog.AllowUserToDeleteRows = false;
            this.dgvLog.AllowUserToResizeRows = false;
            this.dgvLog.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvLog.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvLog.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvLog.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDataLog,
            this.colMensagemLog});
            this.dgvLog.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dgvLog.Location = new System.Drawing.Point(0, 451);
            this.dgvLog.MultiSelect = false;
            this.dgvLog.Name = "dgvLog";
            this.dgvLog.ReadOnly = true;
            this.dgvLog.RowHeadersVisible = false;
            this.dgvLog.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
            this.dgvLog.RowTemplate.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            this.dgvLog.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Window;
            this.dgvLog.RowTemplate.DefaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.dgvLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgvLog.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvLog.Size = new System.Drawing.Size(504, 129);
            this.dgvLog.TabIndex = 22;
            // 
            // colDataLog
            // 
            this.colDataLog.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.colDataLog.DataPropertyName = "Balanca";
            this.colDataLog.HeaderText = "120019";
            this.colDataLog.MinimumWidth = 100;
            this.colDataLog.Name = "colDataLog";
            this.colDataLog.ReadOnly = true;
            // 
            // colMensagemLog
            // 
            this.colMensagemLog.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colMensagemLog.DataPropertyName = "Descricao";
            this.colMensagemLog.HeaderText = "120020";
            this.colMensagemLog.MinimumWidth = 490;
            this.colMensagemLog.Name = "colMensagemLog";
            this.colMensagemLog.ReadOnly = true;
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.Black;
            this.panel6.Controls.Add(this.lblMonitorMgv6);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(504, 45);
            this.panel6.TabIndex = 36;
            // 
            // lblMonitorMgv6
            // 
            this.lblMonitorMgv6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMonitorMgv6.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMonitorMgv6.ForeColor = System.Drawing.Color.White;
            this.lblMonitorMgv6.Location = new System.Drawing.Point(0, 0);
            this.lblMonitorMgv6.Name = "lblMonitorMgv6";
            this.lblMonitorMgv6.Size = new System.Drawing.Size(504, 45);
            this.lblMonitorMgv6.TabIndex = 2;
            this.lblMonitorMgv6.Tag = "120004";
            this.lblMonitorMgv6.Text = "ALNOLOR - MONITOR MGV 6XX";
            this.lblMonitorMgv6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ucServicosWindows
            // 
            this.ucServicosWindows.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucServicosWindows.Location = new System.Drawing.Point(0, 580);
            this.ucServicosWindows.MinimumSize = new System.Drawing.Size(0, 150);
            this.ucServicosWindows.Name = "ucServicosWindows";
            this.ucServicosWindows.Size = new System.Drawing.Size(504, 150);
            this.ucServicosWindows.TabIndex = 37;
            // 
            // pDireito
            // 
            this.pDireito.Controls.Add(this.ucPedidoSincronizacaoStatus1);
            this.pDireito.Controls.Add(this.ucPedidoSincronizacao);
            this.pDireito.Controls.Add(this.listViewBalancas);
            this.pDireito.Controls.Add(this.pnlTituloListView);
            this.pDireito.Controls.Add(this.ucLogCargaRemotaTCP);
            this.pDireito.Controls.Add(this.pCargaRemotaTCP);
            this.pDireito.Controls.Add(this.pnlDetalhesBalanca);
            this.pDireito.Controls.Add(this.pnlContainerTblDetalhesBalanca);
            this.pDireito.Controls.Add(this.pnlComboLojas);
            this.pDireito.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pDireito.Location = new System.Drawing.Point(0, 0);
            this.pDireito.Name = "pDireito";
            this.pDireito.Size = new System.Drawing.Size(500, 730);
            this.pDireito.TabIndex = 41;
            // 
            // ucPedidoSincronizacaoStatus1
            // 
            this.ucPedidoSincronizacaoStatus1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucPedidoSincronizacaoStatus1.Enabled = false;
            this.ucPedidoSincronizacaoStatus1.Location = new System.Drawing.Point(0, 291);
            this.ucPedidoSincronizacaoStatus1.Name = "ucPedidoSincronizacaoStatus1";
            this.ucPedidoSincronizacaoStatus1.Size = new System.Drawing.Size(500, 0);
            this.ucPedidoSincronizacaoStatus1.TabIndex = 40;
            // 
            // ucPedidoSincronizacao
            // 
            this.ucPedidoSincronizacao.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucPedidoSincronizacao.Enabled = false;
            this.ucPedidoSincronizacao.Location = new System.Drawing.Point(0, 177);
            this.ucPedidoSincronizacao.Name = "ucPedidoSincronizacao";
            this.ucPedidoSincronizacao.Size = new System.Drawing.Size(500, 230);
            this.ucPedidoSincronizacao.TabIndex = 39;
            // 
            // listViewBalancas
            // 
            this.listViewBalancas.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listViewBalancas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewBalancas.HideSelection = false;
            this.listViewBalancas.LargeImageList = this.imageList;
            this.listViewBalancas.Location = new System.Drawing.Point(0, 291);
            this.listViewBalancas.MultiSelect = false;
            this.listViewBalancas.Name = "listViewBalancas";
            this.listViewBalancas.ShowGroups = false;
            this.listViewBalancas.Size = new System.Drawing.Size(500, 116);
            this.listViewBalancas.TabIndex = 10;
            this.listViewBalancas.UseCompatibleStateImageBehavior = false;
            this.listViewBalancas.SelectedIndexChanged += new System.EventHandler(this.listViewBalancas_SelectedIndexChanged);
            // 
            // pnlTituloListView
            // 
            this.pnlTituloListView.BackgroundImage = global::MGV6Monitor.Properties.Resources.titulo_monitor;
            this.pnlTituloListView.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlTituloListView.Controls.Add(this.lblEstadoLojas_E_Balancas);
            this.pnlTituloListView.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTituloListView.Location = new System.Drawing.Point(0, 251);
            this.pnlTituloListView.Name = "pnlTituloListView";
            this.pnlTituloListView.Size = new System.Drawing.Size(500, 40);
            this.pnlTituloListView.TabIndex = 29;
            // 
            // lblEstadoLojas_E_Balancas
            // 
            this.lblEstadoLojas_E_Balancas.BackColor = System.Drawing.Color.Transparent;
            this.lblEstadoLojas_E_Balancas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblEstadoLojas_E_Balancas.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEstadoLojas_E_Balancas.ForeColor = System.Drawing.Color.White;
            this.lblEstadoLojas_E_Balancas.Location = new System.Drawing.Point(0, 0);
            this.lblEstadoLojas_E_Balancas.Name = "lblEstadoLojas_E_Balancas";
            this.lblEstadoLojas_E_Balancas.Size = new System.Drawing.Size(500, 40);
            this.lblEstadoLojas_E_Balancas.TabIndex = 0;
            this.lblEstadoLojas_E_Balancas.Tag = "120009";
            this.lblEstadoLojas_E_Balancas.Text = "Estado das balançasXX";
            this.lblEstadoLojas_E_Balancas.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ucLogCargaRemotaTCP
            // 
            this.ucLogCargaRemotaTCP.BackColor = System.Drawing.Color.White;
            this.ucLogCargaRemotaTCP.Dock = System.Windows.Forms.DockStyle.Top;
            this.ucLogCargaRemotaTCP.Location = new System.Drawing.Point(0, 85);
            this.ucLogCargaRemotaTCP.Loja = 0;
            this.ucLogCargaRemotaTCP.Name = "ucLogCargaRemotaTCP";
            this.ucLogCargaRemotaTCP.Size = new System.Drawing.Size(500, 166);
            this.ucLogCargaRemotaTCP.TabIndex = 38;
            // 
            // pCargaRemotaTCP
            // 
            this.pCargaRemotaTCP.BackgroundImage = global::MGV6Monitor.Properties.Resources.titulo_monitor;
            this.pCargaRemotaTCP.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pCargaRemotaTCP.Controls.Add(this.label5);
            this.pCargaRemotaTCP.Dock = System.Windows.Forms.DockStyle.Top;
            this.pCargaRemotaTCP.Location = new System.Drawing.Point(0, 45);
            this.pCargaRemotaTCP.Name = "pCargaRemotaTCP";
            this.pCargaRemotaTCP.Size = new System.Drawing.Size(500, 40);
            this.pCargaRemotaTCP.TabIndex = 38;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(500, 40);
            this.label5.TabIndex = 0;
            this.label5.Tag = "120103";
            this.label5.Text = "Log do Carga Remota TCPXX";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlDetalhesBalanca
            // 
            this.pnlDetalhesBalanca.BackgroundImage = global::MGV6Monitor.Properties.Resources.titulo_monitor;
            this.pnlDetalhesBalanca.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlDetalhesBalanca.Controls.Add(this.lbEndRede);
            this.pnlDetalhesBalanca.Controls.Add(this.label7);
            this.pnlDetalhesBalanca.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlDetalhesBalanca.Location = new System.Drawing.Point(0, 407);
            this.pnlDetalhesBalanca.Name = "pnlDetalhesBalanca";
            this.pnlDetalhesBalanca.Size = new System.Drawing.Size(500, 40);
            this.pnlDetalhesBalanca.TabIndex = 30;
            // 
            // lbEndRede
            // 
            this.lbEndRede.BackColor = System.Drawing.Color.Transparent;
            this.lbEndRede.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbEndRede.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
            this.lbEndRede.ForeColor = System.Drawing.Color.White;
            this.lbEndRede.Location = new System.Drawing.Point(253, 0);
            this.lbEndRede.Name = "lbEndRede";
            this.lbEndRede.Size = new System.Drawing.Size(247, 40);
            this.lbEndRede.TabIndex = 4;
            this.lbEndRede.Text = "endRede";
            this.lbEndRede.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Dock = System.Windows.Forms.DockStyle.Left;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.ForeColor = System.Drawing.Color.White;
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(253, 40);
            this.label7.TabIndex = 0;
            this.label7.Tag = "120010";
            this.label7.Text = "Detalhe da balançaX:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlContainerTblDetalhesBalanca
            // 
            this.pnlContainerTblDetalhesBalanca.BackColor = System.Drawing.SystemColors.Window;
            this.pnlContainerTblDetalhesBalanca.Controls.Add(this.tblDetalhesBalanca);
            this.pnlContainerTblDetalhesBalanca.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlContainerTblDetalhesBalanca.Location = new System.Drawing.Point(0, 447);
            this.pnlContainerTblDetalhesBalanca.Name = "pnlContainerTblDetalhesBalanca";
            this.pnlContainerTblDetalhesBalanca.Size = new System.Drawing.Size(500, 283);
            this.pnlContainerTblDetalhesBalanca.TabIndex = 31;
            // 
            // tblDetalhesBalanca
            // 
            this.tblDetalhesBalanca.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tblDetalhesBalanca.ColumnCount = 2;
            this.tblDetalhesBalanca.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 44.44444F));
            this.tblDetalhesBalanca.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55.55556F));
            this.tblDetalhesBalanca.Controls.Add(this.labelNcargaAtual, 0, 5);
            this.tblDetalhesBalanca.Controls.Add(this.lblCargaAtual, 1, 5);
            this.tblDetalhesBalanca.Controls.Add(this.label6, 0, 9);
            this.tblDetalhesBalanca.Controls.Add(this.lbDataCxGW, 1, 8);
            this.tblDetalhesBalanca.Controls.Add(this.label16, 0, 8);
            this.tblDetalhesBalanca.Controls.Add(this.label11, 0, 0);
            this.tblDetalhesBalanca.Controls.Add(this.label10, 0, 1);
            this.tblDetalhesBalanca.Controls.Add(this.lbVerBal, 1, 1);
            this.tblDetalhesBalanca.Controls.Add(this.lbModeloBal, 1, 0);
            this.tblDetalhesBalanca.Controls.Add(this.label8, 0, 2);
            this.tblDetalhesBalanca.Controls.Add(this.label2, 0, 3);
            this.tblDetalhesBalanca.Controls.Add(this.label9, 0, 4);
            this.tblDetalhesBalanca.Controls.Add(this.label12, 0, 6);
            this.tblDetalhesBalanca.Controls.Add(this.label14, 0, 7);
            this.tblDetalhesBalanca.Controls.Add(this.lbEndIP, 1, 2);
            this.tblDetalhesBalanca.Controls.Add(this.lbNCargaBal, 1, 3);
            this.tblDetalhesBalanca.Controls.Add(this.lbNCargaProg, 1, 4);
            this.tblDetalhesBalanca.Controls.Add(this.lbEtqBal, 1, 6);
            this.tblDetalhesBalanca.Controls.Add(this.lbNetqBal, 1, 7);
            this.tblDetalhesBalanca.Controls.Add(this.lblObs, 1, 9);
            this.tblDetalhesBalanca.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tblDetalhesBalanca.Location = new System.Drawing.Point(0, 0);
            this.tblDetalhesBalanca.Name = "tblDetalhesBalanca";
            this.tblDetalhesBalanca.RowCount = 10;
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tblDetalhesBalanca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tblDetalhesBalanca.Size = new System.Drawing.Size(500, 283);
            this.tblDetalhesBalanca.TabIndex = 2;
            // 
            // labelNcargaAtual
            // 
            this.labelNcargaAtual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelNcargaAtual.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelNcargaAtual.Location = new System.Drawing.Point(4, 131);
            this.labelNcargaAtual.Name = "labelNcargaAtual";
            this.labelNcargaAtual.Size = new System.Drawing.Size(214, 25);
            this.labelNcargaAtual.TabIndex = 35;
            this.labelNcargaAtual.Tag = "120078";
            this.labelNcargaAtual.Text = "Número de carga em ediçãoXX";
            this.labelNcargaAtual.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCargaAtual
            // 
            this.lblCargaAtual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCargaAtual.Location = new System.Drawing.Point(225, 131);
            this.lblCargaAtual.Name = "lblCargaAtual";
            this.lblCargaAtual.Size = new System.Drawing.Size(271, 25);
            this.lblCargaAtual.TabIndex = 34;
            this.lblCargaAtual.Text = "nCargaAtual";
            this.lblCargaAtual.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(4, 235);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(214, 47);
            this.label6.TabIndex = 33;
            this.label6.Tag = "120027";
            this.label6.Text = "ObservaçõesXX";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbDataCxGW
            // 
            this.lbDataCxGW.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbDataCxGW.Location = new System.Drawing.Point(225, 209);
            this.lbDataCxGW.Name = "lbDataCxGW";
            this.lbDataCxGW.Size = new System.Drawing.Size(271, 25);
            this.lbDataCxGW.TabIndex = 32;
            this.lbDataCxGW.Text = "conectadaGW";
            this.lbDataCxGW.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label16
            // 
            this.label16.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(4, 209);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(214, 25);
            this.label16.TabIndex = 29;
            this.label16.Tag = "120018";
            this.label16.Text = "Última Conexão com o Ger.WebXX";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label11
            // 
            this.label11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(4, 1);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(214, 25);
            this.label11.TabIndex = 14;
            this.label11.Tag = "120011";
            this.label11.Text = "ModeloXX";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label10
            // 
            this.label10.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(4, 27);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(214, 25);
            this.label10.TabIndex = 12;
            this.label10.Tag = "120012";
            this.label10.Text = "VersãoXX";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbVerBal
            // 
            this.lbVerBal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbVerBal.Location = new System.Drawing.Point(225, 27);
            this.lbVerBal.Name = "lbVerBal";
            this.lbVerBal.Size = new System.Drawing.Size(271, 25);
            this.lbVerBal.TabIndex = 13;
            this.lbVerBal.Text = "verBal";
            this.lbVerBal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbModeloBal
            // 
            this.lbModeloBal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbModeloBal.Location = new System.Drawing.Point(225, 1);
            this.lbModeloBal.Name = "lbModeloBal";
            this.lbModeloBal.Size = new System.Drawing.Size(271, 25);
            this.lbModeloBal.TabIndex = 15;
            this.lbModeloBal.Text = "modeloBal";
            this.lbModeloBal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label8
            // 
            this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(4, 53);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(214, 25);
            this.label8.TabIndex = 4;
            this.label8.Tag = "120013";
            this.label8.Text = "Endereço IPXX";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(4, 79);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(214, 25);
            this.label2.TabIndex = 9;
            this.label2.Tag = "120014";
            this.label2.Text = "Número de Carga da BalançaXX";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(4, 105);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(214, 25);
            this.label9.TabIndex = 10;
            this.label9.Tag = "120015";
            this.label9.Text = "Número de Carga do ProgramaXX";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label12
            // 
            this.label12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(4, 157);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(214, 25);
            this.label12.TabIndex = 25;
            this.label12.Tag = "120016";
            this.label12.Text = "EtiquetaXX";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label14
            // 
            this.label14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(4, 183);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(214, 25);
            this.label14.TabIndex = 21;
            this.label14.Tag = "120017";
            this.label14.Text = "Etiquetas ImpressasXX";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbEndIP
            // 
            this.lbEndIP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbEndIP.Location = new System.Drawing.Point(225, 53);
            this.lbEndIP.Name = "lbEndIP";
            this.lbEndIP.Size = new System.Drawing.Size(271, 25);
            this.lbEndIP.TabIndex = 5;
            this.lbEndIP.Text = "endIP";
            this.lbEndIP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbNCargaBal
            // 
            this.lbNCargaBal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbNCargaBal.Location = new System.Drawing.Point(225, 79);
            this.lbNCargaBal.Name = "lbNCargaBal";
            this.lbNCargaBal.Size = new System.Drawing.Size(271, 25);
            this.lbNCargaBal.TabIndex = 7;
            this.lbNCargaBal.Text = "nCargaBal";
            this.lbNCargaBal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbNCargaProg
            // 
            this.lbNCargaProg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbNCargaProg.Location = new System.Drawing.Point(225, 105);
            this.lbNCargaProg.Name = "lbNCargaProg";
            this.lbNCargaProg.Size = new System.Drawing.Size(271, 25);
            this.lbNCargaProg.TabIndex = 11;
            this.lbNCargaProg.Text = "nCargaProg";
            this.lbNCargaProg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbEtqBal
            // 
            this.lbEtqBal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbEtqBal.Location = new System.Drawing.Point(225, 157);
            this.lbEtqBal.Name = "lbEtqBal";
            this.lbEtqBal.Size = new System.Drawing.Size(271, 25);
            this.lbEtqBal.TabIndex = 26;
            this.lbEtqBal.Text = "etqBal";
            this.lbEtqBal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbNetqBal
            // 
            this.lbNetqBal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbNetqBal.Location = new System.Drawing.Point(225, 183);
            this.lbNetqBal.Name = "lbNetqBal";
            this.lbNetqBal.Size = new System.Drawing.Size(271, 25);
            this.lbNetqBal.TabIndex = 23;
            this.lbNetqBal.Text = "netqBal";
            this.lbNetqBal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblObs
            // 
            this.lblObs.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblObs.AutoSize = true;
            this.lblObs.Location = new System.Drawing.Point(225, 252);
            this.lblObs.Name = "lblObs";
            this.lblObs.Size = new System.Drawing.Size(91, 13);
            this.lblObs.TabIndex = 31;
            this.lblObs.Text = "ObservaçõesXXX";
            // 
            // pnlComboLojas
            // 
            this.pnlComboLojas.BackColor = System.Drawing.Color.Black;
            this.pnlComboLojas.Controls.Add(this.lblLojaNome);
            this.pnlComboLojas.Controls.Add(this.lblLoja);
            this.pnlComboLojas.Controls.Add(this.pictureBox2);
            this.pnlComboLojas.Controls.Add(this.cbLojas);
            this.pnlComboLojas.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlComboLojas.Location = new System.Drawing.Point(0, 0);
            this.pnlComboLojas.Name = "pnlComboLojas";
            this.pnlComboLojas.Size = new System.Drawing.Size(500, 45);
            this.pnlComboLojas.TabIndex = 37;
            // 
            // lblLojaNome
            // 
            this.lblLojaNome.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold);
            this.lblLojaNome.ForeColor = System.Drawing.Color.White;
            this.lblLojaNome.Location = new System.Drawing.Point(90, 8);
            this.lblLojaNome.Name = "lblLojaNome";
            this.lblLojaNome.Size = new System.Drawing.Size(340, 28);
            this.lblLojaNome.TabIndex = 18;
            this.lblLojaNome.Text = "[LOJA]";
            this.lblLojaNome.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblLojaNome.Visible = false;
            // 
            // lblLoja
            // 
            this.lblLoja.AutoSize = true;
            this.lblLoja.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLoja.ForeColor = System.Drawing.Color.White;
            this.lblLoja.Location = new System.Drawing.Point(5, 10);
            this.lblLoja.Name = "lblLoja";
            this.lblLoja.Size = new System.Drawing.Size(79, 24);
            this.lblLoja.TabIndex = 1;
            this.lblLoja.Tag = "115601";
            this.lblLoja.Text = "LojaXX";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(436, 2);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(50, 40);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 17;
            this.pictureBox2.TabStop = false;
            // 
            // cbLojas
            // 
            this.cbLojas.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbLojas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLojas.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbLojas.FormattingEnabled = true;
            this.cbLojas.Location = new System.Drawing.Point(98, 8);
            this.cbLojas.Name = "cbLojas";
            this.cbLojas.Size = new System.Drawing.Size(332, 28);
            this.cbLojas.TabIndex = 0;
            this.cbLojas.DropDown += new System.EventHandler(this.cbLojas_DropDown);
            this.cbLojas.SelectedIndexChanged += new System.EventHandler(this.cbLojas_SelectedIndexChanged);
            this.cbLojas.DropDownClosed += new System.EventHandler(this.cbLojas_DropDownClosed);
            // 
            // tmRefreshInformacoes
            // 
            this.tmRefreshInformacoes.Interval = 2000;
            this.tmRefreshInformacoes.Tick += new System.EventHandler(this.tmRefreshInformacoes_Tick);
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.ForeColor = System.Drawing.Color.White;
            this.label13.Location = new System.Drawing.Point(0, 8);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(509, 28);
            this.label13.TabIndex = 18;
            this.label13.Tag = "";
            this.label13.Text = "ALNOLOR - MONITOR MGV 6";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.ForeColor = System.Drawing.Color.White;
            this.label15.Location = new System.Drawing.Point(513, 10);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(79, 24);
            this.label15.TabIndex = 1;
            this.label15.Tag = "115601";
            this.label15.Text = "LojaXX";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(5, 8);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(337, 28);
            this.comboBox1.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(447, 2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(50, 40);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 17;
            this.pictureBox1.TabStop = false;
            // 
            // tmPiscaIcone
            // 
            this.tmPiscaIcone.Interval = 500;
            this.tmPiscaIcone.Tick += new System.EventHandler(this.tmPiscaIcone_Tick);
            // 
            // tmAvisoServicosParados
            // 
            this.tmAvisoServicosParados.Interval = 500;
            this.tmAvisoServicosParados.Tick += new System.EventHandler(this.tmAvisoServicosParados_Tick);
            // 
            // tmAvisoLojaComFalha
            // 
            this.tmAvisoLojaComFalha.Interval = 500;
            this.tmAvisoLojaComFalha.Tick += new System.EventHandler(this.tmAvisoLojaComFalha_Tick);
            // 
            // timerFecharMonitor
            // 
            this.timerFecharMonitor.Interval = 1000;
            this.timerFecharMonitor.Tick += new System.EventHandler(this.timerFecharMonitor_Tick);
            // 
            // frPrincipalMonitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 730);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.FormularioPrincipal = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frPrincipalMonitor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Tag = "120000";
            this.Text = "Monitor MGV 6XX";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frPrincipalMonitor_FormClosing);
            this.Load += new System.EventHandler(this.frPrincipalMonitor_Load);
            this.Resize += new System.EventHandler(this.frPrincipalMonitor_Resize);
            this.contextMenuStrip.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.pEsquerdo.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvLog)).EndInit();
            this.panel6.ResumeLayout(false);
            this.pDireito.ResumeLayout(false);
            this.pnlTituloListView.ResumeLayout(false);
            this.pCargaRemotaTCP.ResumeLayout(false);
            this.pnlDetalhesBalanca.ResumeLayout(false);
            this.pnlContainerTblDetalhesBalanca.ResumeLayout(false);
            this.tblDetalhesBalanca.ResumeLayout(false);
            this.tblDetalhesBalanca.PerformLayout();
            this.pnlComboLojas.ResumeLayout(false);
            this.pnlComboLojas.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem miMonitorar;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem miSair;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Timer tmRefreshInformacoes;
        private System.Windows.Forms.ListView listViewBalancas;
        private System.Windows.Forms.Panel pEsquerdo;
        private System.Windows.Forms.Panel pDireito;
        private System.Windows.Forms.DataGridView dgvLog;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel pnlDetalhesBalanca;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel pnlTituloListView;
        private Alnolor.MGV6.Formularios.Comuns.Configuracao.ucEstadoTransmissao ucEstadoTransmissao;
        private System.Windows.Forms.Panel pnlContainerTblDetalhesBalanca;
        private System.Windows.Forms.TableLayoutPanel tblDetalhesBalanca;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lbNCargaBal;
        private System.Windows.Forms.Label lbNCargaProg;
        private System.Windows.Forms.Label lbNetqBal;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label lbVerBal;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lbModeloBal;
        private System.Windows.Forms.Label lbEtqBal;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label lbEndRede;
        private System.Windows.Forms.Label lbEndIP;
        private Alnolor.MGV6.Formularios.Comuns.Configuracao.ucImportacao ucImportacao;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label lblMonitorMgv6;
        private System.Windows.Forms.Label lblEstadoLojas_E_Balancas;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Panel pnlComboLojas;
        private System.Windows.Forms.Label lblLoja;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.ComboBox cbLojas;
        private System.Windows.Forms.Timer tmPiscaIcone;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDataLog;
        private System.Windows.Forms.DataGridViewTextBoxColumn colMensagemLog;
        private System.Windows.Forms.Label lbDataCxGW;
        private System.Windows.Forms.Label lblObs;
        private System.Windows.Forms.Timer tmAvisoServicosParados;
        private System.Windows.Forms.Timer tmAvisoLojaComFalha;
        private System.Windows.Forms.Label lblLojaNome;
        private System.Windows.Forms.Panel pCargaRemotaTCP;
        private System.Windows.Forms.Label label5;
        private Alnolor.MGV6.Formularios.UserControlsMonitor.ucLogCargaRemotaTCP ucLogCargaRemotaTCP;
        private Alnolor.MGV6.Formularios.UserControlsMonitor.ucServicosWindows ucServicosWindows;
        private System.Windows.Forms.Timer timerFecharMonitor;
        private Alnolor.MGV6.Formularios.UserControlsMonitor.ucPedidoSincronizacao ucPedidoSincronizacao;
        private Alnolor.MGV6.Formularios.UserControlsMonitor.ucPedidoSincronizacaoStatus ucPedidoSincronizacaoStatus1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label lblCargaAtual;
        private System.Windows.Forms.Label labelNcargaAtual;
    }
}
