using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using OPOSbridge_Config;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The OPOS Bridge configuration window on the seeded OPOS registry and POS for .NET
    /// configuration file, driven through its controls as a user clicks them.
    /// </summary>
    public class ConfigTests
    {
        static Form1 Open()
        {
            Seed.Init();
            // Each test works on its own copy of the seed file, because Save writes into it.
            File.Copy(Path.Combine(Seed.seed, "posfornet.xml"), Seed.config_xml, true);
            OPOSbridge_Config.Program.config_xml = Seed.config_xml;
            Form1 form = new Form1();
            form.Show();
            return form;
        }

        static T Find<T>(Form form, string name) where T : class
        {
            // A name that Controls.Find does not reach is looked up through Ui.Get instead.
            return form.Controls.Find(name, true).FirstOrDefault() as T ?? Ui.Get<T>(form, name);
        }

        static int Row(DataGridView grid, string device)
        {
            return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["col_device_name"].Value == device).Index;
        }

        /// <summary>
        /// A click on a check box cell: the cell shows the new state, then the grid reports it.
        /// </summary>
        static void Check(DataGridView grid, string column, int row)
        {
            // The value is set first because the grid's handler reads the cell's new state.
            // OnCellContentClick is protected, so it is raised by reflection.
            grid[column, row].Value = true;
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns[column].Index, row) });
        }

        static void Click(Control c)
        {
            // CheckBox flips Checked inside OnClick, so this behaves like a user click.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
        }

        static XElement Device(string path)
        {
            // The file is read anew so that the check sees what Save wrote, not what the form
            // holds.
            return XElement.Load(Seed.config_xml).Descendants("Device").Single(d => (string)d.Attribute("HardwarePath") == path);
        }

        [Fact]
        public void Without_POS_for_NET_the_download_message_is_shown()
        {
            Seed.Init();
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\POSfor.NET"))
            {
                string config = (string)k.GetValue("Configuration");
                // Without the Configuration value, Main takes the path for a missing POS for .NET.
                // The value is restored in finally so the other tests still find the file.
                k.DeleteValue("Configuration");
                try
                {
                    // Every message box is answered Cancel and recorded in Seen.
                    using (Dialogs d = new Dialogs(f => DialogResult.Cancel))
                    {
                        typeof(Form1).Assembly.GetType("OPOSbridge_Config.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                        Assert.StartsWith("Microsoft POS for .NET is not installed.", d.Seen.Single());
                    }
                }
                finally
                {
                    k.SetValue("Configuration", config);
                }
            }
        }

        [Fact]
        public void The_grid_lists_the_class_devices_with_what_the_bridge_has_registered()
        {
            using (Form1 form = Open())
            {
                DataGridView grid = Find<DataGridView>(form, "grid");
                int fp = Row(grid, "normeviofp");
                Assert.Equal(2, grid.Rows.Count);
                Assert.Equal(true, grid["col_enabled", fp].Value);
                Assert.Equal(true, grid["col_default", fp].Value);
                Assert.Equal("FiscalPrinter1", grid["col_logical_name", fp].Value);
                Assert.Equal("Normevio fiscal printer", grid["col_note", fp].Value);
                Assert.False(grid.ReadOnly);
                Assert.True(Find<Button>(form, "buttonSave").Enabled);
                Assert.True(Find<Button>(form, "buttonLogFile").Enabled);
            }
        }

        [Fact]
        public void Another_device_class_shows_its_devices_read_only_without_a_bridge()
        {
            using (Form1 form = Open())
            {
                ToolStripDropDownButton classes = Find<StatusStrip>(form, "statusStrip1").Items.OfType<ToolStripDropDownButton>().Single();
                ToolStripItem line = classes.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "linedisplay");
                Assert.True(((ToolStripMenuItem)classes.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "fiscalprinter")).Checked);
                // Raises the same DropDownItemClicked a mouse choice would, which switches the
                // grid to that device class.
                typeof(ToolStripDropDownItem).GetMethod("OnDropDownItemClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(classes, new object[] { new ToolStripItemClickedEventArgs(line) });
                DataGridView grid = Find<DataGridView>(form, "grid");
                Assert.Equal("normeviold", grid["col_device_name", 0].Value);
                Assert.True(grid.ReadOnly);
                Assert.False(Find<Button>(form, "buttonSave").Enabled);
            }
        }

        [Fact]
        public void Save_registers_enabled_devices_aliases_one_default_and_the_description()
        {
            using (Form1 form = Open())
            {
                DataGridView grid = Find<DataGridView>(form, "grid");
                int bg = Row(grid, "normeviofpbg"), fp = Row(grid, "normeviofp");
                Check(grid, "col_enabled", bg);
                // Enabling a device with no alias fills in its device name as the logical name.
                Assert.Equal("normeviofpbg", grid["col_logical_name", bg].Value);
                grid["col_logical_name", bg].Value = "bg1, bg2";
                grid["col_note", bg].Value = "Bulgaria";
                // Making bg the default clears fp, as only one device may be the default.
                Check(grid, "col_default", bg);
                Assert.Equal(false, grid["col_default", fp].Value);
                // A click on the header text (row -1, as the Windows grid reports it) changes no row.
                Ui.Call(form, "grid_CellContentClick", grid, new DataGridViewCellEventArgs(grid.Columns["col_default"].Index, -1));
                // An empty note removes the Description property instead of saving an empty value.
                grid["col_note", fp].Value = "";
                Find<Button>(form, "buttonSave").PerformClick();
                // A successful Save closes the form.
                Assert.True(form.IsDisposed);
            }
            XElement bgd = Device("normeviofpbg"), fpd = Device("normeviofp");
            Assert.Equal("yes", (string)bgd.Attribute("Enabled"));
            Assert.Equal("yes", (string)bgd.Attribute("Default"));
            Assert.Equal("no", (string)fpd.Attribute("Default"));
            Assert.Equal(new[] { "bg1", "bg2" }, bgd.Elements("LogicalName").Select(n => (string)n.Attribute("Name")));
            Assert.Equal("Bulgaria", (string)bgd.Element("Property").Attribute("Value"));
            Assert.Null(fpd.Element("Property"));

            // Open is skipped here so the second form reads the file the first Save wrote, not a
            // fresh seed copy.
            OPOSbridge_Config.Program.config_xml = Seed.config_xml;
            using (Form1 form = new Form1())
            {
                form.Show();
                DataGridView grid = Find<DataGridView>(form, "grid");
                grid["col_logical_name", Row(grid, "normeviofpbg")].Value = "bg2";
                Find<Button>(form, "buttonSave").PerformClick();
            }
            // Save replaces the alias list, so bg1 is gone rather than kept beside bg2.
            Assert.Equal(new[] { "bg2" }, Device("normeviofpbg").Elements("LogicalName").Select(n => (string)n.Attribute("Name")));
        }

        [Fact]
        public void The_logging_check_box_flips_the_registry_value()
        {
            using (Form1 form = Open())
            {
                CheckBox logging = Find<CheckBox>(form, "checkBoxLogging");
                bool before = logging.Checked;
                Click(logging);
                Assert.Equal(!before, logging.Checked);
                // Checking the box stores 1 and clearing it stores 0.
                Assert.Equal(before ? 0 : 1, OPOSbridge_Config.Program.ReadRegistry(@"LSOFTWARE\POSfor.NET\Logging", "Enabled"));
                Click(logging);
                Assert.Equal(before, logging.Checked);
            }
        }
    }
}
