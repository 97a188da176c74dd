using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using POS.Devices;

namespace FP_Server {
    static class Program {
        /// <summary>
        /// Posted by a second start to the running window, which then restores itself (WM_APP + 1).
        /// </summary>
        public const int _UM_RESTORE_WINDOW = 0x8001;
        private const string title = "Normevio FP Server";

        private static readonly string exe_dir = AppDomain.CurrentDomain.BaseDirectory;

        //----------------------- Settings ---------------------------

        public static string lang = "en";
        /// <summary>
        /// The keys of the three path rows, in order: log file, success archive, error archive.
        /// </summary>
        public static readonly string[] paths = { "path_log", "path_success", "path_error" };
        public static string save_state_file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Normevio", "FP_Server", "FP_Server.xml");
        public static string log_file = "", bak_success = "", bak_error = "";
        public static int log_limit = 1000;
        public static int systray_timeout = 5000;
        /// <summary>
        /// The result file's extension, the same that fp_exec gives its output.
        /// </summary>
        public static string res_file_ext = "out";
        public static string fp_exec_log = Path.Combine(exe_dir, "fp_exec.log");
        /// <summary>
        /// The test-mode device: no printer, the user picks the result.
        /// </summary>
        public const string test_mode = "***";
        public const string default_device_name = "NormevioFP";
        public static bool support_opos = opos_installed();
        public static bool support_fp_exec = File.Exists(Path.Combine(exe_dir, "fp_exec.exe"));
        public static bool use_opos = true;
        public static bool run_systray = false;
        public static bool allow_direct_io = true;

        //----------------------- State ---------------------------

        /// <summary>
        /// "XX" until the country is read from the printer.
        /// </summary>
        public static string country = "XX";
        public static OPOSFiscalPrinterClass opos_fp = null;
        public static string open_device_name = "", current_operator = "";
        /// <summary>
        /// Timer ticks left before the idle printer is closed, and the count each use restarts.
        /// </summary>
        public static int auto_close_opos = 0, auto_close_init = 30;
        public static bool deferred_print = false;
        public static int item_name_limit = 32;
        public static cb_list err_test = null;
        public static int exit_code = 0;
        public static FormMain main_form = null;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string class_name, string window_name);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// One instance only: a second start asks the running window to restore itself and exits.
        /// </summary>
        [STAThread]
        static int Main(string[] args) {
            bool first;
            using (Mutex single = new Mutex(true, "Normevio_FP_Server", out first)) {
                if (!first) {
                    IntPtr hwnd = FindWindow(null, title);
                    if (hwnd != IntPtr.Zero) {
                        PostMessage(hwnd, _UM_RESTORE_WINDOW, IntPtr.Zero, IntPtr.Zero);
                    }
                    return 0;
                }
                run_systray = Array.Exists(args, a => a.ToLower() == "-systray");
                object saved = ReadRegistry("CSOFTWARE\\Normevio\\FP_Server", "Language");
                if (saved != null) {
                    lang = saved.ToString();
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                main_form = new FormMain();
                Application.Run(main_form);
                return exit_code;
            }
        }

        private static bool opos_installed() {
            using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\OLEforRetail\\ServiceOPOS\\FiscalPrinter")) {
                return rkey != null;
            }
        }

        //----------------------- Registry ---------------------------

        /// <summary>
        /// The first character of the path selects the hive: 'C' current user, 'L' local machine,
        /// 'R' classes root.
        /// </summary>
        private static RegistryKey hive(string path) {
            switch (path[0]) {
                case 'C': return Registry.CurrentUser;
                case 'L': return Registry.LocalMachine;
                case 'R': return Registry.ClassesRoot;
            }
            return null;
        }

        /// <summary>
        /// Null for a missing key or value and for any failure.
        /// </summary>
        public static object ReadRegistry(string path, string value) {
            try {
                using (RegistryKey rkey = hive(path).OpenSubKey(path.Substring(1))) {
                    if (rkey != null) {
                        return rkey.GetValue(value);
                    }
                }
            }
            catch { }
            return null;
        }

        public static void WriteRegistry(string path, string value_name, object value, RegistryValueKind kind) {
            using (RegistryKey rkey = hive(path).CreateSubKey(path.Substring(1))) {
                rkey.SetValue(value_name, value, kind);
            }
        }

        //----------------------- Translations ---------------------------

        /// <summary>
        /// The language file beside the exe, in INI form: a section per key with an entry per
        /// language, and [language] with the list and the names of the languages.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> texts = read_ini(Path.Combine(exe_dir, "FP_Server.lng"));
        private static readonly ConditionalWeakTable<object, string> keys = new ConditionalWeakTable<object, string>();

        public static bool is_lang_bosnian {
            get { return lang == "bs"; }
        }

        private static Dictionary<string, Dictionary<string, string>> read_ini(string ini_file) {
            Dictionary<string, Dictionary<string, string>> ini = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> section = null;
            if (File.Exists(ini_file)) {
                foreach (string raw in File.ReadAllLines(ini_file, Encoding.UTF8)) {
                    string line = raw.Trim();
                    int i = line.IndexOf('=');
                    if (line.StartsWith("[") && line.EndsWith("]")) {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        ini[line.Substring(1, line.Length - 2)] = section;
                    }
                    else if (section != null && i > 0 && !line.StartsWith(";")) {
                        section[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                    }
                }
            }
            return ini;
        }

        public static string[] SectionNames(string ini_file) {
            return new List<string>(read_ini(ini_file).Keys).ToArray();
        }

        public static string msg(string key, string language, string default_text) {
            Dictionary<string, string> section;
            string text;
            if (texts.TryGetValue(key, out section) && section.TryGetValue(language, out text)) {
                return text;
            }
            return default_text;
        }

        /// <summary>
        /// The text for the current language, or "".
        /// </summary>
        public static string msg(string key) {
            return msg(key, lang, "");
        }

        public static string ErrorText(string key, string arg) {
            return string.Format(msg(key, lang, msg(key, "en", key + ": {0}")), arg);
        }

        /// <summary>
        /// The first text an item is translated from is its key and is remembered; the language
        /// "_restore" puts the key back. A key without a translation stays as it is.
        /// </summary>
        private static string translate(object item, string text) {
            string key = keys.GetValue(item, i => text);
            return lang == "_restore" ? key : msg(key, lang, key);
        }

        /// <summary>
        /// Each control, column header, tab page and tool-strip item of the form.
        /// </summary>
        public static void TranslateForm(Control control) {
            if (control.Text.Length > 0 && !(control is TextBoxBase)) {
                control.Text = translate(control, control.Text);
            }
            DataGridView dg = control as DataGridView;
            if (dg != null) {
                foreach (DataGridViewColumn col in dg.Columns) {
                    if (col.HeaderText.Length > 0) {
                        col.HeaderText = translate(col, col.HeaderText);
                    }
                }
            }
            ToolStrip ts = control as ToolStrip;
            if (ts != null) {
                TranslateToolStrip(ts);
            }
            foreach (Control c in control.Controls) {
                TranslateForm(c);
            }
        }

        public static void TranslateToolStrip(ToolStrip strip) {
            TranslateDropDownButton(strip.Items);
        }

        public static void TranslateDropDownButton(ToolStripItemCollection items) {
            foreach (ToolStripItem item in items) {
                if (item.Text.Length > 0) {
                    item.Text = translate(item, item.Text);
                }
                ToolStripDropDownItem dd = item as ToolStripDropDownItem;
                if (dd != null) {
                    TranslateDropDownButton(dd.DropDownItems);
                }
            }
        }

        //----------------------- Messages and helpers ---------------------------

        public static void err(Exception ex) {
            err(ex, main_form, MessageBoxButtons.OK);
        }

        public static DialogResult err(Exception ex, IWin32Window owner, MessageBoxButtons buttons) {
            return MessageBox.Show(owner, ex.Message, title, buttons, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The text cut or padded to exactly length characters.
        /// </summary>
        public static string fix_len(string text, int length, char pad) {
            return text.Length > length ? text.Substring(0, length) : text.PadRight(length, pad);
        }

        /// <summary>
        /// A long service command (DirectIO function 9): the caption stands in the main window's
        /// title, with the wait cursor, until it is done.
        /// </summary>
        public static void direct_io_sys(int cmd, string data, string caption, string file) {
            string old_title = main_form != null ? main_form.Text : "";
            try {
                if (main_form != null) {
                    main_form.Text = caption;
                }
                Cursor.Current = Cursors.WaitCursor;
                FormMain.direct_io(9, ref cmd, ref data, file);
            }
            finally {
                Cursor.Current = Cursors.Default;
                if (main_form != null) {
                    main_form.Text = old_title;
                }
            }
        }
    }
}
