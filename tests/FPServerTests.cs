using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using FP_Server;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// FP Server as it runs: its saved state names one watched folder, its archives and log file;
    /// command files are dropped into the folder and the result files read back.
    /// </summary>
    public sealed class Server : IDisposable
    {
        public readonly string incoming, success, error, log;
        public readonly FormMain form;

        public Server(string device = "normeviofp", bool started = true, string state_file = null)
        {
            Seed.Init();
            string dir = Seed.NewDir("fps");
            incoming = Directory.CreateDirectory(Path.Combine(dir, "in")).FullName;
            success = Directory.CreateDirectory(Path.Combine(dir, "ok")).FullName;
            error = Directory.CreateDirectory(Path.Combine(dir, "err")).FullName;
            log = Path.Combine(dir, "fp_server.log");
            Program.save_state_file = state_file ?? Path.Combine(dir, "state.xml");
            if (state_file == null)
                File.WriteAllText(Program.save_state_file, State(device, started));
            // Program's statics outlive each form and each test, so any printer left open or
            // setting left over from an earlier test is reset before the form is built.
            if (Program.opos_fp != null)
                Program.opos_fp.Close();
            Program.opos_fp = null;
            Program.country = "XX";
            Program.err_test = null;
            Program.lang = "en";
            // Program.main_form is set before Show, which raises Load, so anything run from there
            // already sees this form.
            form = new FormMain();
            Program.main_form = form;
            form.Show();
            // Pumps pending messages so the form has loaded, and started scanning when the state
            // says so, before the constructor returns.
            Application.DoEvents();
        }

        public string State(string device, bool started)
        {
            return new XElement("root", new XElement("path_log", log), new XElement("path_success", success), new XElement("path_error", error),
                new XElement("data", new XAttribute("directory", incoming), new XAttribute("device_name", device), new XAttribute("enabled", "1")),
                new XElement("started", started ? "1" : "0")).ToString();
        }

        public T Get<T>(string field)
        {
            return Ui.Get<T>(form, field);
        }

        public bool Scanning { get { return form.scanning; } }

        /// <summary>
        /// Drops a command file and waits until it has left the folder and its result is there.
        /// </summary>
        public XElement Drop(string name, string xml)
        {
            File.WriteAllText(Path.Combine(incoming, name + ".xml"), xml);
            // Both conditions are awaited because the result can appear before the command file
            // has moved to its archive; archive checks right after Drop rely on the move being
            // done.
            return Result(name, () => !File.Exists(Path.Combine(incoming, name + ".xml")));
        }

        public XElement Result(string name, Func<bool> also)
        {
            string res = Path.Combine(incoming, name + ".out");
            Assert.True(Ui.Until(() => File.Exists(res) && also()), "no result for " + name);
            return XElement.Load(res);
        }

        public static XElement Ok(XElement res)
        {
            Assert.True((string)res.Attribute("ErrorCode") == "0", res.ToString());
            return res;
        }

        public static string Out(XElement res, string name)
        {
            // Takes the first Output carrying the attribute; null when none does.
            return res.Elements("Output").Select(o => (string)o.Attribute(name)).FirstOrDefault(v => v != null);
        }

        public void Dispose()
        {
            // Leaves the way a user's exit does, so whatever is saved on close is in the state
            // file for the next Server on it.
            Ui.Call(form, "menuexitToolStripMenuItem_Click", form, EventArgs.Empty);
            form.Dispose();
            // Cleared so a later test, such as the start test whose timer waits for
            // Program.main_form, never takes up this disposed form.
            Program.main_form = null;
        }
    }

    public class FPServerTests
    {
        /// <summary>
        /// 2 x 1.20 + 0.99 = 3.39, since an item without Quantity counts once; paid 5 in cash,
        /// change is 5 - 3.39 = 1.61.
        /// </summary>
        const string receipt = "<NormevioFpServer Command=\"Receipt\"><Item Description=\"Bread\" Quantity=\"2\" Price=\"1.20\" VatInfo=\"1\" /><Item Description=\"Milk\" Price=\"0.99\" VatInfo=\"1\" /><Payment Amount=\"5\" Type=\"0\" /></NormevioFpServer>";

        static void SetDevice(string device, string name, object value)
        {
            // A null value deletes the setting; deleting one that is absent does not throw.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Seed.device_key + device))
            {
                if (value == null)
                    k.DeleteValue(name, false);
                else
                    k.SetValue(name, value);
            }
        }

        [Fact]
        public void Start_translated_with_devices_and_saved_state_and_systray_starts_scanning()
        {
            string dir = Seed.NewDir("start");
            Program.WriteRegistry("CSOFTWARE\\Normevio\\FP_Server", "Language", "bs", RegistryValueKind.String);
            string tab = null, test_entry = null;
            bool scanning = false;
            FormWindowState state = FormWindowState.Normal;
            string[] devices = null;
            Timer t = new Timer { Interval = 300 };
            // Main blocks in its own message loop, so this timer inside that loop does the
            // checking. It waits for the form, stops so it reads only once, and leaves through the
            // exit menu, which ends Main.
            t.Tick += (s, e) =>
            {
                FormMain f = Program.main_form;
                if (f == null)
                    return;
                t.Stop();
                tab = Ui.Get<TabPage>(f, "tabPageLog").Text;
                devices = Ui.Get<BindingList<cb_list>>(f, "device_names").Select(c => c.Value.ToString()).ToArray();
                test_entry = Ui.Get<BindingList<cb_list>>(f, "device_names").Last().Display;
                scanning = f.scanning;
                state = f.WindowState;
                Ui.Call(f, "menuexitToolStripMenuItem_Click", f, EventArgs.Empty);
            };
            try
            {
                Program.save_state_file = Path.Combine(dir, "state.xml");
                Directory.CreateDirectory(Path.Combine(dir, "in"));
                // The state says started 0, yet -systray must still start scanning minimised.
                File.WriteAllText(Program.save_state_file, "<root><data directory=\"" + Path.Combine(dir, "in") + "\" device_name=\"normeviofp\" enabled=\"1\" /><started>0</started></root>");
                t.Start();
                // Main is not public and is reached by reflection.
                typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { "-systray" } });
            }
            finally
            {
                Program.WriteRegistry("CSOFTWARE\\Normevio\\FP_Server", "Language", "en", RegistryValueKind.String);
                Program.lang = "en";
                Program.run_systray = false;
                Program.main_form = null;
            }
            Assert.Equal("Dnevnik", tab);
            Assert.Equal("* Testni način *", test_entry);
            Assert.Contains("normeviofp", devices);
            Assert.Contains("normeviofpbg", devices);
            Assert.Equal("***", devices.Last());
            Assert.True(scanning);
            Assert.Equal(FormWindowState.Minimized, state);
        }

        [Fact]
        public void Settings_are_saved_on_leaving_the_tab_and_on_close_and_loaded_on_the_next_start()
        {
            string state_file, folder = Seed.NewDir("other"), log2 = Path.Combine(folder, "x.log");
            using (Server s = new Server(started: false))
            {
                state_file = Program.save_state_file;
                TabControl tabs = s.Get<TabControl>("tabMain");
                // Leaving the settings tab must save the state on its own, before any close, which
                // the next assert checks.
                tabs.SelectedIndex = 1;
                s.Get<DataGridView>("dgIncoming").Rows.Add(true, "normeviofpbg", folder);
                s.Get<DataGridView>("dgPaths")["col_path", 0].Value = log2;
                tabs.SelectedIndex = 0;
                Assert.Contains(folder, File.ReadAllText(state_file));
                // Clicked after the tab switch, so its state can reach the next start only through
                // the save done on close.
                s.Get<ToolStripMenuItem>("systrayToolStripMenuItem").PerformClick();
            }
            using (Server s = new Server(state_file: state_file))
            {
                DataGridView rows = s.Get<DataGridView>("dgIncoming");
                // Row 0 holds the folder written by the first Server, so the added row is row 1.
                Assert.Equal("normeviofpbg", rows["col_device_list", 1].Value);
                Assert.Equal(folder, rows["col_incoming", 1].Value);
                Assert.Equal(log2, s.Get<DataGridView>("dgPaths")["col_path", 0].Value);
                Assert.False(s.Get<ToolStripMenuItem>("systrayToolStripMenuItem").Checked);
            }
        }

        [Fact]
        public void Scanning_refuses_a_missing_folder_a_folder_of_two_devices_and_no_folder_and_F7_F8_start_and_stop()
        {
            using (Server s = new Server(started: false))
            using (Dialogs d = new Dialogs(f => DialogResult.OK))
            {
                DataGridView rows = s.Get<DataGridView>("dgIncoming");
                ToolStripSplitButton status = s.Get<ToolStripSplitButton>("statusToolStripSplitButton");
                // Three refusals in turn: a missing folder, one folder given to two devices, and
                // no enabled folder; each is shown in a dialog and leaves scanning off.
                rows["col_incoming", 0].Value = "/no/such/folder";
                status.PerformButtonClick();
                rows["col_incoming", 0].Value = s.incoming;
                rows.Rows.Add(true, "normeviofpbg", s.incoming);
                status.PerformButtonClick();
                rows.Rows.Clear();
                status.PerformButtonClick();
                Assert.True(Ui.Until(() => d.Seen.Count == 3));
                Assert.Equal(new[] { "Folder does not exist: /no/such/folder", "The folder is given to two devices: " + s.incoming, "No incoming folder is enabled." }, d.Seen);
                Assert.False(s.Scanning);
                Assert.Equal("tabPageSettings", s.Get<TabControl>("tabMain").SelectedTab.Name);

                rows.Rows.Add(true, "normeviofp", s.incoming);
                Press(s.form, Keys.F7);
                Assert.True(s.Scanning);
                Press(s.form, Keys.F8);
                Assert.False(s.Scanning);
            }
        }

        [Fact]
        public void A_receipt_is_printed_and_its_result_log_and_archive_written()
        {
            using (Server s = new Server())
            {
                XElement res = s.Drop("r1", receipt);
                Assert.Equal("0", (string)res.Attribute("ErrorCode"));
                Assert.Equal("3.39", Server.Out(res, "Total"));
                Assert.Equal("1.61", Server.Out(res, "Change"));
                Assert.NotNull(Server.Out(res, "ReceiptNumber"));
                Assert.True(File.Exists(Path.Combine(s.success, "r1.xml")));
                // A log line is tab-separated: operation, full path of the command file, device
                // name.
                Assert.Contains("\tReceipt\t" + Path.Combine(s.incoming, "r1.xml") + "\tnormeviofp", File.ReadAllText(s.log));
                DataGridView log = s.Get<DataGridView>("dgLog");
                Assert.Equal("r1.xml", log["col_file", log.Rows.Count - 1].Value);

                // A printed file that cannot be archived stops scanning, so it is not printed again.
                Directory.Delete(s.success, true);
                File.WriteAllText(Path.Combine(s.incoming, "r2.xml"), receipt);
                Assert.True(Ui.Until(() => !s.Scanning));
                Assert.True(File.Exists(Path.Combine(s.incoming, "r2.xml")));
            }
        }

        [Fact]
        public void Receipt_rules_adjustments_capped_payment_refund_number_and_cash_in()
        {
            using (Server s = new Server())
            {
                // 2 x 10 less 10% = 18, 5 plus 1 = 6, subtotal less 5% = 22.80; a card payment
                // above the total is cut to it, so no change is left.
                XElement res = s.Drop("a", "<NormevioFpServer Command=\"Receipt\"><Item Description=\"A\" Quantity=\"2\" Price=\"10\" Discount=\"10%\" />"
                    + "<Item Description=\"B\" Price=\"5\" Surcharge=\"1\" /><Subtotal Discount=\"5%\" /><Payment Amount=\"30\" Type=\"1\" /></NormevioFpServer>");
                Assert.Equal("22.80", Server.Out(res, "Total"));
                Assert.Equal("0.00", Server.Out(res, "Change"));

                res = s.Drop("c", "<NormevioFpServer Command=\"CashIn\"><Cash Amount=\"100\" /></NormevioFpServer>");
                Server.Ok(res);
                // CashIn prints no receipt, so there is no Total output.
                Assert.Null(Server.Out(res, "Total"));

                // Only this test prints refunds; their numbers are counted apart from sales.
                res = s.Drop("b", "<NormevioFpServer Command=\"Refund\"><Item Description=\"A\" Price=\"3\" /></NormevioFpServer>");
                Assert.Equal("1", Server.Out(res, "ReceiptNumber"));
            }
        }

        [Fact]
        public void The_other_commands_run_on_the_printer()
        {
            string ej = Path.Combine(Seed.NewDir("ej"), "ej.txt");
            using (Server s = new Server("normeviofpbg"))
            {
                // The Date report is given Start and End in two different layouts, and both must
                // be accepted.
                string[] ok =
                {
                    "<NormevioFpServer Command=\"NonFiscal\"><Print Data=\"Hello\" /><Print Station=\"FPTR_S_RECEIPT\">World</Print></NormevioFpServer>",
                    "<NormevioFpServer Command=\"LineDisplay\" Line1=\"Welcome\" Line2=\"Total 1.00\" />",
                    "<NormevioFpServer Command=\"Report\" Type=\"DailyX\" />",
                    "<NormevioFpServer Command=\"Report\" Type=\"Date\" Start=\"2024-03-05 08:00\" End=\"050320241800\" />",
                    "<NormevioFpServer Command=\"Report\" Type=\"Block\" Start=\"1\" End=\"2\" />",
                    "<NormevioFpServer Command=\"Report\" Type=\"DailyZ\" />",
                    "<NormevioFpServer Command=\"PrintDuplicate\" />",
                    "<NormevioFpServer Command=\"SetVatTable\"><VatEntry ID=\"1\" Value=\"2000\" /></NormevioFpServer>",
                    "<NormevioFpServer Command=\"SyncItems\" Type=\"2\" File=\"items.csv\" />",
                    "<NormevioFpServer Command=\"InvoiceRange\" Start=\"5\" End=\"20\" />",
                };
                for (int i = 0; i < ok.Length; i++)
                    Server.Ok(s.Drop("c" + i, ok[i]));

                // Without Start and End the command reads the range back, padded to ten digits: 5
                // becomes 0000000005.
                XElement res = s.Drop("range", "<NormevioFpServer Command=\"InvoiceRange\" />");
                Assert.Equal("0000000005", Server.Out(res, "Start"));
                Assert.Equal("0000000020", Server.Out(res, "End"));

                // A receipt naming a company is an invoice and takes the first number of the range
                // set above.
                res = s.Drop("invoice", "<NormevioFpServer Command=\"Receipt\" CompanyID=\"123\" CompanyName=\"Firm\"><Item Description=\"A\" Price=\"1\" /></NormevioFpServer>");
                Assert.Equal("0000000005", Server.Out(res, "InvoiceNumber"));

                res = s.Drop("dio", "<NormevioFpServer Command=\"DirectIO\"><DirectIO Command=\"9\" Data=\"9\" Object=\"Country\" ID=\"c\" /></NormevioFpServer>");
                // Outputs are matched by the ID given in the command; the value comes back in
                // their Object attribute.
                Assert.Equal("BG", res.Elements("Output").Single(o => (string)o.Attribute("ID") == "c").Attribute("Object").Value);

                // The journal written to the file holds the NonFiscal text printed earlier in this
                // run.
                res = s.Drop("ej", "<NormevioFpServer Command=\"ReadEJ\" Type=\"0\" File=\"" + ej + "\" />");
                Assert.Equal("0", (string)res.Attribute("ErrorCode"));
                Assert.Contains("Hello", File.ReadAllText(ej));
            }
        }

        [Fact]
        public void Bad_command_files_get_an_error_result_and_go_to_the_error_archive()
        {
            using (Server s = new Server())
            {
                // A file that is no XML at all cannot be answered; it only goes to the archive.
                File.WriteAllText(Path.Combine(s.incoming, "bad.xml"), "not xml");
                Assert.True(Ui.Until(() => File.Exists(Path.Combine(s.error, "bad.xml"))));
                string[] bad = { "<Other Command=\"Receipt\" />", "<NormevioFpServer Command=\"Fly\" />", "<NormevioFpServer Command=\"Receipt\" />" };
                for (int i = 0; i < bad.Length; i++)
                {
                    XElement res = s.Drop("bad" + i, bad[i]);
                    // A wrong root, an unknown command and a receipt without items all answer
                    // ErrorCode 111.
                    Assert.Equal("111", (string)res.Attribute("ErrorCode"));
                    Assert.True(File.Exists(Path.Combine(s.error, "bad" + i + ".xml")));
                }
                DataGridView log = s.Get<DataGridView>("dgLog");
                // Four files were logged with one row each, so Count - 4 is the row of bad.xml.
                Assert.StartsWith("Bad command file: Data at the root level is invalid.", (string)log["col_operation", log.Rows.Count - 4].Value);
                Assert.Equal("Bad command file: No items in receipt.", log["col_operation", log.Rows.Count - 1].Value);
                // With the error archive in place, bad files do not stop scanning.
                Assert.True(s.Scanning);

                // Without the error archive the file stays, and scanning stops so it is not read again.
                Directory.Delete(s.error, true);
                File.WriteAllText(Path.Combine(s.incoming, "bad.xml"), "not xml");
                Assert.True(Ui.Until(() => !s.Scanning));
                Assert.True(File.Exists(Path.Combine(s.incoming, "bad.xml")));
            }
        }

        [Fact]
        public void Device_errors_stop_on_an_unknown_device_and_retry_after_paper_out()
        {
            // The Dialogs stub answers each dialog with the given result and records its text in
            // Seen.
            using (Server s = new Server("nosuch"))
            using (Dialogs d = new Dialogs(f => DialogResult.OK))
            {
                File.WriteAllText(Path.Combine(s.incoming, "u.xml"), receipt);
                // On an unknown device the result is written but the file stays in the folder, so
                // the wait is for scanning to stop, not for the file to leave.
                XElement res = s.Result("u", () => !s.Scanning);
                Assert.Equal("OPOS_OR_REGBADNAME", (string)res.Attribute("ErrorOPOS"));
                Assert.Equal("OPOS_OR_REGBADNAME (Open): Device is not registered", d.Seen.Single());
                Assert.True(File.Exists(Path.Combine(s.incoming, "u.xml")));
            }

            // RecEmpty set to 1 on the device makes the printer report paper out; the dialog
            // clears it and answers Retry, so the retried receipt succeeds.
            SetDevice("normeviofp", "RecEmpty", "1");
            string shown = null;
            try
            {
                using (Server s = new Server())
                using (Dialogs d = new Dialogs(f =>
                {
                    shown = ((FormPaperOut)f).textBoxError.Text;
                    SetDevice("normeviofp", "RecEmpty", null);
                    return DialogResult.Retry;
                }))
                {
                    Assert.Equal("0", (string)s.Drop("p", receipt).Attribute("ErrorCode"));
                }
            }
            finally
            {
                // Cleared again in case the dialog never ran, so the device is not left without
                // paper for other tests.
                SetDevice("normeviofp", "RecEmpty", null);
            }
            Assert.Equal("normeviofp --- Receipt paper is out", shown);
        }

        [Fact]
        public void Test_mode_answers_with_the_picked_result_and_repeats_it_when_asked()
        {
            using (Server s = new Server(FP_Server.Program.test_mode))
            using (Dialogs d = new Dialogs(f =>
            {
                FormTest ft = (FormTest)f;
                Assert.Contains("Bread", ft.textBoxXML.Text);
                // Picking OPOS_E_TIMEOUT answers ErrorCode 112; Repeat makes the next command get
                // the same answer without the dialog, so Seen holds one entry.
                ft.comboBoxErr.SelectedItem = ft.comboBoxErr.Items.Cast<cb_list>().First(c => c.Display == "OPOS_E_TIMEOUT");
                Ui.Get<CheckBox>(ft, "checkBoxRepeat").Checked = true;
                return DialogResult.OK;
            }))
            {
                Assert.Equal("112", (string)s.Drop("t1", receipt).Attribute("ErrorCode"));
                Assert.Equal("112", (string)s.Drop("t2", receipt).Attribute("ErrorCode"));
                Assert.Single(d.Seen);
                Assert.True(File.Exists(Path.Combine(s.error, "t2.xml")));
            }
        }

        [Fact]
        public void Without_OPOS_the_command_runs_through_fp_exec()
        {
            // Mono finds fp_exec.exe in the current folder and runs it from the working folder
            // FP Server gives, the folder of the host program.
            string host = Path.GetDirectoryName(Application.ExecutablePath);
            foreach (string f in new[] { "fp_exec.exe", "fp_exec.ini" })
                File.Copy(f, Path.Combine(host, f), true);
            // Both copies must be executable, the one in the working folder and the one beside the
            // host.
            Process.Start("chmod", "+x fp_exec.exe " + Path.Combine(host, "fp_exec.exe")).WaitForExit();
            // Saved here and restored in finally, as other tests use the same static.
            string fp_exec_log = FP_Server.Program.fp_exec_log;
            try
            {
                using (Server s = new Server())
                {
                    s.Get<ToolStripMenuItem>("useoposToolStripMenuItem").PerformClick();
                    Assert.False(FP_Server.Program.use_opos);
                    XElement res = s.Drop("x", receipt);
                    // The fp_exec path reports its result as OPOS_SUCCESS too.
                    Assert.Equal("OPOS_SUCCESS", (string)res.Attribute("ErrorOPOS"));
                    Assert.True(File.Exists(Path.Combine(s.success, "x.xml")));
                    DataGridView log = s.Get<DataGridView>("dgLog");
                    Assert.Equal("Receipt", log["col_operation", log.Rows.Count - 1].Value);

                    // fp_exec logs beside itself to a relative log, which FP Server does not see:
                    // the print still counts as done.
                    FP_Server.Program.fp_exec_log = "fp_exec_elsewhere.log";
                    using (Dialogs d = new Dialogs(f => DialogResult.Cancel))
                    {
                        Server.Ok(s.Drop("z", receipt));
                        Assert.Empty(d.Seen);
                    }
                    Assert.True(File.Exists(Path.Combine(s.success, "z.xml")));
                }
                using (Server s = new Server("nosuch"))
                using (Dialogs d = new Dialogs(f => DialogResult.Cancel))
                {
                    s.Get<ToolStripMenuItem>("useoposToolStripMenuItem").PerformClick();
                    File.WriteAllText(Path.Combine(s.incoming, "y.xml"), receipt);
                    Assert.True(Ui.Until(() => !s.Scanning));
                    // Trimmed since the text may carry surrounding whitespace.
                    Assert.Equal("Unknown device: nosuch", d.Seen.Single().Trim());
                    Assert.True(File.Exists(Path.Combine(s.incoming, "y.xml")));
                }
            }
            finally
            {
                FP_Server.Program.use_opos = true;
                FP_Server.Program.fp_exec_log = fp_exec_log;
                File.Delete(Path.Combine(host, "fp_exec_elsewhere.log"));
                File.Delete(Path.Combine(host, "fp_exec.exe"));
                File.Delete(Path.Combine(host, "fp_exec.ini"));
            }
        }

        /// <summary>
        /// A key as the message loop delivers it under Mono.
        /// </summary>
        static void Press(Control c, Keys key)
        {
            // 0x100 is the Windows key-down message, with the key code in wParam.
            Message m = Message.Create(c.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
            // Command keys such as F7 and F8 are taken in PreProcessMessage; other keys go on to
            // the protected WndProc, reached by reflection.
            if (!c.PreProcessMessage(ref m))
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { m });
        }

        [Fact]
        public void Log_tab_shows_a_cell_in_full_on_Enter_clears_and_loads_the_log_file()
        {
            using (Server s = new Server())
            using (Dialogs d = new Dialogs(f => f.Text == "Load log" ? Ui.Press(f, "Open") : DialogResult.OK))
            {
                s.Drop("l", receipt);
                DataGridView log = s.Get<DataGridView>("dgLog");
                log.CurrentCell = log["col_file", log.Rows.Count - 1];
                // The dialog shows the full path, though the cell holds only the file name.
                Press(log, Keys.Enter);
                Assert.True(Ui.Until(() => d.Seen.Count == 1));
                Assert.Equal(Path.Combine(s.incoming, "l.xml"), d.Seen[0]);
                s.Get<ToolStripMenuItem>("log_clearToolStripMenuItem").PerformClick();
                Assert.Equal(0, log.Rows.Count);
                // The open dialog starts on the log file of the settings.
                s.Get<ToolStripMenuItem>("log_loadToolStripMenuItem").PerformClick();
                Assert.Equal("l.xml", log["col_file", log.Rows.Count - 1].Value);
            }
        }

        [Fact]
        public void Language_menu_switches_the_texts_and_saves_the_choice()
        {
            using (Server s = new Server())
            {
                ToolStripItemCollection help = s.Get<ToolStripDropDownButton>("helpToolStripDropDownButton").DropDownItems;
                TabPage tab = s.Get<TabPage>("tabPageSettings");
                help["bs"].PerformClick();
                Assert.Equal("Postavke", tab.Text);
                // The chosen language is kept in the registry for the next start.
                Assert.Equal("bs", FP_Server.Program.ReadRegistry("CSOFTWARE\\Normevio\\FP_Server", "Language"));
                help["en"].PerformClick();
                Assert.Equal("Settings", tab.Text);
                Assert.Equal("Scanning", s.Get<ToolStripSplitButton>("statusToolStripSplitButton").Text);
            }
        }

        [Fact]
        public void A_user_command_file_is_copied_into_the_watched_folder()
        {
            // Each file in UserCommands beside the host program becomes a menu item named without
            // its extension; clicking it copies the file into the watched folder.
            string user = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "UserCommands");
            Directory.CreateDirectory(user);
            try
            {
                File.WriteAllText(Path.Combine(user, "daily x.xml"), "<NormevioFpServer Command=\"Report\" Type=\"DailyX\" />");
                using (Server s = new Server())
                {
                    ToolStripDropDownButton cmds = s.Get<ToolStripDropDownButton>("usercmdToolStripDropDownButton");
                    Assert.True(cmds.Visible);
                    cmds.ShowDropDown();
                    cmds.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "daily x").PerformClick();
                    Assert.Equal("0", (string)s.Result("daily x", () => File.Exists(Path.Combine(s.success, "daily x.xml"))).Attribute("ErrorCode"));
                }
            }
            finally
            {
                // Removed so later Servers show no user commands.
                Directory.Delete(user, true);
            }
        }

        [Fact]
        public void Tray_minimised_while_scanning_hides_the_window_and_restores_it()
        {
            // Under Xvfb no window manager minimises a shown window, so it starts minimised.
            FP_Server.Program.run_systray = true;
            try
            {
                using (Server s = new Server(started: false))
                {
                    // A tray start scans even though the state says not started.
                    Assert.True(s.Scanning);
                    Assert.False(s.form.Visible);
                    Assert.True(s.Get<NotifyIcon>("notifyIcon1").Visible);
                    s.Get<ToolStripMenuItem>("menurestoreToolStripMenuItem").PerformClick();
                    Assert.True(s.form.Visible);
                    Assert.Equal(FormWindowState.Normal, s.form.WindowState);
                }
            }
            finally
            {
                FP_Server.Program.run_systray = false;
            }
        }

        [Fact]
        public void Open_folder_menu_lists_the_incoming_and_archive_folders()
        {
            using (Server s = new Server())
            {
                ToolStripSplitButton open = s.Get<ToolStripSplitButton>("openfolderToolStripSplitButton");
                open.ShowDropDown();
                // The item with empty text parts the watched folder from the archives.
                Assert.Equal(new[] { s.incoming, "", s.success, s.error }, open.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                open.HideDropDown();
            }
        }

        [Fact]
        public void The_idle_printer_is_closed_after_auto_close_init_ticks()
        {
            int init = FP_Server.Program.auto_close_init;
            // One tick of idle is enough to close the printer; restored in finally for other
            // tests.
            FP_Server.Program.auto_close_init = 1;
            try
            {
                using (Server s = new Server())
                {
                    s.Drop("i", receipt);
                    Assert.NotNull(FP_Server.Program.opos_fp);
                    Assert.True(Ui.Until(() => FP_Server.Program.opos_fp == null, 10000));
                }
            }
            finally
            {
                FP_Server.Program.auto_close_init = init;
            }
        }

        [Fact]
        public void The_restore_message_of_a_second_start_brings_the_window_back()
        {
            using (Server s = new Server())
            {
                s.form.WindowState = FormWindowState.Minimized;
                // The restore message a second start sends is delivered straight to the protected
                // Form.WndProc.
                Message m = Message.Create(s.form.Handle, FP_Server.Program._UM_RESTORE_WINDOW, IntPtr.Zero, IntPtr.Zero);
                typeof(Form).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s.form, new object[] { m });
                Assert.True(s.form.Visible);
                Assert.Equal(FormWindowState.Normal, s.form.WindowState);
            }
        }
    }
}
