/*
 * Runs a Windows Forms tray application that watches chosen folders for XML command files and
 * turns each file into calls on an OPOS fiscal printer, either in-process through the POS.Devices
 * printer class or by launching fp_exec.exe. start_scan builds one watcher per enabled folder row,
 * and both watcher events and a two-second timer feed process_cmd_file, which uses busy_processing
 * to refuse nested calls. That method runs exec_cmd or the external tool, then archives or deletes
 * the command file. exec_cmd parses the file, drives the printer through prepare_device, _err and
 * the direct_io helpers, and ends in create_res_file, which writes a result XML beside the command
 * and throws for any nonzero code. These static methods share state through hashOut,
 * resData/resObj/resID, err_device and error_in_file, while save_state and load_state keep the
 * settings in an XML file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using POS.Devices;

namespace FP_Server {
    public partial class FormMain : Form {
        /// <summary>
        /// Command numbers passed as the cmd argument of DirectIO function 9, mostly through
        /// direct_io_service with a matching attribute value as data. DIO_CMD_LAST_ERR and
        /// DIO_CMD_READ_REG_STRING are also passed straight to DirectIO(9, ...) in create_res_file
        /// and prepare_device. The printer service gives them their meaning; this code only
        /// forwards them.
        /// </summary>
        private const int
            DIO_CMD_SETINV_COMPANY      =  2,
            DIO_CMD_SETINV_ADDRESS      =  3,
            DIO_CMD_SETINV_PERSON       =  4,
            DIO_CMD_SETINV_ID           =  5,
            DIO_CMD_SETINV_VATNUM       =  6,
            DIO_CMD_LAST_ERR            =  7,
            DIO_CMD_WAIT_BUSY           =  8,
            DIO_CMD_READ_REG_STRING     =  9,
            DIO_CMD_SET_FLAGS           = 13,
            DIO_CMD_SET_OPERATOR        = 14,
            DIO_CMD_SET_CASHOUT_NOTE    = 15,
            DIO_CMD_SET_URN             = 16,
            DIO_CMD_SETINV_UIC_TYPE     = 17,
            DIO_CMD_REFUND_REASON       = 18,
            DIO_CMD_REFUND_RCPT_NUM     = 19,
            DIO_CMD_REFUND_INV_NUM      = 20,
            DIO_CMD_REFUND_DOC_DATE     = 21,
            DIO_CMD_REFUND_FM_NUM       = 22,
            DIO_CMD_CUSTOMER_NUM        = 23,
            DIO_CMD_REFUND_RCPT         = 257,
            DIO_CMD_SET_DEPARTMENT      = 258,
            DIO_CMD_SET_CLIENT          = 271,
            DIO_CMD_LAST_ITEM_CODE      = 272;

        //----------------------- Members ---------------------------

        private bool busy_processing = false;

        /// <summary>
        /// Holds the _FSW watchers built by start_scan, one per enabled incoming row, each carrying
        /// its folder, the "*.xml" filter and the device name for that row. stop_scan disables and
        /// empties the list. timerLostFiles_Tick and ti_Click also walk it to find the folders
        /// being watched.
        /// </summary>
        private ArrayList fs_watchers = new ArrayList();

        /// <summary>
        /// Device name the current command resolved to. process_cmd_file resets it to empty,
        /// prepare_device sets it, and it fills the device column of log rows written for that
        /// command.
        /// </summary>
        public static string err_device;

        /// <summary>
        /// Named outputs for the result file, such as Total, ReceiptNumber, Change, ClientID, Start
        /// and End. exec_cmd clears it at the start of each command and create_res_file writes
        /// every key as an attribute of a single Output element. Hashtable.Add throws on a key that
        /// is already present, so each key can be added only once per command.
        /// </summary>
        private static Hashtable hashOut = new Hashtable();
        /// <summary>
        /// Parallel lists filled by the "directio" command, one entry per executed DirectIO
        /// element. Index i in all three lists belongs to the same element, so they must always be
        /// added to together and cleared together, as exec_cmd does.
        /// </summary>
        private static ArrayList
            resData = new ArrayList(),
            resObj = new ArrayList(),
            resID = new ArrayList();
        /// <summary>
        /// True between a successful start_scan and the next stop_scan. It is public because _err
        /// reads it through Program.main_form and closes the printer after every successful call
        /// when scanning is off.
        /// </summary>
        public bool scanning = false;

        /// <summary>
        /// Data source of the device combo column in dgIncoming. The constructor builds it as a
        /// blank entry at index 0, then the discovered device names (or the default name when none
        /// are found), then the test mode entry last. load_state may append names read from the
        /// state file that are not yet in the list.
        /// </summary>
        private BindingList<cb_list> device_names = new BindingList<cb_list>();
        /// <summary>
        /// Set only by the tray menu's Exit item, so FormMain_FormClosing lets the form close
        /// instead of minimising it while scanning.
        /// </summary>
        private bool close_menu = false;
        /// <summary>
        /// Index into device_names used to pre-fill the device cell of new incoming rows. It stays
        /// 0, the blank entry, unless the last device name stored in the registry matches a
        /// discovered device.
        /// </summary>
        private int def_device = 0;
        /// <summary>
        /// Tells the failure handler in process_cmd_file who is at fault. True blames the command
        /// file, which is then moved to the error folder. False blames the device, and the user is
        /// offered Retry. prepare_device clears it while it opens and claims the printer and sets
        /// it again once the printer is ready. create_res_file clears it for OPOS_E_CLOSED.
        /// </summary>
        public static bool error_in_file = false;

        //------------------ Constructors ---------------------------        
        public FormMain() {
            // The controls must exist before anything below touches menus, grids or columns.
            InitializeComponent();
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);

            // When started in tray mode the window opens minimised. FormMain_Shown then starts
            // scanning and show_systray hides the window behind the tray icon.
            if (Program.run_systray) {
                this.WindowState = FormWindowState.Minimized;
            }

            // The log loading menu item is hidden only when the product version reads exactly
            // 2.2.4. Every other version keeps it visible.
            if (fvi.ProductMajorPart == 2 && fvi.ProductMinorPart == 2 && fvi.ProductBuildPart == 4) {
                log_loadToolStripMenuItem.Visible = false;
            }

            // The language codes come from the message table, with "en" when no list is defined,
            // and are split on any of the listed separator characters. If the current language
            // does not occur in the raw list text, the first listed code becomes current. For
            // example, with a list "en, bg" and Program.lang "de", the language switches to "en".
            string langlist = Program.msg("language", "list", "en");
            string[] lang = langlist.Split(new char[] { ' ', ',', ';', '/', ':', '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (langlist.IndexOf(Program.lang) == -1 && lang.Length > 0) {
                Program.lang = lang[0];
            }
            // One menu item per language. Each is inserted at index 0, so they end up in reverse
            // list order above the existing help items. The item Name is the language code, which
            // mi_Click relies on when it looks items up in DropDownItems by Program.lang.
            for (int i = 0; i < lang.Length; i++) {
                string llb = Program.msg("language", lang[i], lang[i].ToUpper());
                ToolStripMenuItem lmi = new ToolStripMenuItem(llb);
                lmi.Name = lang[i];
                if (lmi.Name == Program.lang) {
                    lmi.Checked = true;
                }
                lmi.Click += new EventHandler(mi_Click);
                helpToolStripDropDownButton.DropDownItems.Insert(0, lmi);
            }

            tabPageLog.UseVisualStyleBackColor = false;
            tabPageSettings.UseVisualStyleBackColor = false;

            // Adds one empty row per entry in Program.paths, so row i of dgPaths always belongs to
            // Program.paths[i]. Other methods also rely on fixed rows: row 0 is the log file, row
            // 1 the success folder and row 2 the error folder.
            foreach (string path in Program.paths) {
                dgPaths.Rows.Add();
            }

            // Binds the combo column to device_names. A cell stores cb_list.Value, while the user
            // sees Display. That is why start_scan and save_state map the formatted Display text
            // back to Value.
            DataGridViewComboBoxColumn cb = dgIncoming.Columns[col_device_list.Name] as DataGridViewComboBoxColumn;
            cb.DataSource = device_names;
            cb.DataPropertyName = "Value";
            cb.ValueMember = "Value";
            cb.DisplayMember = "Display";

            // The blank entry at index 0 acts as "no device chosen" and as the fallback for
            // def_device.
            device_names.Add(new cb_list("", ""));

            // A failure to read the registry is swallowed so the form still opens. In that case
            // def_device stays 0 and only the names added before the failure remain in the list.
            ArrayList dev = get_device_names();
            try {
                if (dev.Count > 0) {
                    object LastDeviceName = Program.ReadRegistry("CSOFTWARE\\Normevio\\CommTool", "LastDeviceName");

                    for (int i = 0; i < dev.Count; i++) {
                        device_names.Add(new cb_list(dev[i].ToString(), dev[i].ToString()));

                        if (LastDeviceName != null && LastDeviceName.ToString() == dev[i].ToString()) {
                            // The index gets +1 because device_names starts with the blank entry,
                            // so dev[i] sits at position i+1.
                            def_device = i+1;
                        }
                    }
                }
                else {
                    // With no discovered devices, the configured default name is offered so the
                    // combo is never left with only the blank and test entries.
                    device_names.Add(new cb_list(Program.default_device_name, Program.default_device_name));
                }
            }
            catch { }

            check_user_cmd();

            // The switch between OPOS and fp_exec only makes sense when both modes are supported,
            // so it is hidden otherwise.
            useoposToolStripMenuItem.Visible = Program.support_opos && Program.support_fp_exec;

            // The test mode entry is added last. Its Value is Program.test_mode, and _trans
            // replaces its Display with the translated label.
            device_names.Add(new cb_list("***", Program.test_mode));

            // Applies the current language to every text built above, the language items included.
            _trans();
        }

        /// <summary>
        /// Shows the user command button only when a UserCommands folder next to the executable
        /// exists and holds at least one file. It stores that folder in the button's Tag, where
        /// usercmdToolStripDropDownButton_MouseDown reads it. Any exception leaves the button as it
        /// was.
        /// </summary>
        private void check_user_cmd() {
            try {
                string userpath = Path.GetDirectoryName(Application.ExecutablePath) + "\\UserCommands";
                string[] files = null;
                if (Directory.Exists(userpath)) {
                    files = Directory.GetFiles(userpath, "*.*", SearchOption.TopDirectoryOnly);
                }
                if (files == null || files.Length == 0) {
                    usercmdToolStripDropDownButton.Visible = false;
                }
                else {
                    usercmdToolStripDropDownButton.Visible = true;
                    usercmdToolStripDropDownButton.Enabled = true;
                    usercmdToolStripDropDownButton.Tag = userpath;
                }
            }
            catch { }
        }

        /// <summary>
        /// Live log entry: the empty time string stamps the row with the current time and also
        /// appends it to the log file.
        /// </summary>
        public static void add_log(string op, string file, string device, bool systray_msg) {
            add_log(op, file, device, systray_msg, "");
        }

        /// <summary>
        /// Adds a row to the main form's log grid and, for live entries only, a line to
        /// Program.log_file. It is static so the static command code can log without a form
        /// reference. A non-empty time marks a replayed line from the fp_exec log or from a loaded
        /// log file. Such a line is parsed with DateTime.Parse in the current culture and is never
        /// written to the file again, so reloading a log does not duplicate it.
        /// </summary>
        public static void add_log(string op, string file, string device, bool systray_msg, string time) {
            DateTime date = DateTime.Now;
            // Text that DateTime.Parse cannot read throws out of add_log before any row is added.
            if (time.Length > 0) {
                date = DateTime.Parse(time);
            }
            if (Program.main_form != null) {
                DataGridView dg = Program.main_form.dgLog;
                // Rows.Add() returns the index of the new row, which is used at once to fetch it.
                DataGridViewRow dr = dg.Rows[dg.Rows.Add()];
                dr.Cells[Program.main_form.col_time.Name].Value = date;
                dr.Cells[Program.main_form.col_operation.Name].Value = op;
                dr.Cells[Program.main_form.col_file.Name].Value = Path.GetFileName(file);
                // The file column shows only the file name, while the full path is kept in the
                // cell's Tag for show_cell.
                dr.Cells[Program.main_form.col_file.Name].Tag = file;
                dr.Cells[Program.main_form.col_device.Name].Value = device;

                if (systray_msg) {
                    // The balloon uses the device as its title and the operation text as its body.
                    Program.main_form.notifyIcon1.ShowBalloonTip(Program.systray_timeout, device, op, ToolTipIcon.Error);
                }

                // Trims the oldest rows until at most Program.log_limit remain, then scrolls to
                // the newest row and selects it. For example, with a limit of 1000 and 1001 rows,
                // row 0 is removed once.
                if (dg.Rows.Count > 0) {
                    while (dg.Rows.Count > Program.log_limit) {
                        dg.Rows.RemoveAt(0);
                    }
                    dg.FirstDisplayedScrollingRowIndex = dg.Rows.Count - 1;
                    dg.CurrentCell = dg[Program.main_form.col_operation.Name, dg.Rows.Count - 1];
                }
            }

            // Only live entries with a log file set are written. FileMode.Append creates the file
            // when it is missing. Each line holds four tab-separated fields, the sortable "s"
            // time, operation, file and device, which is the layout that
            // log_loadToolStripMenuItem_Click and is read back. Write errors are ignored so
            // logging can never abort command processing.
            if (Program.log_file != null && Program.log_file.Length > 0 && time.Length == 0) {
                try {
                    using (FileStream fs = new FileStream(Program.log_file, FileMode.Append, FileAccess.Write, FileShare.Write)) {
                        using (StreamWriter sw = new StreamWriter(fs, Encoding.Default)) {
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:s}\t{1}\t{2}\t{3}", date, op, file, device));
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Switches the UI language. The form is translated twice, first with Program.lang set to
        /// "_restore" and then with the chosen code. The check mark moves from the old item to the
        /// new one, both found by Name, and the new code is stored in the registry for the next
        /// start.
        /// </summary>
        private void mi_Click(object sender, EventArgs e) {
            ToolStripMenuItem cmi = (ToolStripMenuItem)helpToolStripDropDownButton.DropDownItems[Program.lang];
            if (cmi != null) {
                cmi.Checked = false;
            }
            Program.lang = "_restore";
            _trans();
            Program.lang = ((ToolStripMenuItem)sender).Name;
            _trans();
            cmi = (ToolStripMenuItem)helpToolStripDropDownButton.DropDownItems[Program.lang];
            if (cmi != null) {
                cmi.Checked = true;
            }
            Program.WriteRegistry("CSOFTWARE\\Normevio\\FP_Server", "Language", Program.lang, RegistryValueKind.String);
        }

        /// <summary>
        /// Translates everything the designer cannot reach through the form alone: the tray menu,
        /// both drop-down lists, the dgPaths titles, the folder button tooltip, the status text,
        /// the user command button and the test mode label. Each path title uses the path name as
        /// its message key and as its fallback text.
        /// </summary>
        private void _trans() {
            Program.TranslateForm(this);
            Program.TranslateToolStrip(systrayContextMenuStrip);
            Program.TranslateDropDownButton(statusToolStripSplitButton.DropDownItems);
            Program.TranslateDropDownButton(helpToolStripDropDownButton.DropDownItems);
            for (int i = 0; i < dgPaths.Rows.Count; i++) {
                dgPaths[col_title.Name, i].Value = Program.msg(Program.paths[i], Program.lang, Program.paths[i]);
            }
            openfolderToolStripSplitButton.ToolTipText = Program.msg("in_directory");
            show_status();
            usercmdToolStripDropDownButton.Text = Program.msg("user_commands");

            foreach (cb_list cs in device_names) {
                if (cs.Value.ToString() == Program.test_mode) {
                    // Only the Display of the test entry changes, so its Value still matches
                    // Program.test_mode in start_scan and prepare_device.
                    cs.Display = Program.msg(Program.test_mode, Program.lang, "* Test Mode *");
                    break;
                }
            }
        }

        /// <summary>
        /// Picks "status_text_1" while scanning and "status_text_0" otherwise.
        /// </summary>
        private void show_status() {
            statusToolStripSplitButton.Text = Program.msg(scanning ? "status_text_1" : "status_text_0");
        }

        /// <summary>
        /// Collects device names from two sources, each in its own try so a failure in one still
        /// leaves the other's names. Section names of fp_exec.ini come first, but only when fp_exec
        /// is supported. Names under the OPOS FiscalPrinter registry key follow.
        /// </summary>
        private ArrayList get_device_names() {
            ArrayList list = new ArrayList();

            try {
                if (Program.support_fp_exec) {
                    // The ini file is looked for in the current working directory, not in the
                    // executable's folder.
                    string[] names = Program.SectionNames(Environment.CurrentDirectory + "\\fp_exec.ini");
                    list.AddRange(names);
                }
            }
            catch { }

            try {
                // Both subkeys and values under the key count as device names, with blanks and
                // duplicates skipped.
                string branch = "SOFTWARE\\OLEforRetail\\ServiceOPOS\\FiscalPrinter";
                using (RegistryKey fp_names = Registry.LocalMachine.OpenSubKey(branch)) {
                    if (fp_names != null) {
                        string[] subkeys = fp_names.GetSubKeyNames();
                        string[] values = fp_names.GetValueNames();
                        ArrayList combined = new ArrayList();
                        combined.AddRange(subkeys);
                        combined.AddRange(values);
                        foreach (object o in combined) {
                            if (o != null && o.ToString().Trim().Length > 0 && list.IndexOf(o) == -1) {
                                list.Add(o);
                            }
                        }
                    }
                }
            }
            catch { }

            // An empty list tells the constructor to fall back to Program.default_device_name.
            return list;
        }



        private void FormMain_Load(object sender, EventArgs e) {
        }

        /// <summary>
        /// Only the grid is cleared. The log file on disk keeps its lines.
        /// </summary>
        private void clearlogToolStripMenuItem_Click(object sender, EventArgs e) {
            dgLog.Rows.Clear();
        }

        /// <summary>
        /// Handles the "..." button of an incoming row. A click on the placeholder row first adds a
        /// real row, enabled and set to the default device, so the chosen folder has a row to land
        /// in. Cancelling the dialog keeps that row with an empty folder, and start_scan skips rows
        /// with an empty folder.
        /// </summary>
        private void dgIncoming_CellClick(object sender, DataGridViewCellEventArgs e) {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && dgIncoming.Columns[e.ColumnIndex].Name == col_browse.Name) {
                int k = e.RowIndex;
                if (dgIncoming.Rows[e.RowIndex].IsNewRow) {
                    k = dgIncoming.Rows.Add();
                    this.dgIncoming[col_enable.Name, k].Value = true;
                    this.dgIncoming[col_device_list.Name, k].Value = device_names[def_device].Value;
                }
                // The dialog opens at the row's current folder text.
                folderBrowserDialog1.SelectedPath = dgIncoming[col_incoming.Name, k].FormattedValue.ToString();
                folderBrowserDialog1.Description = col_incoming.HeaderText;
                if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) {
                    dgIncoming[col_incoming.Name, k].Value = folderBrowserDialog1.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Handles the "..." button of dgPaths. Row 0 is a file and gets the save dialog, whose
        /// designer settings turn off the overwrite prompt so an existing log file can be picked.
        /// Rows 1 and 2 are folders. Clicks on any other row do nothing.
        /// </summary>
        private void dgPaths_CellClick(object sender, DataGridViewCellEventArgs e) {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && dgPaths.Columns[e.ColumnIndex].Name == col_path_select.Name) {
                int k = e.RowIndex;
                switch (k) {
                    case 0: {
                            string oldfile = dgPaths[col_path.Name, k].FormattedValue.ToString();
                            if (oldfile.Length > 0) {
                                saveFileDialogLog.FileName = oldfile;
                            }
                            saveFileDialogLog.Title = dgPaths[col_title.Name, k].FormattedValue.ToString();
                            if (saveFileDialogLog.ShowDialog() == DialogResult.OK) {
                                dgPaths[col_path.Name, k].Value = saveFileDialogLog.FileName;
                            }
                            break;
                        }
                    case 1:
                    case 2: {
                            folderBrowserDialog1.SelectedPath = dgPaths[col_path.Name, k].FormattedValue.ToString();
                            folderBrowserDialog1.Description = dgPaths[col_title.Name, k].FormattedValue.ToString();
                            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) {
                                dgPaths[col_path.Name, k].Value = folderBrowserDialog1.SelectedPath;
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// When the user starts typing in the placeholder row, the grid adds a row while the
        /// current cell is in edit mode, and that row gets enabled and the default device. Rows
        /// added by code, in load_state or dgIncoming_CellClick, are not in edit mode and are left
        /// alone here.
        /// </summary>
        private void dgIncoming_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e) {
            if (dgIncoming.CurrentCell != null && dgIncoming.CurrentCell.IsInEditMode) {
                this.dgIncoming[col_enable.Name, dgIncoming.CurrentCellAddress.Y].Value = true;
                this.dgIncoming[col_device_list.Name, dgIncoming.CurrentCellAddress.Y].Value = device_names[def_device].Value;
            }
        }

        /// <summary>
        /// EndEdit commits values still being typed so they are read below. Any error, such as a
        /// missing folder, a folder used for two devices or no usable row, lands in the catch.
        /// There stop_scan disables every watcher already built, the error is shown and the
        /// Settings tab is selected. Program's paths are only taken after validation, and scanning
        /// turns on last.
        /// </summary>
        private void start_scan() {
            if (!scanning) {
                dgIncoming.EndEdit();
                dgPaths.EndEdit();
                try {
                    for (int i = 0; i < dgIncoming.Rows.Count; i++) {
                        // A row is used only when it is a real row, its enable cell holds true and
                        // its folder text is not empty. Other rows are skipped without a message.
                        if (!dgIncoming.Rows[i].IsNewRow && dgIncoming[col_enable.Name, i].Value != null
                            && (bool)dgIncoming[col_enable.Name, i].Value
                            && dgIncoming[col_incoming.Name, i].FormattedValue.ToString().Length > 0) {
                            string path = dgIncoming[col_incoming.Name, i].FormattedValue.ToString();
                            if (!Directory.Exists(path)) {
                                throw new Exception(Program.ErrorText("err_invalid_directory", path));
                            }
                            // The combo's formatted text is the Display, so it is mapped back to
                            // the stored Value. Text that matches no entry is used as the device
                            // name unchanged.
                            string device = dgIncoming[col_device_list.Name, i].FormattedValue.ToString();
                            foreach (cb_list cs in device_names) {
                                if (cs.Display == device) {
                                    device = cs.Value.ToString();
                                    break;
                                }
                            }
                            // The same folder may be listed again only for the same device,
                            // compared without case. The same folder with a different device is
                            // rejected.
                            foreach (_FSW z in fs_watchers) {
                                if (z.Path.ToLower() == path.ToLower() && z.DeviceName != device) {
                                    throw new Exception(Program.ErrorText("err_duplicate_directory", path));
                                }
                            }
                            {
                                // SynchronizingObject marshals watcher events onto the UI thread,
                                // so process_cmd_file can touch controls directly. Only Changed
                                // and Created are handled. Renames are not, and the timer picks
                                // those files up.
                                _FSW wfs = new _FSW();
                                wfs.Path = path;
                                wfs.Filter = "*.xml";
                                wfs.DeviceName = device;
                                wfs.SynchronizingObject = this;
                                wfs.Changed += new FileSystemEventHandler(file_system_event);
                                wfs.Created += new FileSystemEventHandler(file_system_event);
                                wfs.EnableRaisingEvents = true;
                                wfs.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite;
                                fs_watchers.Add(wfs);
                            }
                        }
                    }
                    // Also reached when every row is disabled or blank.
                    if (fs_watchers.Count == 0) {
                        throw new Exception(Program.msg("err_bad_settings", Program.lang, "err_bad_settings"));
                    }
                    this.statusToolStripSplitButton.Image = FP_Server.Properties.Resources.PlayHS;
                    // The paths are copied from dgPaths rows 1, 2 and 0 into Program, where
                    // bak_cmd_file and add_log read them. Edits made after this point take effect
                    // only on the next start.
                    Program.bak_success = dgPaths[col_path.Name, 1].FormattedValue.ToString();
                    Program.bak_error = dgPaths[col_path.Name, 2].FormattedValue.ToString();
                    Program.log_file = dgPaths[col_path.Name, 0].FormattedValue.ToString();
                    scanning = true;
                    timerLostFiles.Enabled = true;
                    show_status();
                    // The start is logged with the translated menu text and no file or device.
                    add_log(statusstartToolStripMenuItem.Text, "", "", false);
                    // Changing the tab fires tabMain_SelectedIndexChanged, which saves the state.
                    // The saved "started" flag is then 1, because scanning is already true.
                    if (tabMain.SelectedTab.Name == tabPageSettings.Name) {
                        tabMain.SelectedTab = tabPageLog;
                    }
                    check_user_cmd();
                }
                catch (Exception ex) {
                    stop_scan();
                    Program.err(ex);
                    tabMain.SelectedTab = tabPageSettings;
                }
            }
        }

        /// <summary>
        /// Handles watcher events. The timer is paused while the file is processed so a tick cannot
        /// pick up the same file, and its earlier enabled state is restored afterwards. Exceptions
        /// are dropped, and a file left in the folder is retried by the timer.
        /// </summary>
        private void file_system_event(object sender, FileSystemEventArgs e) {
            if (scanning) {
                bool en = timerLostFiles.Enabled;
                timerLostFiles.Enabled = false;
                try {
                    // Changed events can still arrive after the file was moved away, and the
                    // existence check skips those.
                    if (sender.GetType() == typeof(_FSW) && File.Exists(e.FullPath)) {
                        process_cmd_file(e.FullPath, ((_FSW)sender).DeviceName);
                    }
                }
                catch { }
                timerLostFiles.Enabled = en;
            }
        }

        /// <summary>
        /// Can be called whether or not scanning is on. start_scan calls it on failure to dispose
        /// of partial watchers. The log entry and UI change happen only when scanning was on.
        /// Clearing Program.err_test makes the test dialog ask again after a restart. While a
        /// command is still running the printer is left open; with scanning now false, _err closes
        /// it after its next successful call.
        /// </summary>
        private void stop_scan() {
            try {
                timerLostFiles.Enabled = false;
                while (fs_watchers.Count > 0) {
                    // The items are _FSW objects, used here through FileSystemWatcher.
                    FileSystemWatcher fs = ((FileSystemWatcher)fs_watchers[0]);
                    fs.EnableRaisingEvents = false;
                    fs_watchers.RemoveAt(0);
                }
                if (scanning) {
                    statusToolStripSplitButton.Image = FP_Server.Properties.Resources.PauseHS;
                    scanning = false;
                    show_status();
                    add_log(statusstopToolStripMenuItem.Text, "", "", false);
                    Program.err_test = null;
                }
                if (Program.opos_fp != null) {
                    Program.auto_close_opos = 0;
                    if (!busy_processing) {
                        Program.opos_fp.Close();
                        Program.opos_fp = null;
                    }
                }
            }
            catch (Exception ex) {
                Program.err(ex);
            }
        }

        private void statusstartToolStripMenuItem_Click(object sender, EventArgs e) {
            start_scan();
        }

        private void statusstopToolStripMenuItem_Click(object sender, EventArgs e) {
            stop_scan();
        }

        /// <summary>
        /// The main part of the split button toggles between start and stop.
        /// </summary>
        private void statusToolStripSplitButton_ButtonClick(object sender, EventArgs e) {
            if (scanning) {
                stop_scan();
            }
            else {
                start_scan();
            }
        }

        /// <summary>
        /// The check marks show which state is current when the list opens.
        /// </summary>
        private void statusToolStripSplitButton_DropDownOpening(object sender, EventArgs e) {
            statusstartToolStripMenuItem.Checked = scanning;
            statusstopToolStripMenuItem.Checked = !scanning;
        }

        /// <summary>
        /// Opening Settings stops scanning so folders and paths can be edited without watchers
        /// running. Returning to the Log tab saves the state.
        /// </summary>
        private void tabMain_SelectedIndexChanged(object sender, EventArgs e) {
            if (tabMain.SelectedTab.Name == tabPageSettings.Name) {
                stop_scan();
            }
            else {
                save_state();
            }
        }

        /// <summary>
        /// KeyPreview in the designer makes the form see keys before the focused control. Ctrl+/
        /// opens help, Ctrl+1 and Ctrl+2 choose a tab and Ctrl+Enter opens the user command list.
        /// Any other key returns before SuppressKeyPress and reaches the control as usual.
        /// </summary>
        private void FormMain_KeyDown(object sender, KeyEventArgs e) {
            if (e.Control) {
                switch (e.KeyCode) {
                    case Keys.OemQuestion:
                        helpToolStripDropDownButton.ShowDropDown();
                        break;
                    case Keys.D1:
                        tabMain.SelectedIndex = 0;
                        break;
                    case Keys.D2:
                        tabMain.SelectedIndex = 1;
                        break;
                    case Keys.Return:
                        usercmdToolStripDropDownButton.ShowDropDown();
                        break;
                    default:
                        return;
                }
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Every 2000 ms while scanning, this polls each watched folder for command files whose
        /// events were missed, such as files that were already there or were renamed in. Ticks are
        /// skipped while a command is being processed. Errors such as a vanished folder are
        /// swallowed, and the next tick tries again.
        /// </summary>
        private void timerLostFiles_Tick(object sender, EventArgs e) {
            if (scanning) {
                if (busy_processing) {
                    return;
                }
                try {
                    foreach (_FSW z in fs_watchers) {
                        string[] files = Directory.GetFiles(z.Path, z.Filter, SearchOption.TopDirectoryOnly);
                        for (int i = 0; i < files.Length; i++) {
                            // "*.xml" becomes ".xml" for an exact extension test, because
                            // Directory.GetFiles with a three-letter extension pattern also
                            // matches longer extensions.
                            if (Path.GetExtension(files[i]).ToLower() == z.Filter.Replace("*.", ".").ToLower() && File.Exists(files[i])) {
                                process_cmd_file(files[i], z.DeviceName);
                            }
                        }
                    }
                }
                catch { }

                // Idle auto-close. prepare_device and every successful _err call reset
                // Program.auto_close_opos to Program.auto_close_init, and each idle tick checks it
                // and then decrements it. Once the value checked is zero or less, the printer is
                // reset and closed. For example, a start value of 30 closes the printer on the
                // 31st idle tick, about 62 seconds later.
                if (Program.opos_fp != null && !busy_processing) {
                    if (Program.auto_close_opos-- <= 0) {
                        try {
                            reset_printer();

                            Program.opos_fp.Close();
                            Program.opos_fp = null;
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the printer only when it is claimed and idle, and only after an internal health
        /// check succeeds. Any error is ignored because the printer is closed right after.
        /// </summary>
        private void reset_printer() {
            if (Program.opos_fp != null && !busy_processing && Program.opos_fp.Claimed) {
                try {
                    if (Program.opos_fp.CheckHealth((int)OPOS_Constants.OPOS_CH_INTERNAL) == (int)OPOS_Constants.OPOS_SUCCESS) {
                        Program.opos_fp.ResetPrinter();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Restores settings from Program.save_state_file. Program.use_opos starts from
        /// Program.support_opos and only changes if the file says otherwise. Incoming rows are
        /// replaced only when the file has at least one data element. Everything sits in one try,
        /// so a bad value skips every setting after it: an unknown window_state, for instance, also
        /// leaves use_opos unread.
        /// </summary>
        private void load_state() {
            try {
                string file = Program.save_state_file;

                Program.use_opos = Program.support_opos;

                if (File.Exists(file)) {
                    XmlDocument xd = new XmlDocument();
                    // A null resolver stops the document from fetching external DTDs or entities
                    // while loading.
                    xd.XmlResolver = null;
                    xd.Load(file);
                    XmlNode root = xd.SelectSingleNode("/root");

                    XmlNodeList xnl = root.SelectNodes("data");

                    if (xnl.Count > 0) {
                        dgIncoming.Rows.Clear();

                        foreach (XmlNode xn in xnl) {
                            XmlAttribute
                                enabled = xn.Attributes["enabled"],
                                devicename = xn.Attributes["device_name"],
                                directory = xn.Attributes["directory"];

                            DataGridViewRow dr = dgIncoming.Rows[dgIncoming.Rows.Add()];

                            if (enabled != null) {
                                dr.Cells[col_enable.Name].Value = enabled.InnerText == "1";
                            }
                            if (directory != null) {
                                dr.Cells[col_incoming.Name].Value = directory.InnerText;
                            }
                            // The device name is looked up by Value. j stays 0 when nothing
                            // matches, because index 0 is the blank entry. An unknown name is then
                            // appended to device_names so the combo cell can show it.
                            if(devicename != null && devicename.InnerText.Length > 0) {
                                int j = 0;
                                for (int i = 0; i < this.device_names.Count; i++) {
                                    if (device_names[i].Value.ToString() == devicename.InnerText) {
                                        j = i;
                                        break;
                                    }
                                }
                                if (j == 0) {
                                    j = this.device_names.Count;
                                    device_names.Add(new cb_list(devicename.InnerText, devicename.InnerText));
                                }
                                dr.Cells[col_device_list.Name].Value = devicename.InnerText;
                            }
                        }
                    }

                    {
                        XmlNode rn;

                        for (int i = 0; i < Program.paths.Length; i++) {
                            rn = root.SelectSingleNode(Program.paths[i]);
                            if (rn != null) {
                                dgPaths[col_path.Name, i].Value = rn.InnerText;
                            }
                        }

                        rn = root.SelectSingleNode("selected_tab");
                        if (rn != null) {
                            int j;
                            if (Int32.TryParse(rn.InnerText, out j)) {
                                // Only indices below the tab count are applied.
                                if (j < this.tabMain.TabPages.Count) {
                                    this.tabMain.SelectedIndex = j;
                                }
                            }
                        }

                        // Scanning starts here, before the window state and tray settings are
                        // read, with rows and paths already filled in above.
                        rn = root.SelectSingleNode("started");
                        if (rn != null && rn.InnerText == "1") {
                            start_scan();
                        }

                        rn = root.SelectSingleNode("minimize_on_systray");
                        if (rn != null) {
                            systrayToolStripMenuItem.Checked = (rn.InnerText == "1");
                        }

                        rn = root.SelectSingleNode("window_state");
                        if (rn != null && !Program.run_systray) {
                            // The window state is parsed as a FormWindowState name without regard
                            // to case. It is ignored in tray mode so the minimised start is kept.
                            this.WindowState = (FormWindowState)System.Enum.Parse(typeof(FormWindowState), rn.InnerText, true);
                        }

                        // use_opos is read only when both modes are supported, matching what
                        // save_state writes.
                        if (Program.support_opos && Program.support_fp_exec) {
                            rn = root.SelectSingleNode("use_opos");
                            if (rn != null) {
                                Program.use_opos = (rn.InnerText == "1");
                            }
                        }
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Writes one element with text content. It is the format load_state reads back with
        /// SelectSingleNode.
        /// </summary>
        private void xml_element(XmlTextWriter wr, string name, string value) {
            wr.WriteStartElement(name);
            wr.WriteString(value);
            wr.WriteEndElement();
        }

        /// <summary>
        /// Overwrites the whole state file. The path rows come first, one element per Program.paths
        /// entry, then one data element per real incoming row, then the flags. The folder is
        /// created when it does not exist. Any exception is swallowed, so a failed save leaves the
        /// previous file or no file at all.
        /// </summary>
        private void save_state() {
            try {
                string file = Program.save_state_file;
                string fileinfo = Path.GetDirectoryName(file);

                if (!Directory.Exists(fileinfo)) {
                    Directory.CreateDirectory(fileinfo);
                }

                using (XmlTextWriter wr = new XmlTextWriter(file, Encoding.UTF8)) {
                    wr.Formatting = System.Xml.Formatting.Indented;
                    wr.WriteStartDocument(true);
                    wr.WriteStartElement("root");
                    for (int i = 0; i < Program.paths.Length; i++) {
                        xml_element(wr, Program.paths[i], dgPaths[col_path.Name, i].FormattedValue.ToString());
                    }
                    for (int i = 0; i < dgIncoming.Rows.Count; i++) {
                        DataGridViewRow dr = dgIncoming.Rows[i];
                        if (!dr.IsNewRow) {
                            wr.WriteStartElement("data");
                            wr.WriteAttributeString("directory", dr.Cells[col_incoming.Name].FormattedValue.ToString());
                            // As in start_scan, the shown Display is mapped back to the stored
                            // Value. An empty device omits the attribute, and load_state then
                            // leaves that cell blank.
                            string device = dr.Cells[col_device_list.Name].FormattedValue.ToString();
                            foreach (cb_list cs in device_names) {
                                if (cs.Display == device) {
                                    device = cs.Value.ToString();
                                    break;
                                }
                            }
                            if(device.Length > 0) {
                                wr.WriteAttributeString("device_name", device);
                            }
                            // An enable cell that was never set is saved as "0".
                            wr.WriteAttributeString("enabled", dr.Cells[col_enable.Name].Value != null && (bool)dr.Cells[col_enable.Name].Value ? "1" : "0");
                            wr.WriteEndElement();
                        }
                    }

                    xml_element(wr, "started", (scanning ? "1" : "0"));
                    xml_element(wr, "selected_tab", tabMain.SelectedIndex.ToString());
                    xml_element(wr, "window_state", this.WindowState.ToString());
                    xml_element(wr, "minimize_on_systray", systrayToolStripMenuItem.Checked ? "1" : "0");
                    if (Program.support_opos && Program.support_fp_exec) {
                        xml_element(wr, "use_opos", Program.use_opos ? "1" : "0");
                    }

                    wr.WriteEndElement();
                    wr.WriteEndDocument();
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Closing by the user while scanning, with the window not minimised, is cancelled and the
        /// window is minimised instead, unless the tray Exit item set close_menu. Other close
        /// reasons, such as system shutdown, always go on. The state is saved before stop_scan, so
        /// "started" still records 1 and scanning resumes on the next launch.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e) {
            if (e.CloseReason == CloseReason.UserClosing) {
                if (!close_menu && !(WindowState == FormWindowState.Minimized) && scanning) {
                    e.Cancel = true;
                    WindowState = FormWindowState.Minimized;
                    return;
                }
                close_menu = false;
            }

            save_state();
            stop_scan();
        }

        private void dgLog_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
            show_cell(e.ColumnIndex, e.RowIndex);
        }

        /// <summary>
        /// Shows a log cell in a message box. It prefers the Tag, which is the full path for the
        /// file column, then the raw Value, and falls back to the formatted text. Negative indices,
        /// from header clicks, are ignored.
        /// </summary>
        private void show_cell(int col, int row) {
            if (col >= 0 && row >= 0) {
                string text = dgLog[col, row].FormattedValue.ToString();
                if (dgLog[col, row].Tag != null) {
                    text = dgLog[col, row].Tag.ToString();
                }
                else if (dgLog[col, row].Value != null) {
                    text = dgLog[col, row].Value.ToString();
                }
                // The text is split after "): " and before "[Last", the separators that
                // opos_err_text and create_res_file produce.
                text = text.Replace("): ", "):\r\n\r\n").Replace(". [Last", ".\r\n\r\n[Last");
                if (text.Length > 0) {
                    MessageBox.Show(text, dgLog.Columns[col].HeaderText, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }


        /// <summary>
        /// Enter opens the current cell instead of moving down a row.
        /// </summary>
        private void dgLog_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                show_cell(dgLog.CurrentCellAddress.X, dgLog.CurrentCellAddress.Y);
                e.SuppressKeyPress = true;
            }
        }


        /// <summary>
        /// The window hides behind the tray icon only when it is minimised, the tray option is
        /// checked and scanning is on. Otherwise it stays minimised on the taskbar.
        /// </summary>
        private void show_systray() {
            if (WindowState == FormWindowState.Minimized) {
                if (systrayToolStripMenuItem.Checked && this.scanning) {
                    notifyIcon1.Visible = true;
                    Hide();
                }
            }
        }

        private void FormMain_Resize(object sender, EventArgs e) {
            show_systray();
        }

        private void systrayToolStripMenuItem_Click(object sender, EventArgs e) {
            systrayToolStripMenuItem.Checked = !systrayToolStripMenuItem.Checked;
        }


        /// <summary>
        /// Does nothing when the window is already shown and not minimised. Otherwise it shows the
        /// window, returns it to Normal and hides the tray icon again.
        /// </summary>
        public void restore_window() {
            if (!this.Visible || this.WindowState == FormWindowState.Minimized) {
                Show();
                this.WindowState = FormWindowState.Normal;
                notifyIcon1.Visible = false;
            }
        }

        private void menurestoreToolStripMenuItem_Click(object sender, EventArgs e) {
            restore_window();
        }

        /// <summary>
        /// close_menu lets FormMain_FormClosing close the form even while scanning.
        /// </summary>
        private void menuexitToolStripMenuItem_Click(object sender, EventArgs e) {
            close_menu = true;
            Close();
        }

        /// <summary>
        /// Runs after the form is first shown. load_state may start scanning here. In tray mode
        /// start_scan is called as well, and it does nothing if load_state already started it.
        /// show_systray then hides the window when it is minimised and scanning.
        /// </summary>
        private void FormMain_Shown(object sender, EventArgs e) {
            load_state();

            this.useoposToolStripMenuItem.Checked = Program.use_opos;

            if (Program.run_systray) {
                start_scan();
            }
            show_systray();
        }

        /// <summary>
        /// The window message number in Program._UM_RESTORE_WINDOW restores and brings the window
        /// forward. Every other message goes to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m) {
            if (m.Msg == Program._UM_RESTORE_WINDOW) {
                restore_window();
                this.Activate();
                this.BringToFront();
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Rebuilt on every opening. Items whose Name contains "user_cmd", both the commands and
        /// the "sep_user_cmd" separator, are removed from the end backwards so indexes stay valid,
        /// then fresh ones are inserted. A missing UserCommands folder makes refresh_user_cmd
        /// throw, and the menu opens without user commands.
        /// </summary>
        private void systrayContextMenuStrip_Opening(object sender, CancelEventArgs e) {
            statusstartToolStripMenuItem1.Checked = scanning;
            statusstopToolStripMenuItem1.Checked = !scanning;

            // remove old user cmd
            try {
                for (int i = this.systrayContextMenuStrip.Items.Count - 1; i >= 0; i--) {
                    if (this.systrayContextMenuStrip.Items[i].Name.Contains("user_cmd")) {
                        systrayContextMenuStrip.Items.RemoveAt(i);
                    }
                }
                // add new user cmd
                refresh_user_cmd(true);
            }
            catch { }
        }

        /// <summary>
        /// Builds the folder list on each opening: distinct incoming folders, disabled rows
        /// included, then a null marker for a separator, then the success and error folders. Only
        /// non-empty folders that exist become items, with the path stored in Name for mid_Click.
        /// The separator is added whenever either output path is set, even if its folder is
        /// missing.
        /// </summary>
        private void openfolderToolStripSplitButton_DropDownOpening(object sender, EventArgs e) {
            ArrayList paths = new ArrayList();
            openfolderToolStripSplitButton.DropDownItems.Clear();

            foreach (DataGridViewRow dr in dgIncoming.Rows) {
                if (!dr.IsNewRow) {
                    string _path = dr.Cells[col_incoming.Name].FormattedValue.ToString();
                    if (paths.IndexOf(_path) == -1) {
                        paths.Add(_path);
                    }
                }
            }

            string
                success_path = dgPaths[col_path.Name, 1].FormattedValue.ToString(),
                error_path = dgPaths[col_path.Name, 2].FormattedValue.ToString();

            if (success_path.Length + error_path.Length > 0) {
                paths.Add(null);
                if (success_path.Length > 0) {
                    paths.Add(success_path);
                }
                if (error_path.Length > 0) {
                    paths.Add(error_path);
                }
            }

            foreach (object _o in paths) {
                if (_o == null) {
                    openfolderToolStripSplitButton.DropDownItems.Add(new ToolStripSeparator());
                }
                else {
                    string _path = _o.ToString();
                    if (_path.Length > 0 && Directory.Exists(_path)) {
                        ToolStripMenuItem ti = new ToolStripMenuItem();
                        ti.Name = _path;
                        ti.Text = _path;
                        ti.Click += new EventHandler(mid_Click);
                        openfolderToolStripSplitButton.DropDownItems.Add(ti);
                    }
                }
            }
        }

        private void mid_Click(object sender, EventArgs e) {
            try {
                open_dir(((ToolStripMenuItem)sender).Name);
            }
            catch { }
        }

        /// <summary>
        /// Shell execution opens the folder in the system file browser.
        /// </summary>
        private void open_dir(string path) {
            ProcessStartInfo si = new ProcessStartInfo(path);
            si.UseShellExecute = true;
            si.WindowStyle = ProcessWindowStyle.Normal;
            Process.Start(si);
        }

        /// <summary>
        /// Opens a window for every enabled incoming folder that exists, one per row, after
        /// committing pending edits.
        /// </summary>
        private void openfolderToolStripSplitButton_ButtonClick(object sender, EventArgs e) {
            try {
                dgIncoming.EndEdit();
                foreach (DataGridViewRow dr in dgIncoming.Rows) {
                    if (!dr.IsNewRow && dr.Cells[col_enable.Name].Value != null) {
                        if ((bool)dr.Cells[col_enable.Name].Value) {
                            string path = dr.Cells[col_incoming.Name].FormattedValue.ToString();
                            if (path.Length > 0 && Directory.Exists(path)) {
                                open_dir(path);
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Double-clicking a title cell opens what the row points to. Row 0 opens the log file and
        /// other rows open their folder, each only if it exists.
        /// </summary>
        private void dgPaths_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && dgPaths.Columns[e.ColumnIndex].Name == col_title.Name) {
                string path = dgPaths[col_path.Name, e.RowIndex].FormattedValue.ToString();
                if (path.Length > 0) {
                    if ((e.RowIndex == 0 && File.Exists(path)) || (e.RowIndex != 0 && Directory.Exists(path))) {
                        ProcessStartInfo si = new ProcessStartInfo(path);
                        Process.Start(si);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the online help for the current language code through the shell.
        /// </summary>
        private void helpcontentsToolStripMenuItem_Click(object sender, EventArgs e) {
            string help = string.Format("http://www.normevio.example/opos/fp_server?lang={0}", Program.lang);
            Process.Start(help);
        }

        /// <summary>
        /// Lists every non-hidden file in UserCommands as a menu item with the full path in Tag.
        /// .xml items are enabled only while scanning, because ti_Click drops them into a watched
        /// folder. .xml and .exe items show the name without its extension and others show the full
        /// name. "&amp;" is doubled so it shows instead of marking a shortcut key. Tray items start
        /// at index 2, after the restore item and its separator, and get names ti's removal code
        /// can find.
        /// </summary>
        private void refresh_user_cmd(bool systray) {
            string userpath = Path.GetDirectoryName(Application.ExecutablePath) + "\\UserCommands";

            string[] files = Directory.GetFiles(userpath, "*.*", SearchOption.TopDirectoryOnly);

            int iuser = 2;

            foreach (string file in files) {
                FileInfo fi = new FileInfo(file);
                if ((fi.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) {

                    ToolStripItem ti = new ToolStripMenuItem();

                    switch (Path.GetExtension(file).ToLower()) {
                        case ".xml":
                            ti.Enabled = scanning;
                            ti.Text = Path.GetFileNameWithoutExtension(file);
                            break;
                        case ".exe":
                            ti.Text = Path.GetFileNameWithoutExtension(file);
                            break;
                        default:
                            ti.Text = Path.GetFileName(file);
                            break;
                    }

                    ti.Text = ti.Text.Replace("&", "&&");
                    ti.Tag = file;
                    ti.Click += new EventHandler(ti_Click);
                    if (systray) {
                        ti.Name = "user_cmd_" + Path.GetFileName(file);
                        systrayContextMenuStrip.Items.Insert(iuser++, ti);
                    }
                    else {
                        usercmdToolStripDropDownButton.DropDownItems.Add(ti);
                    }
                }
            }

            if (systray) {
                ToolStripSeparator ts = new ToolStripSeparator();
                ts.Name = "sep_user_cmd";
                systrayContextMenuStrip.Items.Insert(iuser++, ts);
            }
        }

        /// <summary>
        /// Rebuilt on each opening. A failure, such as the folder being removed, disables the
        /// button.
        /// </summary>
        private void usercmdToolStripDropDownButton_DropDownOpening(object sender, EventArgs e) {
            try {
                usercmdToolStripDropDownButton.DropDownItems.Clear();
                refresh_user_cmd(false);
            }
            catch {
                usercmdToolStripDropDownButton.Enabled = false;
            }
        }

        /// <summary>
        /// An .xml user command is copied into the first watched folder that exists. It is written
        /// under a random temporary name and only then moved to its .xml name, so the watcher sees
        /// a complete file. An existing file of that name is deleted first because File.Move fails
        /// when the target exists. Any other file is started through Process.Start.
        /// </summary>
        private void ti_Click(object sender, EventArgs e) {
            try {
                ToolStripMenuItem ti = sender as ToolStripMenuItem;
                string file = ti.Tag.ToString();
                // Lets the menu close and repaint before the copy or launch starts.
                Application.DoEvents();
                if (Path.GetExtension(file).ToLower() == ".xml") {
                    foreach (_FSW fsw in fs_watchers) {
                        if (Directory.Exists(fsw.Path)) {
                            string finalname = fsw.Path + "\\" + Path.GetFileName(file);
                            string tempname = fsw.Path + "\\" + Path.GetRandomFileName();
                            File.Copy(file, tempname, true);
                            if (File.Exists(finalname)) {
                                File.Delete(finalname);
                            }
                            File.Move(tempname, finalname);
                            break;
                        }
                    }
                }
                else {
                    ProcessStartInfo si = new ProcessStartInfo();
                    si.FileName = file;
                    Process.Start(si);
                }
            }
            catch (Exception ex) {
                Program.err(ex);
            }
        }

        /// <summary>
        /// A right-click on the closed button opens the UserCommands folder stored in Tag.
        /// </summary>
        private void usercmdToolStripDropDownButton_MouseDown(object sender, MouseEventArgs e) {
            if ((e.Button & MouseButtons.Right) == MouseButtons.Right) {
                if (!usercmdToolStripDropDownButton.DropDown.Visible) {
                    object o = usercmdToolStripDropDownButton.Tag;
                    if (o != null && Directory.Exists(o.ToString())) {
                        Process.Start(o.ToString());
                    }
                }
            }
        }

        private void statusstartToolStripMenuItem1_Click(object sender, EventArgs e) {
            start_scan();
        }

        /// <summary>
        /// Stopping from the tray also brings the window back.
        /// </summary>
        private void statusstopToolStripMenuItem1_Click(object sender, EventArgs e) {
            stop_scan();
            this.restore_window();
        }

        /// <summary>
        /// Replays a saved log into the grid. Each line with exactly four tab fields goes through
        /// add_log with its own time, so it is not written to the log file again. Other lines are
        /// skipped. Afterwards the grid scrolls to the first added row, and an error is shown after
        /// layout resumes.
        /// </summary>
        private void log_loadToolStripMenuItem_Click(object sender, EventArgs e) {
            openFileDialogLog.Title = log_loadToolStripMenuItem.Text.Replace("...", "");
            openFileDialogLog.FileName = dgPaths[col_path.Name, 0].FormattedValue.ToString();
            if (openFileDialogLog.ShowDialog() == DialogResult.OK) {
                try {
                    Application.DoEvents();
                    string[] lines = File.ReadAllLines(openFileDialogLog.FileName, Encoding.Default);
                    int rc = dgLog.Rows.Count;
                    dgLog.SuspendLayout();
                    foreach (string _line in lines) {
                        string[] fl = _line.Split(new char[]{ '\t' });
                        if (fl.Length == 4) {
                            add_log(fl[1], fl[2], fl[3], false, fl[0]);
                        }
                    }
                    if (dgLog.Rows.Count > rc) {
                        dgLog.FirstDisplayedScrollingRowIndex = rc;
                        dgLog.CurrentCell = dgLog[col_operation.Name, rc];
                        dgLog.Focus();
                    }
                    dgLog.ResumeLayout(true);
                }
                catch (Exception ex) {
                    dgLog.ResumeLayout(true);
                    Program.err(ex);
                }
            }
        }

        /// <summary>
        /// The new value is the opposite of the current check, forced to false when OPOS is not
        /// supported, and saved at once.
        /// </summary>
        private void useoposToolStripMenuItem_Click(object sender, EventArgs e) {
            Program.use_opos = !useoposToolStripMenuItem.Checked && Program.support_opos;
            useoposToolStripMenuItem.Checked = Program.use_opos;
            save_state();
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e) {
        }

        /// <summary>
        /// A left click on the tray icon restores the window, while the right button opens the
        /// context menu.
        /// </summary>
        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                restore_window();
            }
        }

        /// <summary>
        /// Handles the test mode exception, whose Message equals Program.test_mode and whose
        /// InnerException carries the command description, and returns false for any other
        /// exception. It shows FormTest with the indented command XML unless a remembered answer
        /// exists. Cancel picks the first entry, and "repeat always" keeps the choice until
        /// stop_scan. A nonzero value writes a failure result with that code, and create_res_file
        /// throws out of here. Zero logs the description and writes a success result.
        /// </summary>
        public static bool is_test(Exception ex, string file, Stream fs) {
            if (ex.Message == Program.test_mode && ex.InnerException != null) {
                // The device column then shows the translated test label instead of the raw key.
                if (err_device == Program.test_mode) {
                    err_device = Program.msg(err_device);
                }
                // Setting this means a chosen failure is treated as a file error, so the command
                // file goes to the error folder.
                error_in_file = true;

                cb_list resp;
                if (Program.err_test != null) {
                    resp = Program.err_test;
                }
                else {
                    using (FormTest ft = new FormTest()) {
                        // exec_cmd already read the stream, so it is rewound before loading the
                        // XML for display.
                        fs.Seek(0, SeekOrigin.Begin);
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(fs);
                        StringBuilder sb = new StringBuilder();
                        XmlWriterSettings xws = new XmlWriterSettings();
                        xws.Indent = true;
                        xws.Encoding = Encoding.UTF8;
                        using (XmlWriter xw = XmlWriter.Create(sb, xws)) {
                            doc.WriteTo(xw);
                        }
                        ft.textBoxXML.Text = sb.ToString();
                        ft.fileToolStripStatusLabel.Text = file;
                        ft.fileToolStripStatusLabel.ToolTipText = file;
                        ft.ShowDialog();
                        if (ft.DialogResult == DialogResult.Cancel) {
                            resp = (cb_list)ft.comboBoxErr.Items[0];
                        }
                        else {
                            resp = (cb_list)ft.comboBoxErr.SelectedItem;
                            if (ft.repeat_always) {
                                Program.err_test = resp;
                            }
                        }
                    }
                }
                // The entry's Value is unboxed as int. A nonzero value is the error code to report
                // and its Display the code name.
                if ((int)resp.Value != 0) {
                    create_res_file(file, (int)resp.Value, resp.Display, opos_err_text(resp.Display, "TEST"));
                }
                else {
                    add_log(ex.InnerException.Message, file, err_device, false);
                    create_res_file(file);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the log text appended after the given offset, split on tabs and line breaks. The
        /// first four fields are time, operation, file and device. It returns null when the log is
        /// missing or has not grown.
        /// </summary>
        private string[] get_log_line(string fp_exec_log, long prev_log) {
            string[] fl = null;
            // Only the bytes written after prev_log are read. For example, a log of 1200 bytes
            // before the run and 1290 after gives 90 bytes. Splitting on tabs and line breaks puts
            // the four fields of the first new line at indices 0 to 3. The file is shared for read
            // and write so the external tool may still hold it open.
            if (File.Exists(fp_exec_log) && new FileInfo(fp_exec_log).Length > prev_log) {
                using (FileStream fs = new FileStream(fp_exec_log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    fs.Seek(prev_log, SeekOrigin.Begin);
                    byte[] b = new byte[fs.Length - prev_log];
                    fs.Read(b, 0, b.Length);
                    string l = Encoding.Default.GetString(b);
                    fl = l.Split(new char[] { '\t', '\r', '\n' });
                }
            }
            return fl;
        }

        /// <summary>
        /// Handles one command file from start to end. exec_cmd, dialogs and DoEvents pump messages
        /// while it runs, so watcher events and timer ticks can arrive mid-command. busy_processing
        /// refuses them, and a file left in the folder is found by a later tick.
        /// </summary>
        private void process_cmd_file(string file, string def_device) {
            if (!scanning) {
                return;
            }
            if (busy_processing) { // nested call
                return;
            }
            busy_processing = true;
            try {
                err_device = "";
                try {
                    if (!File.Exists(file)) {
                        return;
                    }
                    // Opening for ReadWrite with only read sharing fails while the writer still
                    // holds the file. The outer catch then returns quietly and the timer retries
                    // later. Holding the stream also keeps others from changing the file during
                    // processing.
                    using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.Read)) {
                        bool exe = false;

                        string fp_exec_log = Program.fp_exec_log;
                        long prev_log = 0;

                        // Each pass is one attempt. A break means success, continue means the user
                        // chose Retry, and return ends a handled failure. The stream is rewound at
                        // the top of each pass so a retry re-reads the file.
                        do {
                            try {
                                // Before the device is touched, any failure, such as malformed
                                // XML, is blamed on the file.
                                error_in_file = true;
                                fs.Seek(0, SeekOrigin.Begin);

                                try {
                                    if (Program.use_opos) {
                                        exe = false;
                                        exec_cmd(fs, file, def_device);
                                    }
                                    else using (Process pc = new Process()) {
                                        exe = true;
                                        error_in_file = false;
                                        ProcessStartInfo psi = pc.StartInfo;
                                        psi.UseShellExecute = false;
                                        psi.RedirectStandardOutput = true;
                                        psi.RedirectStandardError = true;
                                        // The output path is the command path with its extension
                                        // replaced by ".out". For example, "C:\in\a.xml" gives
                                        // "C:\in\a.out".
                                        string fp_exec_out = file.Substring(0, file.Length - Path.GetExtension(file).Length) + ".out";
                                        psi.Arguments = string.Format("-d \"{0}\" -f \"{1}\" -l \"{2}\" -o \"{3}\"", def_device, file, fp_exec_log, fp_exec_out);
                                        psi.FileName = "fp_exec.exe";
                                        psi.WindowStyle = ProcessWindowStyle.Minimized;
                                        psi.CreateNoWindow = true;
                                        psi.WorkingDirectory = Application.StartupPath;

                                        // Test mode never starts the tool. It throws the test
                                        // exception with an empty description, which is_test
                                        // handles.
                                        if (def_device == Program.test_mode || def_device == Program.msg(Program.test_mode)) {
                                            exe = false;
                                            throw new Exception(Program.test_mode, new Exception(""));
                                        }

                                        try {
                                            // The log length is taken before the run so
                                            // get_log_line later reads only this run's line.
                                            prev_log = new FileInfo(fp_exec_log).Length;
                                        }
                                        catch { }

                                        Application.DoEvents();

                                        pc.Start();

                                        // Standard output is drained asynchronously and standard
                                        // error is read to its end before waiting, so neither pipe
                                        // can fill and block the child process.
                                        pc.BeginOutputReadLine();

                                        string stderr = pc.StandardError.ReadToEnd();
                                        pc.WaitForExit();

                                        // A nonzero exit becomes an exception carrying the tool's
                                        // error output.
                                        if (pc.ExitCode != 0) {
                                            switch (pc.ExitCode) {
                                                case 36:
                                                case 37:
                                                case 39:
                                                    error_in_file = true; break;
                                            }
                                            throw new Exception(stderr);
                                        }

                                        // A run that logged no full line still printed, so it is not
                                        // turned into a device failure.
                                        string[] fl = get_log_line(fp_exec_log, prev_log);
                                        if (fl != null && fl.Length > 3) {
                                            add_log(fl[1], fl[2], fl[3], false, fl[0]);
                                        }

                                        Application.DoEvents();
                                    }
                                }
                                catch (Exception ex) {
                                    // is_test handles test mode fully. Any other exception is
                                    // rethrown with its message only, for the handler below.
                                    if (!is_test(ex, file, fs)) {
                                        throw new Exception(ex.Message);
                                    }
                                }
                                break;
                            }
                            catch (Exception ex) {
                                string[] fl = null;
                                // After an fp_exec failure, the tool's own log line gives the text
                                // to show and log.
                                if (exe) {
                                    fl = get_log_line(fp_exec_log, prev_log);
                                }
                                if (error_in_file) {
                                    if (exe && fl != null && fl.Length > 3) {
                                        // An operation text holding a short braced part, with 1 to
                                        // 6 as the difference between the closing and opening
                                        // brace positions, offers Retry/Cancel. Retry runs the
                                        // tool again. Cancel cuts the braced part out before
                                        // logging, so "Paper out {E12} now" is logged as "Paper
                                        // out  now".
                                        int i = fl[1].IndexOf('{');
                                        int j = fl[1].IndexOf('}');
                                        if (i != -1 && j != -1 && j - i > 0 && j - i < 7) {
                                            restore_window();
                                            BringToFront();
                                            Activate();
                                            Application.DoEvents();
                                            if (Program.err(ex, this, MessageBoxButtons.RetryCancel) == DialogResult.Retry) {
                                                Application.DoEvents();
                                                continue;
                                            }
                                            fl[1] = fl[1].Substring(0, i) + fl[1].Substring(j + 1);
                                        }
                                        add_log(fl[1], fl[2], fl[3], true, fl[0]);
                                    }
                                    else {
                                        // Without a usable log line, the exception message is
                                        // logged against the file and device, with a tray balloon.
                                        add_log(Program.ErrorText("err_file", ex.Message), file, err_device, true);
                                    }
                                    fs.Close();
                                    // A file error always sends the file to the error folder, or
                                    // deletes it if that folder is not set, so the same bad
                                    // command is not picked up again on every timer tick. If that
                                    // fails, the failure is logged and scanning stops for the same
                                    // reason.
                                    try {
                                        bak_cmd_file(file, false);
                                    }
                                    catch (Exception ex_bak) {
                                        add_log(Program.ErrorText("err_file", ex_bak.Message), file, "", true);
                                        stop_scan();
                                    }
                                }
                                else {
                                    // For device failures the file stays in its folder. If the
                                    // OPOS printer has closed, it is dropped, the error is shown
                                    // with OK only and scanning stops. Otherwise Retry repeats the
                                    // whole command from the start of the file, and Cancel stops
                                    // scanning. Either way the file is picked up again once
                                    // scanning restarts.
                                    restore_window();
                                    BringToFront();
                                    Activate();
                                    Application.DoEvents();

                                    if (Program.opos_fp != null && Program.opos_fp.State == (int)OPOS_Constants.OPOS_S_CLOSED) {
                                        Program.opos_fp = null;
                                        Program.err(ex, this, MessageBoxButtons.OK);
                                        stop_scan();
                                        return;
                                    }
                                    if (Program.err(ex, this, MessageBoxButtons.RetryCancel) == DialogResult.Retry) {
                                        Application.DoEvents();
                                        continue;
                                    }
                                    stop_scan();
                                    return;
                                }
                                return;
                            }
                        } while (true);
                        // The file is archived only after a break out of the loop. A failure to
                        // move it is logged but does not undo the print; scanning stops so the
                        // command is not printed again on the next timer tick.
                        try {
                            fs.Close();
                            bak_cmd_file(file, true);
                        }
                        catch (Exception ex) {
                            add_log(Program.ErrorText("err_file", ex.Message), file, "", true);
                            stop_scan();
                        }
                    }
                }
                catch (Exception) { return; }
            }
            finally {
                // Runs on every exit, early returns included, so the next file is not refused and
                // the next command starts with the default blame.
                error_in_file = false;
                busy_processing = false;
            }
        }

        /// <summary>
        /// Moves the handled file into the success or error folder. If the name is taken, a
        /// "yyyyMMdd_HHmmss_" prefix is added, and while that is also taken a prefix with
        /// milliseconds is tried until a free name appears. A blank folder setting deletes the file
        /// instead. A missing folder makes File.Move throw to the caller, which logs it and stops
        /// scanning.
        /// </summary>
        private void bak_cmd_file(string file, bool success) {
            string bak = success ? Program.bak_success : Program.bak_error;
            if (bak.Trim().Length > 0) {
                string bakfile = string.Format("{0}\\{1}", bak, Path.GetFileName(file));
                if (File.Exists(bakfile)) {
                    bakfile = string.Format("{0}\\{2:yyyyMMdd_HHmmss}_{1}", bak, Path.GetFileName(file), DateTime.Now);
                }
                while (File.Exists(bakfile)) {
                    bakfile = string.Format("{0}\\{2:yyyyMMdd_HHmmss_fff}_{1}", bak, Path.GetFileName(file), DateTime.Now);
                }
                File.Move(file, bakfile);
            }
            else {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Builds "CODE (Function): text" for a result code name. The text is looked up in the
        /// current language, then in English with the code name as fallback. WRONG_STATE during
        /// ClaimDevice uses err_bad_license instead. For example, "OPOS_E_TIMEOUT" with
        /// "PrintRecItem" and text T gives "OPOS_E_TIMEOUT (PrintRecItem): T". An empty function
        /// drops the parentheses and an empty text drops the colon.
        /// </summary>
        private static string opos_err_text(string err_opos, string fn_opos) {
            string txt = Program.msg(err_opos);
            if (err_opos == "OPOS_EFPTR_WRONG_STATE" && fn_opos == "ClaimDevice") {
                txt = Program.msg("err_bad_license");
                if (txt.Length == 0) {
                    txt = Program.msg(err_opos, "en", "err_bad_license");
                }
            }
            if (txt.Length == 0) {
                txt = Program.msg(err_opos, "en", err_opos);
            }
            // Success returns only the message text, or the bare code name when there is none.
            if (err_opos == "OPOS_SUCCESS") {
                if (txt.Length == 0) {
                    return err_opos;
                }
                return txt;
            }

            string r_fn = fn_opos.Length > 0 ? string.Format(" ({0})", fn_opos) : "";
            return string.Format("{0}{1}{3}{2}", err_opos, r_fn, txt, txt.Length > 0 ? ": " : "");
        }

        /// <summary>
        /// Failure result with OPOS_E_FAILURE and a free text, used for invalid or empty command
        /// files. Like every nonzero result it throws after writing.
        /// </summary>
        private static void create_res_file(string file, string err_text) {
            create_res_file(file, (int)OPOS_Constants.OPOS_E_FAILURE, "OPOS_E_FAILURE", err_text);
        }

        /// <summary>
        /// Success result with the translated OPOS_SUCCESS text.
        /// </summary>
        private static void create_res_file(string file) {
            const string _c_opos_success = "OPOS_SUCCESS";
            create_res_file(file, 0, _c_opos_success, opos_err_text(_c_opos_success, ""));
        }

        /// <summary>
        /// Writes the result file and turns a nonzero code into an exception. For every result,
        /// success included, it first asks an open printer for its last error through DirectIO. A
        /// nonzero code with a message is appended in brackets unless already in the text. When
        /// that code equals DIO_CMD_LAST_ITEM_CODE, everything after the first "): " is replaced by
        /// the printer's message.
        /// </summary>
        private static void create_res_file(string file, int err_code, string err_opos, string err_text) {
            if (Program.allow_direct_io && Program.opos_fp != null && Program.opos_fp.State != (int)OPOS_Constants.OPOS_S_CLOSED) {
                int i = DIO_CMD_LAST_ERR;
                string msg = "";
                int rc = Program.opos_fp.DirectIO(9, ref i, ref msg);
                if (rc == (int)OPOS_Constants.OPOS_SUCCESS || rc == (int)OPOS_Constants.OPOS_E_FAILURE) {
                    if (i != 0 && msg.Length > 0) {
                        if (err_text.IndexOf(msg) == -1) {
                            err_text += string.Format(" [Last FP error: 0x{0:x2} - {1}]", i, msg);
                        }
                        if (i == DIO_CMD_LAST_ITEM_CODE) {
                            int j = err_text.IndexOf("): ");
                            if (j != -1) {
                                err_text = err_text.Substring(0, j + 3) + msg;
                            }
                        }
                    }
                }
            }
            // The result sits beside the command file with the same base name and
            // Program.res_file_ext as extension. It is written to a .tmp file and then moved into
            // place, so a reader never sees a half-written result. Old copies of both names are
            // deleted first.
            string fr = string.Format("{0}\\{1}.{2}", Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file), Program.res_file_ext);
            try {
                string t = fr + ".tmp";
                File.Delete(fr);
                File.Delete(t);
                using (XmlTextWriter wr = new XmlTextWriter(t, Encoding.UTF8)) {
                    wr.Formatting = System.Xml.Formatting.Indented;
                    wr.WriteStartDocument(true);
                    wr.WriteStartElement("NormevioFpServerOutput");
                    wr.WriteAttributeString("ErrorCode", err_code.ToString());
                    wr.WriteAttributeString("ErrorOPOS", err_opos);
                    wr.WriteAttributeString("ErrorDescription", err_text);
                    // hashOut becomes one Output element, then each directio entry its own
                    // element. Entries with Data "0" and an empty Object are left out.
                    if (hashOut.Count > 0) {
                        wr.WriteStartElement("Output");
                        foreach (string ao in hashOut.Keys) {
                            wr.WriteAttributeString(ao, hashOut[ao].ToString());
                        }
                        wr.WriteEndElement();
                    }
                    for (int i = 0; i < resData.Count; i++) {
                        if (resData[i].ToString() != "0" || resObj[i].ToString().Length > 0) {
                            wr.WriteStartElement("Output");
                            wr.WriteAttributeString("Data", resData[i].ToString());
                            wr.WriteAttributeString("Object", resObj[i].ToString());
                            wr.WriteAttributeString("ID", resID[i].ToString());
                            wr.WriteEndElement();
                        }
                    }
                    wr.WriteEndElement();
                    wr.WriteEndDocument();
                }
                File.Move(t, fr);
            }
            catch (Exception ex) {
                err_text = string.Format("Cannot create result file: {0}", ex.Message);
                if (err_code == 0) {
                    err_code = (int)OPOS_Constants.OPOS_E_FAILURE;
                }
            }
            // Every result, success or failure, updates the process exit code.
            Program.exit_code = err_code;
            if (err_code != 0) {
                // OPOS_E_CLOSED clears error_in_file. process_cmd_file then treats the failure as a
                // device problem and offers Retry, instead of moving the command file to the error
                // folder.
                if (err_code == (int)OPOS_Constants.OPOS_E_CLOSED) {
                    error_in_file = false;
                }
                // This throw is how a failed command aborts. It unwinds through exec_cmd to
                // process_cmd_file, so nothing after a failing call runs.
                throw new Exception(err_text);
            }
        }

        /// <summary>
        /// A missing attribute yields an empty string, never null, so callers test Length.
        /// </summary>
        private static string _atr(XmlNode node, string attrib) {
            string r = "";
            if (node.Attributes[attrib] != null) {
                r = node.Attributes[attrib].InnerText;
            }
            return r;
        }

        /// <summary>
        /// Opens, claims and enables the printer named by the command, reusing the open one when it
        /// is still claimed under the same name. A test mode name throws the test exception with
        /// Description, or Command plus Type, as its text. A fresh open records the device name,
        /// clears the current operator and reads the country setting. error_in_file stays false
        /// through all of this so device failures offer Retry, and is set to true before returning.
        /// </summary>
        private static OPOSFiscalPrinterClass prepare_device(XmlNode root, string file, string def_device) {
            error_in_file = false;
            string dn = _atr(root, "DeviceName");
            string op = _atr(root, "Operator");

            if (dn.Length == 0) {
                // dialog value
                dn = def_device;
            }
            if (dn.Length == 0) {
                // default (checked) value
                dn = Program.default_device_name;
            }
            err_device = dn;

            if (dn == Program.test_mode || dn == Program.msg(Program.test_mode)) {
                string ds = _atr(root, "Description");
                if (ds.Length == 0) {
                    string tp = _atr(root, "Type");
                    ds = _atr(root, "Command");

                    if (tp.Length > 0) {
                        ds = ds + " " + tp;
                    }
                }
                throw new Exception(Program.test_mode, new Exception(ds));
            }

            // Restarts the idle countdown that timerLostFiles_Tick uses to close the printer.
            Program.auto_close_opos = Program.auto_close_init;

            if (Program.opos_fp != null) {
                // A printer that lost its claim, or that is open under another name, is closed and
                // rebuilt.
                if (!Program.opos_fp.Claimed || Program.open_device_name != dn) {
                    Program.opos_fp.Close();
                    Program.opos_fp = null;
                }
            }
            if (Program.opos_fp == null) {
                Program.opos_fp = new OPOSFiscalPrinterClass();
            }
            if (Program.opos_fp.State == (int)OPOS_Constants.OPOS_S_CLOSED) {
                // An Open failure is reported with the OpenResult name and aborts through
                // create_res_file's throw.
                _err(Program.opos_fp.Open(dn), "Open", Program.opos_fp, file);
                Program.open_device_name = dn;
                Program.current_operator = "";

                int size = DIO_CMD_READ_REG_STRING;
                string data = "Country";

                // The printer returns the setting's value in data. It is stored uppercase and
                // chooses the country branches in exec_cmd.
                if (Program.opos_fp.DirectIO(9, ref size, ref data) == (int)OPOS_Constants.OPOS_SUCCESS) {
                    Program.country = data.ToUpper();
                }
            }
            if (!Program.opos_fp.Claimed) {
                // Claim waits up to 2000 ms. A timeout here never offers Retry, because _err
                // excludes ClaimDevice.
                _err(Program.opos_fp.ClaimDevice(2000), "ClaimDevice", Program.opos_fp, file);
            }
            Program.opos_fp.DeviceEnabled = true;

            // The operator is sent only when it differs from the last one sent to this open
            // printer.
            if (op.Length > 0 && op != Program.current_operator && Program.allow_direct_io) {
                direct_io_service(DIO_CMD_SET_OPERATOR, op, file);
                Program.current_operator = op;
            }

            // Item descriptions are cut to this length. The ItemNameLength setting below overrides
            // it when the printer returns a positive value.
            Program.item_name_limit = Program.opos_fp.DescriptionLength;

            if (Program.allow_direct_io) {
                int size;
                string data;

                size = DIO_CMD_READ_REG_STRING;
                data = "DeferredPrint";
                if (Program.opos_fp.DirectIO(9, ref size, ref data) == (int)OPOS_Constants.OPOS_SUCCESS) {
                    Program.deferred_print = data == "1";
                }

                size = DIO_CMD_READ_REG_STRING;
                data = "ItemNameLength";
                if (Program.opos_fp.DirectIO(9, ref size, ref data) == (int)OPOS_Constants.OPOS_SUCCESS && size > 0) {
                    Program.item_name_limit = size;
                }
            }

            error_in_file = true;
            return Program.opos_fp;
        }


        /// <summary>
        /// Parses one command file and runs it on the printer. It clears the shared outputs and
        /// checks the root element and its Command attribute. Continue=1 skips reset and receipt
        /// opening to add to an open document, and Continue=2 only resets. Each branch either
        /// breaks to the shared success ending or returns after writing a failure result. Every
        /// printer error aborts through create_res_file's throw.
        /// </summary>
        public static void exec_cmd(Stream _text, string file, string def_device) {
            int
                _opt_args = 0;

            XmlDocument _doc = new XmlDocument();
            _doc.XmlResolver = null;

            _doc.Load(_text);

            XmlNode root = _doc.SelectSingleNode("/NormevioFpServer");
            hashOut.Clear();
            resData.Clear();
            resObj.Clear();
            resID.Clear();
            if (root == null || _atr(root, "Command").Length == 0) {
                create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                return;
            }

            // Only for the country value "XX" is the device prepared before the switch. Every
            // branch that talks to the printer also prepares it itself.
            if (Program.country == "XX") {
                prepare_device(root, file, def_device);
            }

            string type = _atr(root, "Type");

            int contin = 0;
            string _cont = _atr(root, "Continue");

            if (_cont.Length > 0) {
                Int32.TryParse(_cont, out contin);
            }

            string cmd = _atr(root, "Command").ToLower();

            switch (cmd) {
                case "receipt":
                case "refund":
                case "cashin":
                case "cashout":
                    {
                        string
                            _urn = "",
                            _rfnd_rcpt = _atr(root, "RefundReceipt");
                        int
                            rt = (int)OPOSFiscalPrinterConstants.FPTR_RT_SALES;

                        // Sales by default, refund for "refund" or for a receipt with
                        // RefundReceipt, and cash in or out for the cash commands.
                        switch (cmd) {
                            case "refund": rt = (int)OPOSFiscalPrinterConstants.FPTR_RT_REFUND; break;
                            case "receipt":
                                if (_rfnd_rcpt.Length > 0) {
                                    rt = (int)OPOSFiscalPrinterConstants.FPTR_RT_REFUND;
                                }
                                break;
                            case "cashin": rt = (int)OPOSFiscalPrinterConstants.FPTR_RT_CASH_IN; break;
                            case "cashout": rt = (int)OPOSFiscalPrinterConstants.FPTR_RT_CASH_OUT; break;
                        }

                        // A Type attribute overrides that choice, as a number or else as a member
                        // name of OPOSFiscalPrinterConstants matched without case. An unknown name
                        // throws and ends the command as a file error.
                        if (type.Length > 0 && !int.TryParse(type, out rt)) {
                            rt = (int)System.Enum.Parse(typeof(OPOSFiscalPrinterConstants), type, true);
                        }

                        bool _casho = rt == (int)OPOSFiscalPrinterConstants.FPTR_RT_CASH_IN || rt == (int)OPOSFiscalPrinterConstants.FPTR_RT_CASH_OUT;

                        // Cash documents read Cash elements and the others read Item. Having none
                        // is an error only when not continuing an open receipt.
                        XmlNodeList ndl = root.SelectNodes(_casho ? "Cash" : "Item");
                        if (ndl.Count == 0 && contin == 0) {
                            create_res_file(file, Program.msg("err_no_items", Program.lang, "No items in receipt."));
                            return;
                        }

                        rcpt_line[] li = new rcpt_line[ndl.Count];

                        // All lines are parsed before the printer is prepared. Numbers use the
                        // invariant culture, so "1.5" always means one and a half, and a value
                        // TryParse rejects becomes 0. An empty description with a code becomes
                        // "##" plus the code, so Code "123" prints as "##123".
                        for (int i = 0; i < li.Length; i++) {
                            XmlNode ni = ndl[i];
                            rcpt_line ri = new rcpt_line();

                            ri.pre_line = _atr(ni, "PreLine");
                            ri.post_line = _atr(ni, "PostLine");

                            if (!_casho) {
                                ri.code = _atr(ni, "Code");
                                ri.description   = _atr(ni, "Description").Trim(new char[]{' '});
                                if (ri.description.Length == 0 && ri.code.Length > 0) {
                                    ri.description = string.Format("##{0}", ri.code);
                                }
                                string
                                    _quantity       = _atr(ni, "Quantity"),
                                    _price          = _atr(ni, "Price"),
                                    _vat            = _atr(ni, "VatInfo"),
                                    _department     = _atr(ni, "Department");

                                ri.unit_name        = _atr(ni, "UnitName");
                                ri.display_line_1   = _atr(ni, "DisplayLine1");
                                ri.display_line_2   = _atr(ni, "DisplayLine2");

                                if (_quantity.Length > 0) {
                                    decimal.TryParse(_quantity, NumberStyles.Any, CultureInfo.InvariantCulture, out ri.quantity);
                                }
                                if (_price.Length > 0) {
                                    decimal.TryParse(_price, NumberStyles.Any, CultureInfo.InvariantCulture, out ri.price);
                                }
                                if (_vat.Length > 0) {
                                    Int32.TryParse(_vat, NumberStyles.Any, CultureInfo.InvariantCulture, out ri.vat_info);
                                }
                                // A positive department outside BA replaces the VAT value with a
                                // negative code. For RO and MD with a VAT value below 9 it is
                                // -(department + vat*256), so department 3 with VAT 2 gives -515.
                                // In every other such case it is just -department. BA keeps the
                                // VAT value and sends the department by DirectIO when printing.
                                if (_department.Length > 0) {
                                    Int32.TryParse(_department, NumberStyles.Any, CultureInfo.InvariantCulture, out ri.department);
                                    if (ri.department > 0 && Program.country != "BA") {
                                        if (Program.country == "RO" || Program.country == "MD") {
                                            if (ri.vat_info < 9) {
                                                ri.vat_info = -(ri.department + (ri.vat_info * 256));
                                            }
                                            else {
                                                ri.vat_info = -ri.department;
                                            }
                                        }
                                        else {
                                            ri.vat_info = -ri.department;
                                        }
                                    }
                                }

                                string
                                    _discount       = _atr(ni, "Discount"),
                                    _surcharge      = _atr(ni, "Surcharge");

                                // A "%" makes the value a percentage and is stripped, otherwise it
                                // is an amount. Surcharge is read after Discount, so when both are
                                // given the surcharge's type and value are used. For example,
                                // "10%" gives a 10 percent discount.
                                if (_discount.Length > 0) {
                                    if (_discount.IndexOf('%') != -1) {
                                        ri.discount_type = (int)OPOSFiscalPrinterConstants.FPTR_AT_PERCENTAGE_DISCOUNT;
                                        _discount = _discount.TrimEnd(new char[]{'%'});
                                    }
                                    else {
                                        ri.discount_type = (int)OPOSFiscalPrinterConstants.FPTR_AT_AMOUNT_DISCOUNT;
                                    }
                                    decimal.TryParse(_discount, NumberStyles.Any, CultureInfo.InvariantCulture, out ri.discount);
                                }
                                if (_surcharge.Length > 0) {
                                    if (_surcharge.IndexOf('%') != -1) {
                                        ri.discount_type = (int)OPOSFiscalPrinterConstants.FPTR_AT_PERCENTAGE_SURCHARGE;
                                        _surcharge = _surcharge.TrimEnd(new char[]{'%'});
                                    }
                                    else {
                                        ri.discount_type = (int)OPOSFiscalPrinterConstants.FPTR_AT_AMOUNT_SURCHARGE;
                                    }
                                    decimal.TryParse(_surcharge, NumberStyles.Any, CultureInfo.InvariantCulture, out ri.discount);
                                }
                            }
                            else {
                                // Cash lines use only Amount and a Description with trailing
                                // spaces removed.
                                string _amt = _atr(ni, "Amount");
                                if (_amt.Length > 0) {
                                    decimal.TryParse(_amt, NumberStyles.Any, CultureInfo.InvariantCulture, out ri.cash_amount);
                                }
                                ri.description = _atr(ni, "Description").TrimEnd(new char[]{' '});
                            }

                            li[i] = ri;
                        }

                        // Subtotal adjustments follow the same Discount and Surcharge rules as
                        // items.
                        XmlNodeList nl = root.SelectNodes("Subtotal");
                        rcpt_subtotal[] us = new rcpt_subtotal[nl.Count];
                        for (int i = 0; i < us.Length; i++) {
                            XmlNode ni = nl[i];
                            rcpt_subtotal ei = new rcpt_subtotal();

                            ei.description = _atr(ni, "Description");
                            ei.pre_line = _atr(ni, "PreLine");
                            ei.post_line = _atr(ni, "PostLine");

                            string
                                _discount = _atr(ni, "Discount"),
                                _surcharge = _atr(ni, "Surcharge");

                            if (_discount.Length > 0) {
                                if (_discount.IndexOf('%') != -1) {
                                    ei.discount_type = (int)OPOSFiscalPrinterConstants.FPTR_AT_PERCENTAGE_DISCOUNT;
                                    _discount = _discount.TrimEnd(new char[]{'%'});
                                }
                                else {
                                    ei.discount_type = (int)OPOSFiscalPrinterConstants.FPTR_AT_AMOUNT_DISCOUNT;
                                }
                                decimal.TryParse(_discount, NumberStyles.Any, CultureInfo.InvariantCulture, out ei.discount);
                            }
                            if (_surcharge.Length > 0) {
                                if (_surcharge.IndexOf('%') != -1) {
                                    ei.discount_type = (int)OPOSFiscalPrinterConstants.FPTR_AT_PERCENTAGE_SURCHARGE;
                                    _surcharge = _surcharge.TrimEnd(new char[]{'%'});
                                }
                                else {
                                    ei.discount_type = (int)OPOSFiscalPrinterConstants.FPTR_AT_AMOUNT_SURCHARGE;
                                }
                                decimal.TryParse(_surcharge, NumberStyles.Any, CultureInfo.InvariantCulture, out ei.discount);
                            }

                            us[i] = ei;
                        }

                        nl = root.SelectNodes("Payment");
                        rcpt_payment[] up = new rcpt_payment[nl.Count];
                        for (int i = 0; i < up.Length; i++) {
                            XmlNode ni = nl[i];
                            rcpt_payment pi = new rcpt_payment();

                            string
                                _amount     = _atr(ni, "Amount");

                            if (_amount.Length > 0) {
                                decimal.TryParse(_amount, NumberStyles.Any, CultureInfo.InvariantCulture, out pi.amount);
                            }

                            // A payment without Type is sent as type "0".
                            pi.type = _atr(ni, "Type");
                            if (pi.type.Length == 0) {
                                pi.type = "0";
                            }

                            up[i] = pi;
                        }

                        OPOSFiscalPrinterClass
                            fp = prepare_device(root, file, def_device);

                        if (contin != 1) {
                            // In each do-while around an _err call, _err returns true only when
                            // the user chose Retry in the paper-out dialog, which repeats the
                            // call. Success ends the loop, and any other error throws out of
                            // exec_cmd.
                            do { } while (_err(fp.ResetPrinter(), "ResetPrinter", fp, file));

                            // With Continue=2 the command ends after the reset and still writes a
                            // success result.
                            if (contin == 2) {
                                break;
                            }

                            if (Program.allow_direct_io) {
                                // For BA, a ClientID is used as given. Without one, a CompanyID
                                // registers the client from tab-joined company fields, and the ID
                                // the printer returns is reported as ClientID. A client ID is sent
                                // with a "#" prefix and turns a sale into a simple invoice. A
                                // refund also sends its RefundReceipt.
                                if (Program.country == "BA") {
                                    string _idr = _atr(root, "ClientID");
                                    if (_idr.Length == 0) {
                                        string _cidr = _atr(root, "CompanyID");
                                        if (_cidr.Length > 0) {
                                            _idr = direct_io_service(DIO_CMD_SET_CLIENT, string.Format("{0}\t{1}\t{2}\t{3}\t{4}", _cidr, _atr(root, "CompanyName"),
                                                _atr(root, "CompanyHQ"), _atr(root, "CompanyAddress"), _atr(root, "CompanyCity")), file);
                                            hashOut.Add("ClientID", _idr);
                                        }
                                    }
                                    if (_idr.Length > 0) {
                                        direct_io_service(DIO_CMD_SETINV_VATNUM, "#" + _idr, file);
                                        if (rt == (int)OPOSFiscalPrinterConstants.FPTR_RT_SALES) {
                                            rt = (int)OPOSFiscalPrinterConstants.FPTR_RT_SIMPLE_INVOICE;
                                        }
                                    }
                                    if (rt == (int)OPOSFiscalPrinterConstants.FPTR_RT_REFUND) {
                                        direct_io_service(DIO_CMD_REFUND_RCPT, _rfnd_rcpt, file);
                                    }
                                }
                                // For BG, company data or a CustomerDB value turns any non-refund
                                // receipt into a simple invoice. A URN is sent, and with ToRcptNum
                                // the details of the refunded document follow it.
                                if (Program.country == "BG") {
                                    _urn = _atr(root, "URN");
                                    string
                                        _cutc = _atr(root, "CompanyID"),
                                        _cutd = _atr(root, "CustomerDB");
                                    if (_cutc.Length > 0) {
                                        if (rt != (int)OPOSFiscalPrinterConstants.FPTR_RT_REFUND) {
                                            rt = (int)OPOSFiscalPrinterConstants.FPTR_RT_SIMPLE_INVOICE;
                                        }
                                        string _ctyp = _atr(root, "TypeUIC");
                                        direct_io_service(DIO_CMD_SETINV_ID, _cutc, file);
                                        direct_io_service(DIO_CMD_SETINV_UIC_TYPE, _ctyp, file);
                                        direct_io_service(DIO_CMD_SETINV_COMPANY, _atr(root, "CompanyName"), file);
                                        direct_io_service(DIO_CMD_SETINV_ADDRESS, _atr(root, "CompanyAddress"), file);
                                        direct_io_service(DIO_CMD_SETINV_PERSON, _atr(root, "CompanyPerson"), file);
                                        direct_io_service(DIO_CMD_SETINV_VATNUM, _atr(root, "CompanyVAT"), file);
                                    }
                                    if (_cutd.Length > 0) {
                                        if (rt != (int)OPOSFiscalPrinterConstants.FPTR_RT_REFUND) {
                                            rt = (int)OPOSFiscalPrinterConstants.FPTR_RT_SIMPLE_INVOICE;
                                        }
                                        direct_io_service(DIO_CMD_CUSTOMER_NUM, _cutd, file);
                                    }
                                    if (_urn.Length > 0) {
                                        string _rfd_num = _atr(root, "ToRcptNum");
                                        direct_io_service(DIO_CMD_SET_URN, _urn, file);

                                        if (_rfd_num.Length > 0) {
                                            direct_io_service(DIO_CMD_REFUND_RCPT_NUM, _rfd_num, file);
                                            string _rfd_dat = _atr(root, "ToRcptDate");
                                            if (_rfd_dat.Length == 0) {
                                                _rfd_dat = _atr(root, "ToInvoiceDate");
                                            }
                                            // A date whose fifth character is "-", as in
                                            // "yyyy-MM-ddTHH:mm:ss", is parsed and sent as
                                            // "dd-MM-yy HH:mm:ss". Anything else longer than 4
                                            // characters is sent as written.
                                            if (_rfd_dat.Length > 4) {
                                                DateTime _dt1;
                                                if (_rfd_dat[4] == '-' && DateTime.TryParse(_rfd_dat, out _dt1)) {
                                                    _rfd_dat = string.Format("{0:dd-MM-yy HH:mm:ss}", _dt1);
                                                }
                                                direct_io_service(DIO_CMD_REFUND_DOC_DATE, _rfd_dat, file);
                                            }
                                            string _rfn = _atr(root, "ToInvoiceNum");
                                            if (_rfn.Trim().Length > 0) {
                                                // Invoice numbers are padded to ten digits, so "123"
                                                // is sent as "0000000123".
                                                direct_io_service(DIO_CMD_REFUND_INV_NUM, _rfn.PadLeft(10, '0'), file);
                                            }
                                            direct_io_service(DIO_CMD_REFUND_FM_NUM, _atr(root, "ToFMNum"), file);
                                            direct_io_service(DIO_CMD_REFUND_REASON, _atr(root, "RefundReason"), file);
                                        }
                                    }
                                }
                            }

                            // The receipt type must be set before BeginFiscalReceipt.
                            fp.FiscalReceiptType = rt;
                            do { }
                            while (_err(fp.BeginFiscalReceipt(true), "BeginFiscalReceipt", fp, file));
                        }
                        for (int i = 0; i < li.Length; i++) {
                            if (li[i].pre_line.Length > 0) {
                                // PreLine and PostLine are set just before the call they belong
                                // to.
                                fp.PreLine = li[i].pre_line;
                            }
                            if (li[i].post_line.Length > 0) {
                                fp.PostLine = li[i].post_line;
                            }

                            if (_casho) {

                                if (Program.allow_direct_io && li[i].description != null && li[i].description.Length > 0) {
                                    direct_io_service(DIO_CMD_SET_CASHOUT_NOTE, li[i].description, file);
                                }


                                do { }
                                while (_err(fp.PrintRecCash(li[i].cash_amount), "PrintRecCash", fp, file));
                            }
                            else {
                                // BA sends the department separately before each item whose
                                // department is zero or more.
                                if (Program.allow_direct_io && li[i].department >= 0 && Program.country == "BA") {
                                    direct_io_service(DIO_CMD_SET_DEPARTMENT, li[i].department.ToString(), file);
                                }

                                // The printer's CapOrderAdjustmentFirst decides whether an item's
                                // discount or surcharge is printed before or after the item. A
                                // negative quantity uses the void variants.
                                if (fp.CapOrderAdjustmentFirst && li[i].discount != 0 && li[i].discount_type != -1) {
                                    if (li[i].quantity < 0) {
                                        do { } while (_err(fp.PrintRecItemAdjustmentVoid(li[i].discount_type, li[i].description, li[i].discount, li[i].vat_info), "PrintRecItemAdjustmentVoid", fp, file));
                                    }
                                    else {
                                        do { } while (_err(fp.PrintRecItemAdjustment(li[i].discount_type, li[i].description, li[i].discount, li[i].vat_info), "PrintRecItemAdjustment", fp, file));
                                    }
                                }
                                string _desc2 = li[i].description;
                                // The description is cut to Program.item_name_limit and trailing
                                // spaces are trimmed. For one service object version, a space at
                                // position 19 of a description longer than 20 characters becomes
                                // "_".
                                if (_desc2.Length > Program.item_name_limit) {
                                    _desc2 = _desc2.Substring(0, Program.item_name_limit).TrimEnd(new char[]{' '});
                                }
                                if (_desc2.Length > 20 && fp.ServiceObjectVersion == 1012224 && _desc2[19] == ' ') {
                                    _desc2 = _desc2.Substring(0, 19) + '_' + _desc2.Substring(20);
                                }
                                // Quantity is sent in thousandths after rounding to three decimals
                                // away from zero, so 1.2345 becomes 1.235 and then 1235. Negative
                                // quantities print as voids with the positive count.
                                if (li[i].quantity < 0) {
                                    do { } while (_err(fp.PrintRecItemVoid(_desc2, 0, (int)(decimal.Round(-li[i].quantity, 3, MidpointRounding.AwayFromZero) * 1000), li[i].vat_info, li[i].price, li[i].unit_name), "PrintRecItemVoid", fp, file));
                                }
                                else {
                                    do { } while (_err(fp.PrintRecItem(_desc2, 0, (int)(decimal.Round(li[i].quantity, 3, MidpointRounding.AwayFromZero) * 1000), li[i].vat_info, li[i].price, li[i].unit_name), "PrintRecItem", fp, file));
                                }
                                if (!fp.CapOrderAdjustmentFirst && li[i].discount != 0 && li[i].discount_type != -1) {
                                    if (li[i].quantity < 0) {
                                        do { } while (_err(fp.PrintRecItemAdjustmentVoid(li[i].discount_type, li[i].description, li[i].discount, li[i].vat_info), "PrintRecItemAdjustmentVoid", fp, file));
                                    }
                                    else {
                                        do { } while (_err(fp.PrintRecItemAdjustment(li[i].discount_type, li[i].description, li[i].discount, li[i].vat_info), "PrintRecItemAdjustment", fp, file));
                                    }
                                }

                                if (Program.allow_direct_io) {
                                    if (li[i].display_line_1.Length > 0) {
                                        // Display lines are fixed to 20 characters by
                                        // Program.fix_len and sent with a one-character prefix per
                                        // line.
                                        direct_io_str("%" + Program.fix_len(li[i].display_line_1, 20, ' '), file);
                                    }
                                    if (li[i].display_line_2.Length > 0) {
                                        direct_io_str("&" + Program.fix_len(li[i].display_line_2, 20, ' '), file);
                                    }
                                }

                                // Keeps the UI responsive between items. busy_processing keeps
                                // events arriving now from starting another command.
                                Application.DoEvents();
                            }
                        }
                        for (int i = 0; i < us.Length; i++) {
                            if (us[i].pre_line.Length > 0) {
                                fp.PreLine = us[i].pre_line;
                            }
                            if (us[i].post_line.Length > 0) {
                                fp.PostLine = us[i].post_line;
                            }

                            do { } while (_err(fp.PrintRecSubtotalAdjustment(us[i].discount_type, us[i].description, us[i].discount), "PrintRecSubtotalAdjustment", fp, file));
                        }
                        if (!_casho) {
                            decimal
                                _total = 0,
                                _paid = 0;
                            string _tmp = null;

                            // The printer's current total, parsed with the invariant culture,
                            // drives the payment capping below.
                            do { } while (_err(fp.GetData((int)OPOSFiscalPrinterConstants.FPTR_GD_CURRENT_TOTAL, ref _opt_args, ref _tmp), "GetData(FPTR_GD_CURRENT_TOTAL)", fp, file));
                            Decimal.TryParse(_tmp, NumberStyles.Any, CultureInfo.InvariantCulture, out _total);

                            // Predefined payment names are split on commas and semicolons, so "a,
                            // b;c" gives a, b and c.
                            string[] _pmnt_names = fp.PredefinedPaymentLines.Replace(", ", ",").Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

                            for (int i = 0; i < up.Length; i++) {
                                decimal _amt = up[i].amount;
                                // An amount of -1 pays the full total. An amount above what is
                                // still due is capped to the remainder unless its type is "0" or
                                // the first predefined name, which may overpay. Payments print
                                // only while something is due or nothing is paid yet. For example,
                                // with a total of 10 a type "2" payment of 15 becomes 10, and a
                                // later payment is skipped.
                                if (_amt == -1) {
                                    _amt = _total;
                                }
                                if (_amt > (_total - _paid) && up[i].type != "0") {
                                    if (_pmnt_names.Length == 0 || up[i].type != _pmnt_names[0]) {
                                        _amt = _total - _paid;
                                    }
                                }
                                if (_amt > 0) {
                                    if (_total > _paid || _paid == 0) {
                                        do { } while (_err(fp.PrintRecTotal(0, _amt, up[i].type), "PrintRecTotal", fp, file));
                                        _paid = _paid + _amt;
                                    }
                                }
                            }

                            // If the printer is not yet closing the receipt, the remainder is paid
                            // with type "0". Refunds outside BG send 0 instead.
                            if (fp.PrinterState != (int)OPOSFiscalPrinterConstants.FPTR_PS_FISCAL_RECEIPT_ENDING) {
                                decimal remainder = _total - _paid;

                                if(rt == (int)OPOSFiscalPrinterConstants.FPTR_RT_REFUND && Program.country != "BG") {
                                    remainder = 0;
                                }

                                do { } while (_err(fp.PrintRecTotal(0, remainder, "0"), "PrintRecTotal", fp, file));
                            }

                            // The reported Total is rounded to two decimals and written in the
                            // invariant culture.
                            _total = Decimal.Round(_total, 2);

                            hashOut.Add("Total", _total.ToString(CultureInfo.InvariantCulture));
                        }

                        // Each AdditionalLine prints as free text, from its Message attribute or
                        // otherwise its inner text.
                        XmlNodeList nal = root.SelectNodes("AdditionalLine");
                        foreach (XmlNode nd in nal) {
                            object _amsg;
                            if (nd.Attributes["Message"] != null) {
                                _amsg = _atr(nd, "Message");
                            }
                            else {
                                _amsg = nd.InnerText;
                            }
                            if (_amsg != null) {
                                fp.MessageType = (int)OPOSFiscalPrinterConstants.FPTR_MT_FREE_TEXT;
                                do { } while (_err(fp.PrintRecMessage(_amsg.ToString()), "PrintRecMessage", fp, file));
                            }
                        }

                        do { } while (_err(fp.EndFiscalReceipt(true), "EndFiscalReceipt", fp, file));

                        Application.DoEvents();

                        if (Program.allow_direct_io) {
                            // The wait allows 1000 ms per line plus 10000, at least 30000, sent as
                            // six digits only with deferred printing. For example, 3 lines give
                            // 30000 as "030000" and 40 lines give "050000". Without deferred
                            // printing it is "15000".
                            int _timeout = li.Length * 1000 + 10000;
                            if(_timeout < 30000) {
                                _timeout = 30000;
                            }
                            direct_io_service(DIO_CMD_WAIT_BUSY, Program.deferred_print ? _timeout.ToString("000000") : "15000", file);
                        }

                        // Cash documents, and any document without direct IO, end here without
                        // reading back receipt data.
                        if (_casho || !Program.allow_direct_io) {
                            break;
                        }

                        // The reply is split on ";". A refund reports the second field as
                        // ReceiptNumber and other documents report the first.
                        string _rn = direct_io_str("q", file);
                        string[] _fl = _rn.Split(';');

                        if (rt == (int)OPOSFiscalPrinterConstants.FPTR_RT_REFUND) {
                            if (_fl.Length > 1 && _fl[1].Length > 0) {
                                hashOut.Add("ReceiptNumber", _fl[1]);
                            }
                        }
                        else if (_fl.Length > 0 && _fl[0].Length > 0) {
                            hashOut.Add("ReceiptNumber", _fl[0]);
                        }

                        // Change is taken from characters 56 to 66 of the reply, trimmed, and only
                        // when the reply is longer than 67 characters.
                        string ch = direct_io_str("r", file);
                        if (ch.Length > 67) {
                            hashOut.Add("Change", ch.Substring(56, 11).Trim());
                        }

                        // For BG invoices the invoice number is the reply's first field minus one,
                        // padded to ten digits, so "0000000124;..." gives "0000000123".
                        if (Program.country == "BG" && rt == (int)OPOSFiscalPrinterConstants.FPTR_RT_SIMPLE_INVOICE) {
                            if (_urn.Length > 0) {
                                hashOut.Add("URN", _urn);
                            }
                            string irn = direct_io_str("p", file);
                            if (irn.Length > 0) {
                                string[] srn = irn.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
                                long lrn;
                                if (srn.Length >= 2 && Int64.TryParse(srn[0], out lrn)) {
                                    hashOut.Add("InvoiceNumber", string.Format("{0:0000000000}", lrn - 1));
                                }
                            }
                        }

                        break;
                    }

                // Non-fiscal printing resets and opens a document the same way receipts do,
                // honouring Continue. Each Print element sends its Data attribute, or else its
                // inner text, to the receipt station or to the Station named by an enum member
                // name.
                case "nonfiscal": {
                        OPOSFiscalPrinterClass
                            fp = prepare_device(root, file, def_device);

                        if (contin != 1) {
                            do { } while (_err(fp.ResetPrinter(), "ResetPrinter", fp, file));

                            if (contin == 2) {
                                break;
                            }

                            do { } while (_err(fp.BeginNonFiscal(), "BeginNonFiscal", fp, file));
                        }

                        XmlNodeList nl = root.SelectNodes("Print");
                        foreach (XmlNode nd in nl) {
                            int _printer = (int)OPOSFiscalPrinterConstants.FPTR_S_RECEIPT;
                            object _amsg;
                            if (nd.Attributes["Data"] != null) {
                                _amsg = _atr(nd, "Data");
                            }
                            else {
                                _amsg = nd.InnerText;
                            }
                            string _printer_text = _atr(nd, "Station");
                            if (_printer_text.Length > 0) {
                                _printer = (int)System.Enum.Parse(typeof(OPOSFiscalPrinterConstants), _printer_text, true);
                            }
                            if (_amsg != null) {
                                do { } while (_err(fp.PrintNormal(_printer, _amsg.ToString()), "PrintNormal", fp, file));
                            }
                        }

                        do { } while (_err(fp.EndNonFiscal(), "EndNonFiscal", fp, file));

                        if (!Program.allow_direct_io) {
                            break;
                        }
                        // The wait is 30000 with deferred printing and 10000 otherwise.
                        direct_io_service(DIO_CMD_WAIT_BUSY, Program.deferred_print ? "30000" : "10000", file);

                        break;
                    }

                // Line display needs direct IO. Without it the command is rejected as invalid.
                case "linedisplay": {
                        string _line1 = _atr(root, "Line1");
                        string _line2 = _atr(root, "Line2");

                        if (Program.allow_direct_io) {
                            prepare_device(root, file, def_device);

                            if (_line1.Length > 0) {
                                direct_io_str("%" + Program.fix_len(_line1, 20, ' '), file);
                            }
                            if (_line2.Length > 0) {
                                direct_io_str("&" + Program.fix_len(_line2, 20, ' '), file);
                            }
                            break;
                        }
                        create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                        return;
                    }

                // Supported only for BG. With both Start and End, the range is sent as two
                // ten-digit numbers, so 5 and 100 give "P0000000005;0000000100", and non-numeric
                // input throws. Otherwise the current range is read back and reported as Start and
                // End.
                case "invoicerange": {
                        if (Program.country == "BG") {
                            string _start = _atr(root, "Start");
                            string _end = _atr(root, "End");

                            prepare_device(root, file, def_device);

                            if (_start.Length > 0 && _end.Length > 0) {
                                direct_io_str(string.Format("P{0:0000000000};{1:0000000000}", Int32.Parse(_start, CultureInfo.InvariantCulture), Int32.Parse(_end, CultureInfo.InvariantCulture)), file);
                            }
                            else {
                                string
                                    _res = direct_io_str("p", file);
                                string[] 
                                    _arr = _res.Split(new char[]{ ';' }, StringSplitOptions.RemoveEmptyEntries);

                                if (_arr.Length > 0) {
                                    hashOut.Add("Start", _arr[0]);
                                }
                                if (_arr.Length > 1) {
                                    hashOut.Add("End", _arr[1]);
                                }
                            }
                            break;
                        }
                        create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                        return;
                    }

                // Without DirectIO elements the command succeeds without touching the printer.
                // Each element whose Command and Data both parse as integers is executed and its
                // returned Data and Object are recorded. A missing ID defaults to the element's
                // 1-based position, and skipped elements still count, so a second element without
                // ID gets "2".
                case "directio":
                    {
                        XmlNodeList nl = root.SelectNodes("DirectIO");
                        if (nl.Count <= 0) {
                            break;
                        }

                        OPOSFiscalPrinterClass
                            fp = prepare_device(root, file, def_device);

                        if (contin != 1){
                            do { } while (_err(fp.ResetPrinter(), "ResetPrinter", fp, file));
                        }

                        int _ires = 1;
                        foreach (XmlNode ni in nl) {
                            string
                                _c = _atr(ni, "Command"),
                                _d = _atr(ni, "Data"),
                                _o = _atr(ni, "Object"),
                                _r = _atr(ni, "ID");

                            if (_r.Length == 0) {
                                _r = _ires.ToString();
                            }

                            int
                                _cc, _cd;

                            if (int.TryParse(_c, out _cc) && int.TryParse(_d, out _cd)) {
                                direct_io(_cc, ref _cd, ref _o, file);

                                resData.Add(_cd.ToString(CultureInfo.InvariantCulture));
                                resObj.Add(_o);
                                resID.Add(_r);
                            }

                            _ires += 1;
                        }
                        break;
                    }
                // Reports always reset first, ignoring Continue. Date reports take 12-character
                // values as written and otherwise parse them and send "ddMMyyyyHHmm". Types that
                // need direct IO are rejected without it. A Type longer than 8 characters starting
                // with "Operator" has "Operator" replaced by "}", so "Operator12" sends "}12".
                case "report": {
                        string
                            _n1 = _atr(root, "Start"),
                            _n2 = _atr(root, "End");

                        OPOSFiscalPrinterClass
                            fp = prepare_device(root, file, def_device);

                        do { } while (_err(fp.ResetPrinter(), "ResetPrinter", fp, file));

                        switch (type) {
                            case "DailyX":
                                do { } while (_err(fp.PrintXReport(), "PrintXReport", fp, file));
                                break;
                            case "DailyZ":
                                do { } while (_err(fp.PrintZReport(), "PrintZReport", fp, file));
                                break;
                            case "Date": {
                                    do { } while (_err(fp.PrintReport((int)OPOSFiscalPrinterConstants.FPTR_RT_DATE, _n1.Length == 12 ? _n1 : DateTime.Parse(_n1).ToString("ddMMyyyyHHmm"), _n2.Length == 12 ? _n2 : DateTime.Parse(_n2).ToString("ddMMyyyyHHmm")), "PrintReport(FPTR_RT_DATE)", fp, file));
                                    break;
                                }
                            case "Block":
                                do { } while (_err(fp.PrintReport((int)OPOSFiscalPrinterConstants.FPTR_RT_ORDINAL, _n1, _n2), "PrintReport(FPTR_RT_ORDINAL)", fp, file));
                                break;
                            case "BlockDetailed":
                                if (Program.allow_direct_io) {
                                    // Block numbers are padded to four digits.
                                    direct_io_str(string.Format("x{0};{1}", _n1.PadLeft(4, '0'), _n2.PadLeft(4, '0')), file);
                                    break;
                                }
                                create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                                return;
                            case "DepartmentX":
                                if (Program.allow_direct_io) {
                                    direct_io_str("vX", file);
                                    break;
                                }
                                create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                                return;
                            case "DepartmentZ":
                                if (Program.allow_direct_io) {
                                    direct_io_str("vZ", file);
                                    break;
                                }
                                create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                                return;
                            case "ItemX":
                                if (Program.allow_direct_io) {
                                    direct_io_str("~X", file);
                                    break;
                                }
                                create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                                return;
                            case "ItemZ":
                                if (Program.allow_direct_io) {
                                    direct_io_str("~Z", file);
                                    break;
                                }
                                create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                                return;
                            default:
                                if (type.Length > 8 && type.Substring(0, 8) == "Operator" && Program.allow_direct_io) {
                                    direct_io_str(type.Replace("Operator", "}"), file);
                                    break;
                                }
                                create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                                return;
                        }
                        break;
                    }

                // With a Type and direct IO, a duplicate is requested as ":" plus the document
                // padded to seven digits and the type, with an optional date as "dd-MM-yy HH:mm".
                // So Document 42 with Type 1 sends ":0000042;1". Otherwise the printer's standard
                // duplicate receipt is printed.
                case "printduplicate": {
                        string
                            _dn = _atr(root, "Document"),
                            _dt = _atr(root, "DateTime");

                        OPOSFiscalPrinterClass
                            fp = prepare_device(root, file, def_device);

                        if (type.Length > 0 && Program.allow_direct_io) {
                            string
                                _tmp = string.Format(":{0};{1}", _dn.PadLeft(7, '0'), type);
                            if (_dt.Length > 0) {
                                _tmp = _tmp + ";" + DateTime.Parse(_dt).ToString("dd-MM-yy HH:mm");
                            }
                            direct_io_str(_tmp, file);
                            break;
                        }

                        do { } while (_err(fp.PrintDuplicateReceipt(), "PrintDuplicateReceipt", fp, file));
                        break;
                    }

                // Entries with a positive integer ID are set one by one without retry. The table
                // is committed only if at least one entry was set, and without entries the printer
                // is never touched.
                case "setvattable": {
                        XmlNodeList nl = root.SelectNodes("VatEntry");
                        if (nl.Count <= 0) {
                            break;
                        }

                        OPOSFiscalPrinterClass
                            fp = prepare_device(root, file, def_device);

                        bool _chg = false;

                        foreach (XmlNode _vi in nl) {
                            int _vid = 0;
                            if (Int32.TryParse(_atr(_vi, "ID"), out _vid) && _vid > 0) {
                                _err(fp.SetVatValue(_vid, _atr(_vi, "Value")), "SetVatValue", fp, file);
                                _chg = true;
                            }
                        }
                        if (!_chg) {
                            break;
                        }
                        _err(fp.SetVatTable(), "SetVatTable", fp, file);
                        break;
                    }

                // Needs direct IO and a numeric Type: 0 reads everything, 1 a date range and 2 a
                // number range. Dates of six characters are sent as written, others parsed to
                // "ddMMyy", and numbers are padded to seven digits. Other numbers keep "*". The
                // target File follows ">". For example, Type 2 with Start 15, End 20 and File
                // ej.txt sends "J0;N;0000015;0000020>ej.txt".
                case "readej": {
                        if (Program.allow_direct_io) {
                            string
                                 _s1 = _atr(root, "Start"),
                                 _s2 = _atr(root, "End");

                            prepare_device(root, file, def_device);

                            int
                                rptype = 1;
                            string
                                _file = _atr(root, "File");

                            if (Int32.TryParse(type, out rptype)) {
                                const string __cmds = "J0;*",
                                             __dates = "J0;D;{0};{1}",
                                             __ordinal = "J0;N;{0};{1}";

                                string cmds = "*";
                                switch (rptype) {
                                    case 0: cmds = __cmds; break;
                                    case 1: cmds = string.Format(__dates, _s1.Length == 6 ? _s1 : DateTime.Parse(_s1).ToString("ddMMyy"), _s2.Length == 6 ? _s2 : DateTime.Parse(_s2).ToString("ddMMyy")); break;
                                    case 2: cmds = string.Format(__ordinal, _s1.PadLeft(7, '0'), _s2.PadLeft(7, '0')); break;
                                }
                                cmds += ">" + _file;
                                // cmd is concatenated by '>' (to read all)
                                Program.direct_io_sys(270, cmds, Program.msg("read_ej"), file);
                                break;
                            }
                        }
                        create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                        return;
                    }
                // The command number is 260 for items or 264 for clients, plus the low two bits of
                // Type, so items with Type 3 use 263. A Type above 1 uses the upload message. A
                // File is sent with a "+" prefix, otherwise nothing.
                case "syncitems":
                case "syncclients":
                    {
                        if (Program.allow_direct_io) {

                            prepare_device(root, file, def_device);

                            int
                                _tdc = 1;
                            string
                                _file = _atr(root, "File");

                            if (Int32.TryParse(type, out _tdc)) {
                                if (cmd == "syncitems") {
                                    Program.direct_io_sys(260 + (_tdc & 3), _file.Length > 0 ? "+" + _file : "", Program.msg(_tdc > 1 ? "upload_items" : "download_items"), file);
                                }
                                else{
                                    Program.direct_io_sys(264 + (_tdc & 3), _file.Length > 0 ? "+" + _file : "", Program.msg(_tdc > 1 ? "upload_clients" : "download_clients"), file);
                                }
                                break;
                            }
                        }
                        create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                        return;
                    }
                default:
                    create_res_file(file, Program.msg("err_bad_xml", Program.lang, "Invalid command file."));
                    return;
            }

            // Every branch that breaks ends here: the log uses Description, or Command plus Type,
            // and the success result is written.
            string _desc = _atr(root, "Description");
            if (_desc.Length == 0) {
                _desc = _atr(root, "Command");
                if (type.Length > 0) {
                    _desc = _desc + " " + type;
                }
            }
            add_log(_desc, file, err_device, false);
            create_res_file(file);
        }

        /// <summary>
        /// Runs DirectIO function 9 with the given command number and returns the data the printer
        /// wrote back.
        /// </summary>
        private static string direct_io_service(int cmd, string data, string file) {
            direct_io(9, ref cmd, ref data, file);
            return data;
        }

        /// <summary>
        /// Runs DirectIO function 1 with the string as both input and output and returns the reply.
        /// </summary>
        private static string direct_io_str(string data, string file) {
            string rd = data;
            int rc = 0;
            direct_io(1, ref rc, ref rd, file);
            return rd;
        }

        /// <summary>
        /// DirectIO overwrites its ref arguments, so the values are saved first and restored before
        /// each Retry to resend the same request. OPOS_E_FAILURE with text in data writes that text
        /// as the failure result, with two English phrases translated when the language is Bosnian.
        /// Other codes go through _err, where true means Retry.
        /// </summary>
        public static void direct_io(int function, ref int cmd, ref string data, string file) {
            int _cmd = cmd;
            string _data = data;

            int rc;

            while (true) {
                rc = Program.opos_fp.DirectIO(function, ref cmd, ref data);
                if (rc == (int)OPOS_Constants.OPOS_E_FAILURE && data.Length > 0) {
                    create_res_file(file, rc, "OPOS_E_FAILURE", Program.is_lang_bosnian? data
                        .Replace("User break at line ", "Korisnički prekid na liniji ")
                        .Replace("User break", "Korisnički prekid"): data);
                    return;
                }
                if (_err(rc, "DirectIO", Program.opos_fp, file)) {
                }
                else {
                    break;
                }
                cmd = _cmd;
                data = _data;
            }
        }

        /// <summary>
        /// Returns true only when the user asks to retry. Any other failure writes a failure
        /// result, which throws. On success, when scanning is off, it closes the printer so
        /// commands run outside scanning do not leave it open, and it restarts the idle countdown.
        /// </summary>
        private static bool _err(int err_code, string fn, OPOSFiscalPrinterClass fp, string file) {
            if (err_code != (int)OPOS_Constants.OPOS_SUCCESS) {
                if (fn == "Open" && fp.OpenResult != (int)OPOS_Constants.OPOS_SUCCESS) {
                    string
                    _s = ((OPOS_Constants)fp.OpenResult).ToString();
                    create_res_file(file, err_code, _s, opos_err_text(_s, fn));
                    return false;
                }

                // Extended errors are described by ResultCodeExtended. Timeouts keep
                // OPOS_E_TIMEOUT as their code.
                if (err_code == (int)OPOS_Constants.OPOS_E_EXTENDED || err_code == (int)OPOS_Constants.OPOS_E_TIMEOUT) {
                    string
                        _res2 = ((OPOSFiscalPrinterConstants)fp.ResultCodeExtended).ToString();

                    int _res = fp.ResultCodeExtended;

                    if (err_code == (int)OPOS_Constants.OPOS_E_TIMEOUT) {
                        _res = (int)OPOS_Constants.OPOS_E_TIMEOUT;
                        _res2 = ((_opos_err)err_code).ToString();
                    }

                    // The paper-out dialog is offered for timeouts, except during ClaimDevice, and
                    // for cover open, empty journal, receipt or slip paper and missing devices.
                    // Any other extended code fails at once.
                    bool _ask = false;
                    switch (_res) {
                        case (int)OPOS_Constants.OPOS_E_TIMEOUT:
                            _ask = fn != "ClaimDevice";
                            break;
                        case (int)OPOSFiscalPrinterConstants.OPOS_EFPTR_COVER_OPEN:
                        case (int)OPOSFiscalPrinterConstants.OPOS_EFPTR_JRN_EMPTY:
                        case (int)OPOSFiscalPrinterConstants.OPOS_EFPTR_REC_EMPTY:
                        case (int)OPOSFiscalPrinterConstants.OPOS_EFPTR_SLP_EMPTY:
                        case (int)OPOSFiscalPrinterConstants.OPOS_EFPTR_MISSING_DEVICES:
                            _ask = true;
                            break;
                    }
                    if (_ask) {
                        using (FormPaperOut fpo = new FormPaperOut()) {

                            if (Program.main_form != null) {
                                // Owning the dialog from the main form keeps it above that window.
                                Program.main_form.AddOwnedForm(fpo);
                            }

                            // The dialog shows the device name and the translated reason, falling
                            // back to the code name.
                            fpo.textBoxError.Text = string.Format("{0} --- {1}", fp.DeviceName, Program.msg(_res2, Program.lang, _res2));
                            if (fpo.ShowDialog() == DialogResult.Retry) {
                                Application.DoEvents();
                                return true;
                            }
                        }
                    }
                    create_res_file(file, _res, _res2, opos_err_text(_res2, fn));
                    return false;
                }
                else {
                    // Plain OPOS errors are named through _opos_err and written as a failure
                    // result, which throws.
                    string _s = ((_opos_err)err_code).ToString();
                    create_res_file(file, err_code, _s, opos_err_text(_s, fn));
                    return false;
                }
            }
            if (Program.main_form != null && !Program.main_form.scanning) {
                fp.Close();
            }

            Program.auto_close_opos = Program.auto_close_init;
            return false;
        }

    }
}
