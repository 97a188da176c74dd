namespace OPOSbridge_Config
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( Form1 ) );
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.device_classToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.blankToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.grid = new System.Windows.Forms.DataGridView();
            this.col_device_name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_enabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_logical_name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_default = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_note = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_empty = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonAdvanced = new System.Windows.Forms.Button();
            this.checkBoxLogging = new System.Windows.Forms.CheckBox();
            this.buttonLogFile = new System.Windows.Forms.Button();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.device_classToolStripDropDownButton,
            this.blankToolStripStatusLabel,
            this.toolStripStatusLabel2,
            this.toolStripStatusLabel3} );
            this.statusStrip1.Location = new System.Drawing.Point( 0, 348 );
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size( 592, 22 );
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size( 71, 17 );
            this.toolStripStatusLabel1.Text = "Device &Class:";
            // 
            // device_classToolStripDropDownButton
            // 
            this.device_classToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.device_classToolStripDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject( "device_classToolStripDropDownButton.Image" )));
            this.device_classToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.device_classToolStripDropDownButton.Name = "device_classToolStripDropDownButton";
            this.device_classToolStripDropDownButton.Size = new System.Drawing.Size( 78, 20 );
            this.device_classToolStripDropDownButton.Text = "FiscalPrinter";
            this.device_classToolStripDropDownButton.ToolTipText = "Change device class.\r\n\r\nGrid values can be modified if the corresponding \"OPOS Bridg" +
    "e\" service object exists.";
            this.device_classToolStripDropDownButton.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler( this.device_classToolStripDropDownButton_DropDownItemClicked );
            // 
            // blankToolStripStatusLabel
            // 
            this.blankToolStripStatusLabel.Name = "blankToolStripStatusLabel";
            this.blankToolStripStatusLabel.Size = new System.Drawing.Size( 293, 17 );
            this.blankToolStripStatusLabel.Spring = true;
            this.blankToolStripStatusLabel.Text = "(blank)";
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size( 49, 17 );
            this.toolStripStatusLabel2.Text = "Support:";
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.IsLink = true;
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size( 86, 17 );
            this.toolStripStatusLabel3.Text = "opos@vendor.example";
            this.toolStripStatusLabel3.Click += new System.EventHandler( this.toolStripStatusLabel3_Click );
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToOrderColumns = true;
            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)) );
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.col_device_name,
            this.col_enabled,
            this.col_logical_name,
            this.col_default,
            this.col_note,
            this.col_empty} );
            this.grid.Location = new System.Drawing.Point( 0, 0 );
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size( 592, 312 );
            this.grid.TabIndex = 0;
            this.grid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler( this.grid_CellContentClick );
            // 
            // col_device_name
            // 
            this.col_device_name.HeaderText = "Device Name";
            this.col_device_name.Name = "col_device_name";
            this.col_device_name.ReadOnly = true;
            this.col_device_name.ToolTipText = "OPOS device name which will be open. All device options are configured from the c" +
    "orresponding OPOS tools.";
            this.col_device_name.Width = 160;
            // 
            // col_enabled
            // 
            this.col_enabled.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_enabled.HeaderText = "Enabled";
            this.col_enabled.Name = "col_enabled";
            this.col_enabled.Width = 52;
            // 
            // col_logical_name
            // 
            this.col_logical_name.HeaderText = "Logical Name(s)";
            this.col_logical_name.Name = "col_logical_name";
            this.col_logical_name.ToolTipText = "Optional logical name (alias) for device. Multiple names can be defined with comma" +
    " separator.";
            this.col_logical_name.Width = 140;
            // 
            // col_default
            // 
            this.col_default.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.col_default.HeaderText = "Default";
            this.col_default.Name = "col_default";
            this.col_default.ToolTipText = "Only one device can be set \"default\".";
            this.col_default.Width = 47;
            // 
            // col_note
            // 
            this.col_note.HeaderText = "Description";
            this.col_note.Name = "col_note";
            this.col_note.ToolTipText = "User description or notes.";
            // 
            // col_empty
            // 
            this.col_empty.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_empty.HeaderText = "";
            this.col_empty.Name = "col_empty";
            this.col_empty.ReadOnly = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point( 505, 318 );
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size( 75, 23 );
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Close";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler( this.buttonCancel_Click );
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.Location = new System.Drawing.Point( 424, 318 );
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size( 75, 23 );
            this.buttonSave.TabIndex = 1;
            this.buttonSave.Text = "&Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler( this.buttonSave_Click );
            // 
            // buttonAdvanced
            // 
            this.buttonAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdvanced.Location = new System.Drawing.Point( 12, 318 );
            this.buttonAdvanced.Name = "buttonAdvanced";
            this.buttonAdvanced.Size = new System.Drawing.Size( 75, 23 );
            this.buttonAdvanced.TabIndex = 3;
            this.buttonAdvanced.Text = "Advanced";
            this.buttonAdvanced.UseVisualStyleBackColor = true;
            this.buttonAdvanced.Click += new System.EventHandler( this.buttonAdvanced_Click );
            // 
            // checkBoxLogging
            // 
            this.checkBoxLogging.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxLogging.AutoCheck = false;
            this.checkBoxLogging.AutoSize = true;
            this.checkBoxLogging.Location = new System.Drawing.Point( 174, 323 );
            this.checkBoxLogging.Name = "checkBoxLogging";
            this.checkBoxLogging.Size = new System.Drawing.Size( 100, 17 );
            this.checkBoxLogging.TabIndex = 5;
            this.checkBoxLogging.Text = "Enable Logging";
            this.checkBoxLogging.UseVisualStyleBackColor = true;
            this.checkBoxLogging.Click += new System.EventHandler( this.checkBoxLogging_Click );
            this.checkBoxLogging.CheckedChanged += new System.EventHandler( this.checkBoxLogging_CheckedChanged );
            // 
            // buttonLogFile
            // 
            this.buttonLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonLogFile.Enabled = false;
            this.buttonLogFile.Location = new System.Drawing.Point( 93, 318 );
            this.buttonLogFile.Name = "buttonLogFile";
            this.buttonLogFile.Size = new System.Drawing.Size( 75, 23 );
            this.buttonLogFile.TabIndex = 6;
            this.buttonLogFile.Text = "Log File";
            this.buttonLogFile.UseVisualStyleBackColor = true;
            this.buttonLogFile.Click += new System.EventHandler( this.buttonLogFile_Click );
            // 
            // Form1
            // 
            this.AcceptButton = this.buttonSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size( 592, 370 );
            this.Controls.Add( this.buttonLogFile );
            this.Controls.Add( this.checkBoxLogging );
            this.Controls.Add( this.buttonAdvanced );
            this.Controls.Add( this.buttonSave );
            this.Controls.Add( this.buttonCancel );
            this.Controls.Add( this.grid );
            this.Controls.Add( this.statusStrip1 );
            this.Icon = ((System.Drawing.Icon)(resources.GetObject( "$this.Icon" )));
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "POS for .NET to OPOS Bridge - Configuration";
            this.statusStrip1.ResumeLayout( false );
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.DataGridView grid;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripDropDownButton device_classToolStripDropDownButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_device_name;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_enabled;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_logical_name;
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_default;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_note;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_empty;
        private System.Windows.Forms.Button buttonAdvanced;
        private System.Windows.Forms.ToolStripStatusLabel blankToolStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.CheckBox checkBoxLogging;
        private System.Windows.Forms.Button buttonLogFile;
    }
}
