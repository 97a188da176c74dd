namespace FP_Server {
    public partial class FormMain : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabPageLog;
        private System.Windows.Forms.TabPage tabPageSettings;
        private System.Windows.Forms.ToolStripSplitButton statusToolStripSplitButton;
        private System.Windows.Forms.ToolStripStatusLabel fillToolStripStatusLabel;
        private System.Windows.Forms.ToolStripDropDownButton helpToolStripDropDownButton;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ImageList imageListTabs;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem log_clearToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem helpcontentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusstartToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusstopToolStripMenuItem;
        private _DGV dgLog;
        private System.Windows.Forms.SaveFileDialog saveFileDialogLog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private _DGV dgIncoming;
        private _DGV dgPaths;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_enable;
        private System.Windows.Forms.DataGridViewComboBoxColumn col_device_list;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_incoming;
        private System.Windows.Forms.DataGridViewButtonColumn col_browse;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_title;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_path;
        private System.Windows.Forms.DataGridViewButtonColumn col_path_select;
        private System.Windows.Forms.Timer timerLostFiles;
        private System.Windows.Forms.ToolStripMenuItem systrayToolStripMenuItem;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip systrayContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem menurestoreToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator usersepToolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem menuexitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusstartToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem statusstopToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSplitButton openfolderToolStripSplitButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_time;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_operation;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_file;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_device;
        private System.Windows.Forms.ToolStripDropDownButton usercmdToolStripDropDownButton;
        private System.Windows.Forms.ToolStripMenuItem log_loadToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openFileDialogLog;
        private System.Windows.Forms.ToolStripMenuItem useoposToolStripMenuItem;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusToolStripSplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this.statusstartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusstopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.usercmdToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.fillToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.openfolderToolStripSplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this.helpToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.log_loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.log_clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.systrayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.useoposToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.helpcontentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabPageLog = new System.Windows.Forms.TabPage();
            this.dgLog = new _DGV();
            this.col_time = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_operation = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_file = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_device = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPageSettings = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dgIncoming = new _DGV();
            this.col_enable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_device_list = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.col_incoming = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_browse = new System.Windows.Forms.DataGridViewButtonColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.dgPaths = new _DGV();
            this.col_title = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_path = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_path_select = new System.Windows.Forms.DataGridViewButtonColumn();
            this.imageListTabs = new System.Windows.Forms.ImageList(this.components);
            this.saveFileDialogLog = new System.Windows.Forms.SaveFileDialog();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.timerLostFiles = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.systrayContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menurestoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.usersepToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.statusstartToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.statusstopToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuexitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialogLog = new System.Windows.Forms.OpenFileDialog();
            this.statusStrip1.SuspendLayout();
            this.tabMain.SuspendLayout();
            this.tabPageLog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgLog)).BeginInit();
            this.tabPageSettings.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgIncoming)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgPaths)).BeginInit();
            this.systrayContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusToolStripSplitButton,
            this.usercmdToolStripDropDownButton,
            this.fillToolStripStatusLabel,
            this.openfolderToolStripSplitButton,
            this.helpToolStripDropDownButton});
            this.statusStrip1.Location = new System.Drawing.Point(0, 494);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(692, 22);
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusToolStripSplitButton
            // 
            this.statusToolStripSplitButton.AutoToolTip = false;
            this.statusToolStripSplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusstartToolStripMenuItem,
            this.statusstopToolStripMenuItem});
            this.statusToolStripSplitButton.Image = global::FP_Server.Properties.Resources.PauseHS;
            this.statusToolStripSplitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.statusToolStripSplitButton.Name = "statusToolStripSplitButton";
            this.statusToolStripSplitButton.Size = new System.Drawing.Size(94, 20);
            this.statusToolStripSplitButton.Text = "status_text";
            this.statusToolStripSplitButton.ToolTipText = "F7 / F8";
            this.statusToolStripSplitButton.ButtonClick += new System.EventHandler(this.statusToolStripSplitButton_ButtonClick);
            this.statusToolStripSplitButton.DropDownOpening += new System.EventHandler(this.statusToolStripSplitButton_DropDownOpening);
            // 
            // statusstartToolStripMenuItem
            // 
            this.statusstartToolStripMenuItem.Name = "statusstartToolStripMenuItem";
            this.statusstartToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F7;
            this.statusstartToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.statusstartToolStripMenuItem.Text = "status_start";
            this.statusstartToolStripMenuItem.Click += new System.EventHandler(this.statusstartToolStripMenuItem_Click);
            // 
            // statusstopToolStripMenuItem
            // 
            this.statusstopToolStripMenuItem.Name = "statusstopToolStripMenuItem";
            this.statusstopToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F8;
            this.statusstopToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.statusstopToolStripMenuItem.Text = "status_stop";
            this.statusstopToolStripMenuItem.Click += new System.EventHandler(this.statusstopToolStripMenuItem_Click);
            // 
            // usercmdToolStripDropDownButton
            // 
            this.usercmdToolStripDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject("usercmdToolStripDropDownButton.Image")));
            this.usercmdToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.usercmdToolStripDropDownButton.Name = "usercmdToolStripDropDownButton";
            this.usercmdToolStripDropDownButton.Size = new System.Drawing.Size(123, 20);
            this.usercmdToolStripDropDownButton.Text = "user_commands";
            this.usercmdToolStripDropDownButton.ToolTipText = "Ctrl+Enter";
            this.usercmdToolStripDropDownButton.DropDownOpening += new System.EventHandler(this.usercmdToolStripDropDownButton_DropDownOpening);
            this.usercmdToolStripDropDownButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.usercmdToolStripDropDownButton_MouseDown);
            // 
            // fillToolStripStatusLabel
            // 
            this.fillToolStripStatusLabel.Name = "fillToolStripStatusLabel";
            this.fillToolStripStatusLabel.Size = new System.Drawing.Size(399, 17);
            this.fillToolStripStatusLabel.Spring = true;
            this.fillToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // openfolderToolStripSplitButton
            // 
            this.openfolderToolStripSplitButton.AutoToolTip = false;
            this.openfolderToolStripSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openfolderToolStripSplitButton.Image = global::FP_Server.Properties.Resources.openfolderHS;
            this.openfolderToolStripSplitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openfolderToolStripSplitButton.Name = "openfolderToolStripSplitButton";
            this.openfolderToolStripSplitButton.Size = new System.Drawing.Size(32, 20);
            this.openfolderToolStripSplitButton.Text = "Incoming";
            this.openfolderToolStripSplitButton.ButtonClick += new System.EventHandler(this.openfolderToolStripSplitButton_ButtonClick);
            this.openfolderToolStripSplitButton.DropDownOpening += new System.EventHandler(this.openfolderToolStripSplitButton_DropDownOpening);
            // 
            // helpToolStripDropDownButton
            // 
            this.helpToolStripDropDownButton.AutoToolTip = false;
            this.helpToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolStripDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator2,
            this.log_loadToolStripMenuItem,
            this.log_clearToolStripMenuItem,
            this.systrayToolStripMenuItem,
            this.useoposToolStripMenuItem,
            this.toolStripSeparator1,
            this.helpcontentsToolStripMenuItem});
            this.helpToolStripDropDownButton.Image = global::FP_Server.Properties.Resources.Help;
            this.helpToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.helpToolStripDropDownButton.Name = "helpToolStripDropDownButton";
            this.helpToolStripDropDownButton.Size = new System.Drawing.Size(29, 20);
            this.helpToolStripDropDownButton.Text = "status_help";
            this.helpToolStripDropDownButton.ToolTipText = "Ctrl+?";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(180, 6);
            // 
            // log_loadToolStripMenuItem
            // 
            this.log_loadToolStripMenuItem.Name = "log_loadToolStripMenuItem";
            this.log_loadToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.log_loadToolStripMenuItem.Text = "load_log";
            this.log_loadToolStripMenuItem.Click += new System.EventHandler(this.log_loadToolStripMenuItem_Click);
            // 
            // log_clearToolStripMenuItem
            // 
            this.log_clearToolStripMenuItem.Name = "log_clearToolStripMenuItem";
            this.log_clearToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.log_clearToolStripMenuItem.Text = "clear_log";
            this.log_clearToolStripMenuItem.Click += new System.EventHandler(this.clearlogToolStripMenuItem_Click);
            // 
            // systrayToolStripMenuItem
            // 
            this.systrayToolStripMenuItem.Checked = true;
            this.systrayToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.systrayToolStripMenuItem.Name = "systrayToolStripMenuItem";
            this.systrayToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.systrayToolStripMenuItem.Text = "minimize_on_systray";
            this.systrayToolStripMenuItem.Click += new System.EventHandler(this.systrayToolStripMenuItem_Click);
            // 
            // useoposToolStripMenuItem
            // 
            this.useoposToolStripMenuItem.Name = "useoposToolStripMenuItem";
            this.useoposToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.useoposToolStripMenuItem.Text = "use_opos";
            this.useoposToolStripMenuItem.Click += new System.EventHandler(this.useoposToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(180, 6);
            // 
            // helpcontentsToolStripMenuItem
            // 
            this.helpcontentsToolStripMenuItem.Name = "helpcontentsToolStripMenuItem";
            this.helpcontentsToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.helpcontentsToolStripMenuItem.Text = "help_contents";
            this.helpcontentsToolStripMenuItem.Click += new System.EventHandler(this.helpcontentsToolStripMenuItem_Click);
            // 
            // tabMain
            // 
            this.tabMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabMain.Controls.Add(this.tabPageLog);
            this.tabMain.Controls.Add(this.tabPageSettings);
            this.tabMain.ImageList = this.imageListTabs;
            this.tabMain.Location = new System.Drawing.Point(4, 4);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.ShowToolTips = true;
            this.tabMain.Size = new System.Drawing.Size(686, 486);
            this.tabMain.TabIndex = 1;
            this.tabMain.SelectedIndexChanged += new System.EventHandler(this.tabMain_SelectedIndexChanged);
            // 
            // tabPageLog
            // 
            this.tabPageLog.Controls.Add(this.dgLog);
            this.tabPageLog.Location = new System.Drawing.Point(4, 23);
            this.tabPageLog.Name = "tabPageLog";
            this.tabPageLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLog.Size = new System.Drawing.Size(678, 459);
            this.tabPageLog.TabIndex = 0;
            this.tabPageLog.Text = "tab_log";
            this.tabPageLog.ToolTipText = "Ctrl-1";
            this.tabPageLog.UseVisualStyleBackColor = true;
            // 
            // dgLog
            // 
            this.dgLog.AllowUserToAddRows = false;
            this.dgLog.AllowUserToOrderColumns = true;
            this.dgLog.AllowUserToResizeRows = false;
            this.dgLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgLog.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgLog.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgLog.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgLog.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_time,
            this.col_operation,
            this.col_file,
            this.col_device});
            this.dgLog.Location = new System.Drawing.Point(0, 0);
            this.dgLog.Name = "dgLog";
            this.dgLog.ReadOnly = true;
            this.dgLog.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgLog.Size = new System.Drawing.Size(678, 459);
            this.dgLog.TabIndex = 0;
            this.dgLog.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgLog_CellDoubleClick);
            this.dgLog.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgLog_KeyDown);
            // 
            // col_time
            // 
            this.col_time.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Format = "T";
            dataGridViewCellStyle1.NullValue = null;
            this.col_time.DefaultCellStyle = dataGridViewCellStyle1;
            this.col_time.FillWeight = 60F;
            this.col_time.HeaderText = "log_time";
            this.col_time.Name = "col_time";
            this.col_time.ReadOnly = true;
            // 
            // col_operation
            // 
            this.col_operation.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.col_operation.DefaultCellStyle = dataGridViewCellStyle2;
            this.col_operation.FillWeight = 300F;
            this.col_operation.HeaderText = "log_operation";
            this.col_operation.Name = "col_operation";
            this.col_operation.ReadOnly = true;
            // 
            // col_file
            // 
            this.col_file.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_file.FillWeight = 110F;
            this.col_file.HeaderText = "log_file";
            this.col_file.Name = "col_file";
            this.col_file.ReadOnly = true;
            // 
            // col_device
            // 
            this.col_device.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_device.FillWeight = 92.7242F;
            this.col_device.HeaderText = "log_device";
            this.col_device.Name = "col_device";
            this.col_device.ReadOnly = true;
            // 
            // tabPageSettings
            // 
            this.tabPageSettings.Controls.Add(this.splitContainer1);
            this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
            this.tabPageSettings.Name = "tabPageSettings";
            this.tabPageSettings.Size = new System.Drawing.Size(678, 459);
            this.tabPageSettings.TabIndex = 1;
            this.tabPageSettings.Text = "tab_settings";
            this.tabPageSettings.ToolTipText = "Ctrl-2";
            this.tabPageSettings.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dgIncoming);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dgPaths);
            this.splitContainer1.Size = new System.Drawing.Size(678, 459);
            this.splitContainer1.SplitterDistance = 339;
            this.splitContainer1.TabIndex = 0;
            // 
            // dgIncoming
            // 
            this.dgIncoming.AllowUserToOrderColumns = true;
            this.dgIncoming.AllowUserToResizeRows = false;
            this.dgIncoming.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgIncoming.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dgIncoming.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgIncoming.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_enable,
            this.col_device_list,
            this.col_incoming,
            this.col_browse});
            this.dgIncoming.Location = new System.Drawing.Point(0, 19);
            this.dgIncoming.Name = "dgIncoming";
            this.dgIncoming.Size = new System.Drawing.Size(678, 317);
            this.dgIncoming.TabIndex = 1;
            this.dgIncoming.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgIncoming_CellClick);
            this.dgIncoming.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgIncoming_RowsAdded);
            // 
            // col_enable
            // 
            this.col_enable.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_enable.HeaderText = "in_enable";
            this.col_enable.Name = "col_enable";
            this.col_enable.Width = 59;
            // 
            // col_device_list
            // 
            this.col_device_list.HeaderText = "in_device";
            this.col_device_list.MaxDropDownItems = 20;
            this.col_device_list.MinimumWidth = 50;
            this.col_device_list.Name = "col_device_list";
            this.col_device_list.Width = 120;
            // 
            // col_incoming
            // 
            this.col_incoming.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_incoming.HeaderText = "in_directory";
            this.col_incoming.Name = "col_incoming";
            // 
            // col_browse
            // 
            this.col_browse.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_browse.HeaderText = "";
            this.col_browse.MinimumWidth = 30;
            this.col_browse.Name = "col_browse";
            this.col_browse.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.col_browse.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.col_browse.Text = "...";
            this.col_browse.UseColumnTextForButtonValue = true;
            this.col_browse.Width = 30;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "list_incoming";
            // 
            // dgPaths
            // 
            this.dgPaths.AllowUserToAddRows = false;
            this.dgPaths.AllowUserToDeleteRows = false;
            this.dgPaths.AllowUserToResizeRows = false;
            this.dgPaths.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgPaths.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgPaths.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgPaths.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Raised;
            this.dgPaths.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgPaths.ColumnHeadersVisible = false;
            this.dgPaths.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_title,
            this.col_path,
            this.col_path_select});
            this.dgPaths.Location = new System.Drawing.Point(0, 0);
            this.dgPaths.Name = "dgPaths";
            this.dgPaths.RowHeadersVisible = false;
            this.dgPaths.Size = new System.Drawing.Size(678, 116);
            this.dgPaths.TabIndex = 0;
            this.dgPaths.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgPaths_CellClick);
            this.dgPaths.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgPaths_CellDoubleClick);
            // 
            // col_title
            // 
            this.col_title.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_title.HeaderText = "path_param";
            this.col_title.MinimumWidth = 60;
            this.col_title.Name = "col_title";
            this.col_title.ReadOnly = true;
            this.col_title.Width = 60;
            // 
            // col_path
            // 
            this.col_path.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_path.HeaderText = "path_value";
            this.col_path.Name = "col_path";
            this.col_path.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // col_path_select
            // 
            this.col_path_select.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_path_select.HeaderText = "";
            this.col_path_select.Name = "col_path_select";
            this.col_path_select.Text = "...";
            this.col_path_select.UseColumnTextForButtonValue = true;
            this.col_path_select.Width = 5;
            // 
            // imageListTabs
            // 
            this.imageListTabs.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListTabs.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListTabs.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // saveFileDialogLog
            // 
            this.saveFileDialogLog.DefaultExt = "log";
            this.saveFileDialogLog.FileName = "fp_server.log";
            this.saveFileDialogLog.Filter = "Log Files|*.log|All Files|*.*";
            this.saveFileDialogLog.OverwritePrompt = false;
            this.saveFileDialogLog.RestoreDirectory = true;
            // 
            // timerLostFiles
            // 
            this.timerLostFiles.Interval = 2000;
            this.timerLostFiles.Tick += new System.EventHandler(this.timerLostFiles_Tick);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Error;
            this.notifyIcon1.ContextMenuStrip = this.systrayContextMenuStrip;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Normevio FP Server";
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
            // 
            // systrayContextMenuStrip
            // 
            this.systrayContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menurestoreToolStripMenuItem,
            this.usersepToolStripSeparator,
            this.statusstartToolStripMenuItem1,
            this.statusstopToolStripMenuItem1,
            this.toolStripSeparator4,
            this.menuexitToolStripMenuItem});
            this.systrayContextMenuStrip.Name = "systrayContextMenuStrip";
            this.systrayContextMenuStrip.Size = new System.Drawing.Size(156, 104);
            this.systrayContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.systrayContextMenuStrip_Opening);
            // 
            // menurestoreToolStripMenuItem
            // 
            this.menurestoreToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.menurestoreToolStripMenuItem.Name = "menurestoreToolStripMenuItem";
            this.menurestoreToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.menurestoreToolStripMenuItem.Text = "menu_restore";
            this.menurestoreToolStripMenuItem.Click += new System.EventHandler(this.menurestoreToolStripMenuItem_Click);
            // 
            // usersepToolStripSeparator
            // 
            this.usersepToolStripSeparator.Name = "usersepToolStripSeparator";
            this.usersepToolStripSeparator.Size = new System.Drawing.Size(152, 6);
            // 
            // statusstartToolStripMenuItem1
            // 
            this.statusstartToolStripMenuItem1.Name = "statusstartToolStripMenuItem1";
            this.statusstartToolStripMenuItem1.Size = new System.Drawing.Size(155, 22);
            this.statusstartToolStripMenuItem1.Text = "status_start";
            this.statusstartToolStripMenuItem1.Click += new System.EventHandler(this.statusstartToolStripMenuItem1_Click);
            // 
            // statusstopToolStripMenuItem1
            // 
            this.statusstopToolStripMenuItem1.Name = "statusstopToolStripMenuItem1";
            this.statusstopToolStripMenuItem1.Size = new System.Drawing.Size(155, 22);
            this.statusstopToolStripMenuItem1.Text = "status_stop";
            this.statusstopToolStripMenuItem1.Click += new System.EventHandler(this.statusstopToolStripMenuItem1_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(152, 6);
            // 
            // menuexitToolStripMenuItem
            // 
            this.menuexitToolStripMenuItem.Name = "menuexitToolStripMenuItem";
            this.menuexitToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.menuexitToolStripMenuItem.Text = "menu_exit";
            this.menuexitToolStripMenuItem.Click += new System.EventHandler(this.menuexitToolStripMenuItem_Click);
            // 
            // openFileDialogLog
            // 
            this.openFileDialogLog.DefaultExt = "txt";
            this.openFileDialogLog.Filter = "Log Files|*.txt;*.log|All Files|*.*";
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 516);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.statusStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Normevio FP Server";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormMain_KeyDown);
            this.Resize += new System.EventHandler(this.FormMain_Resize);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tabMain.ResumeLayout(false);
            this.tabPageLog.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgLog)).EndInit();
            this.tabPageSettings.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgIncoming)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgPaths)).EndInit();
            this.systrayContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
