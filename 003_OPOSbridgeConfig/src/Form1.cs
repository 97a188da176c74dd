/*
 * Edits, for one OPOS device class at a time, which OPOS devices are exposed through the bridge
 * service object, with their enabled and default flags, logical-name aliases and a description.
 * The constructor lists device classes from subkeys under the OPOS registry root, tags each menu
 * item with whether a bridge service object exists for that class, and loads the grid for the
 * class already shown in the drop-down text. load_grid lists registry device names as rows and
 * then overlays existing bridge devices through set_row. save_grid walks the rows and writes only
 * the differences back through the ServiceObject, PosDevice and LogicalDevice classes. Each note
 * cell's Tag holds the last known description, and save_grid compares it with the cell text to
 * decide whether to rewrite it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Collections;
using Microsoft.Win32;
using ROOT.MICROSOFTPOINTOFSERVICE;

namespace OPOSbridge_Config
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Path of the log file picked at startup; it stays empty when none is found, and then the
        /// Log File button stays disabled.
        /// </summary>
        string log_file = "";
        public Form1()
        {
            InitializeComponent();
            blankToolStripStatusLabel.Text = "";
            // Save stays disabled unless load_grid finds rows for a class that has a bridge
            // service object.
            buttonSave.Enabled = false;

            try
            {
                // load device classes
                ServiceObject.ServiceObjectCollection soc = ServiceObject.GetInstances();
                // Whether the preselected class (the drop-down's initial text) has a bridge
                // service object; load_grid uses it to decide whether the grid can be edited.
                bool wrapper = false;
                using ( RegistryKey rk = Registry.LocalMachine.OpenSubKey( Program.OPOS_ROOTKEY, false ) )
                {
                    if ( rk != null )
                    {
                        string[] subkey = rk.GetSubKeyNames();
                        foreach ( string device_class in subkey )
                        {
                            bool wrap = false;
                            foreach ( ServiceObject so in soc )
                            {
                                // The service object name must match exactly, while the class name
                                // is compared without regard to case.
                                if ( so.Name == "OPOS Bridge" && string.Equals( so.Type, device_class, StringComparison.OrdinalIgnoreCase ) )
                                {
                                    wrap = true;
                                    break;
                                }
                            }
                            ToolStripItem ti = device_classToolStripDropDownButton.DropDown.Items.Add( device_class );
                            // The bool stored here is read back as the wrapper flag when the user
                            // picks this class from the menu.
                            ti.Tag = wrap;
                            if ( string.Equals( device_class, device_classToolStripDropDownButton.Text, StringComparison.OrdinalIgnoreCase ) )
                            {
                                // The checked item is kept in the button's Tag so the click
                                // handler can uncheck it when another class is chosen.
                                device_classToolStripDropDownButton.Tag = ti;
                                ( (ToolStripMenuItem)ti ).Checked = true;
                                wrapper = wrap;
                            }
                        }
                    }
                }
                // This runs even when the registry key is missing, using the drop-down's initial
                // text; any exception in this block is swallowed, leaving the grid as far as it
                // got.
                load_grid( device_classToolStripDropDownButton.Text, wrapper );
            }
            catch ( Exception ) { }
            // logging
            try
            {
                // The Location and Name values of the log key give a folder and a file prefix,
                // both with environment variables expanded; a Name of "pos" searches for "pos*" in
                // that folder only.
                object o = Program.ReadRegistry( Program.POS4NET_LOG, "Location" );
                if ( o != null )
                {
                    object n = Program.ReadRegistry( Program.POS4NET_LOG, "Name" );
                    string log_folder = Environment.ExpandEnvironmentVariables( o.ToString() );
                    string[] log_files = Directory.GetFiles( log_folder, Environment.ExpandEnvironmentVariables( n.ToString() ) + "*", SearchOption.TopDirectoryOnly );
                    if ( log_files.Length > 0 )
                    {
                        // Takes the last entry in the order Directory.GetFiles returns them.
                        log_file = log_files[log_files.Length - 1];
                    }
                }
            }
            catch ( Exception ) { }
            // Passing false only reads the registry state into the checkbox and writes nothing.
            update_logging( false );
            buttonLogFile.Enabled = ( log_file.Length > 0 );
        }

        void Err( Exception ex )
        {
            MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
        }

        /// <summary>
        /// Clears and rebuilds the grid for one class: first one row per registry device name, then
        /// the bridge devices of that class matched to those rows by their Path0. The grid is
        /// read-only when the class has no bridge service object.
        /// </summary>
        void load_grid( string device_class, bool wrapper )
        {
            grid.Rows.Clear();
            grid.ReadOnly = !wrapper;
            using ( RegistryKey rk = Registry.LocalMachine.OpenSubKey( Program.OPOS_ROOTKEY + "\\" + device_class, false ) )
            {
                if ( rk != null )
                {
                    string[] subkey = rk.GetSubKeyNames();
                    foreach ( string device_name in subkey )
                    {
                        DataGridViewRow row = grid.Rows[grid.Rows.Add()];
                        // Marks rows that came from the registry list; rows added below for bridge
                        // devices not found there leave Tag unset.
                        row.Tag = true;
                        row.Cells[col_device_name.Name].Value = device_name;
                    }
                }
            }
            LogicalDevice.LogicalDeviceCollection ldc = LogicalDevice.GetInstances();
            DeviceProperty.DevicePropertyCollection dpc = DeviceProperty.GetInstances();
            foreach ( PosDevice pd in PosDevice.GetInstances() )
            {
                if ( string.Equals( pd.Type, device_class, StringComparison.OrdinalIgnoreCase ) && pd.SoName == "OPOS Bridge" )
                {
                    bool set = false;
                    for ( int row = 0; row < grid.Rows.Count; row++ )
                    {
                        // Matching against the device name column is an exact, case-sensitive
                        // string comparison.
                        if ( !grid.Rows[row].IsNewRow && grid[col_device_name.Name, row].FormattedValue.ToString() == pd.Path0 )
                        {
                            set_row( row, pd, dpc, ldc );
                            set = true;
                            break;
                        }
                    }
                    if ( !set )
                    {
                        // A bridge device with a blank Path0 gets no row of its own.
                        if ( pd.Path0.Trim().Length > 0 )
                        {
                            int row = grid.Rows.Add();
                            grid[col_device_name.Name, row].Value = pd.Path0;
                            set_row( row, pd, dpc, ldc );
                        }
                    }
                }
            }
            // Save is enabled only when there are rows and the class has a bridge service object.
            buttonSave.Enabled = ( grid.Rows.Count > 0 ? wrapper : false );
            buttonAdvanced.Enabled = File.Exists( Program.config_xml );
        }
        /// <summary>
        /// Fills one row from a bridge device: both flags, the aliases as the names of every
        /// logical device with the same type, service object and Path0 joined by ", " (names "LP1"
        /// and "LP2" give "LP1, LP2"), and the Description property. If several Description
        /// properties match, the last one wins.
        /// </summary>
        void set_row( int r, PosDevice pd, DeviceProperty.DevicePropertyCollection dpc, LogicalDevice.LogicalDeviceCollection ldc )
        {
            string aliases = "";
            grid[col_enabled.Name, r].Value = pd.Enabled;
            grid[col_default.Name, r].Value = pd.Default;
            foreach ( LogicalDevice ld in ldc )
            {
                if ( ld.Type == pd.Type && ld.SoName == pd.SoName && ld.Path0 == pd.Path0 )
                {
                    if ( aliases.Length > 0 )
                    {
                        aliases += ", ";
                    }
                    aliases += ld.Name;
                }
            }
            grid[col_logical_name.Name, r].Value = aliases;
            foreach ( DeviceProperty dp in dpc )
            {
                if ( dp.SoName == pd.SoName && dp.Type == pd.Type && dp.Path0 == pd.Path0 && dp.Name == "Description" )
                {
                    grid[col_note.Name, r].Value = dp.Value;
                    // The Tag keeps the loaded text as the baseline that save_grid compares
                    // against to detect an edited description.
                    grid[col_note.Name, r].Tag = dp.Value.ToString();
                }
            }
        }
        /// <summary>
        /// Writes each grid row of the class back as a bridge device. lda is built once from the
        /// class's bridge logical devices, and entries are removed from it as their names are
        /// deleted, so the alias checks below see the current state.
        /// </summary>
        void save_grid( string device_class )
        {
            LogicalDevice.LogicalDeviceCollection ldc = LogicalDevice.GetInstances();
            DeviceProperty.DevicePropertyCollection dpc = DeviceProperty.GetInstances();
            PosDevice.PosDeviceCollection pdc = PosDevice.GetInstances();
            ArrayList lda = new ArrayList();
            foreach ( LogicalDevice ld in ldc )
            {
                if ( ld.SoName == "OPOS Bridge" && string.Equals( ld.Type, device_class, StringComparison.OrdinalIgnoreCase ) )
                {
                    lda.Add( ld );
                }
            }
            ServiceObject so = new ServiceObject( "OPOS Bridge", device_class );
            for ( int row = 0; row < grid.Rows.Count; row++ )
            {
                if ( grid.Rows[row].IsNewRow )
                {
                    continue;
                }
                // Selects the row being saved and pumps messages so the user sees which device is
                // being written.
                grid.ClearSelection();
                grid.Rows[row].Selected = true;
                grid.CurrentCell = grid[col_device_name.Name, row];
                Application.DoEvents();
                bool device_exist = false;
                // A checkbox cell that was never set holds null, which counts as false.
                bool enabled = grid[col_enabled.Name, row].Value != null && (bool)grid[col_enabled.Name, row].Value;
                bool is_default = grid[col_default.Name, row].Value != null && (bool)grid[col_default.Name, row].Value;
                string device_name = grid[col_device_name.Name, row].FormattedValue.ToString();
                string note = grid[col_note.Name, row].FormattedValue.ToString();
                // check if device already exist
                foreach ( PosDevice pd in pdc )
                {
                    if ( pd.SoName == "OPOS Bridge" && string.Equals( pd.Type, device_class, StringComparison.OrdinalIgnoreCase ) && pd.Path0 == device_name )
                    {
                        device_exist = true;
                        break;
                    }
                }
                if ( !device_exist )
                {
                    // A device not yet known to the bridge is registered here only when its row is
                    // enabled; otherwise the alias step below may still register it.
                    if ( enabled ) // add new wrapped device only if it is enabled
                    {
                        so.AddDevice( device_name );
                        device_exist = true;
                    }
                }
                // Flags are written only when they differ from the stored ones, and only once the
                // device exists.
                PosDevice w = new PosDevice( device_name, "OPOS Bridge", device_class );
                w.AutoCommit = true;
                if ( device_exist )
                {
                    if ( w.Enabled != enabled )
                    {
                        w.Enabled = enabled;
                    }
                    if ( w.Default != is_default )
                    {
                        w.Default = is_default;
                    }
                }
                // Aliases are split on commas with empty pieces dropped, so "A,,B" gives "A" and
                // "B"; each is trimmed before comparing.
                string[] aliases = grid[col_logical_name.Name, row].FormattedValue.ToString().Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
                // Deletes the device's logical names that are no longer listed. After a removal, z
                // is set to -1 so the loop restarts at 0, because Remove shifts the later entries
                // of lda.
                for ( int z = 0; z < lda.Count; z++ )
                {
                    LogicalDevice ld = (LogicalDevice)lda[z];
                    if ( ld.Path0 == grid[col_device_name.Name, row].FormattedValue.ToString() )
                    {
                        bool del = true;
                        foreach ( string alias in aliases )
                        {
                            if ( ld.Name.Trim() == alias.Trim() )
                            {
                                del = false;
                                break;
                            }
                        }
                        if ( del )
                        {
                            // Names are deleted only for a device that exists.
                            if ( device_exist ) // delete only if it was added by wrapper
                            {
                                w.DeleteName( ld.Name );
                                lda.Remove( ld );
                                z = -1;
                            }
                        }
                    }
                }
                // Adds listed aliases that no logical device of this row has yet.
                foreach ( string alias in aliases )
                {
                    bool set = true;
                    foreach ( LogicalDevice ld in lda )
                    {
                        if ( ld.Path0 == grid[col_device_name.Name, row].FormattedValue.ToString() && ld.Name.Trim() == alias.Trim() )
                        {
                            set = false;
                            break;
                        }
                    }
                    if ( set )
                    {
                        // A disabled row with at least one new alias still gets its device
                        // registered, with Enabled set to false so the names have a device to
                        // attach to.
                        if ( !device_exist ) // add disabled device only if aliases is not empty
                        {
                            so.AddDevice( device_name );
                            w.Enabled = false;
                            device_exist = true;
                        }
                        w.AddName( alias.Trim() );
                    }
                }
                if ( device_exist )
                {
                    // Tag "old" with note "new" deletes the property and adds "new"; an emptied
                    // note only deletes it; Tag null with note "a" adds it. Each time, the Tag is
                    // updated to what was written.
                    if ( grid[col_note.Name, row].Tag != null && grid[col_note.Name, row].Tag.ToString() != note )
                    {
                        w.DeleteProperty( "Description" );
                        grid[col_note.Name, row].Tag = null;
                    }
                    if ( note.Length > 0 && grid[col_note.Name, row].Tag == null )
                    {
                        w.AddProperty( "Description", note );
                        grid[col_note.Name, row].Tag = note;
                    }
                }
            }
        }

        private void buttonCancel_Click( object sender, EventArgs e )
        {
            Close();
        }

        /// <summary>
        /// Moves the check mark to the clicked class and reloads the grid only when the class
        /// actually changes, passing the bool tag stored in the constructor.
        /// </summary>
        private void device_classToolStripDropDownButton_DropDownItemClicked( object sender, ToolStripItemClickedEventArgs e )
        {
            if ( device_classToolStripDropDownButton.Tag != null )
            {
                ( (ToolStripMenuItem)device_classToolStripDropDownButton.Tag ).Checked = false;
            }
            ( (ToolStripMenuItem)e.ClickedItem ).Checked = true;
            device_classToolStripDropDownButton.Tag = e.ClickedItem;
            if ( device_classToolStripDropDownButton.Text != e.ClickedItem.Text )
            {
                device_classToolStripDropDownButton.Text = e.ClickedItem.Text;
                try
                {
                    load_grid( e.ClickedItem.Text, (bool)e.ClickedItem.Tag );
                }
                catch ( Exception ex )
                {
                    // A half-loaded grid must not be saved under the new class.
                    buttonSave.Enabled = false;
                    Err( ex );
                }
            }
        }

        private void buttonSave_Click( object sender, EventArgs e )
        {
            // Commits a pending cell edit so save_grid reads the value the user typed.
            grid.EndEdit();
            try
            {
                buttonSave.Enabled = false;
                grid.ClearSelection();
                Application.DoEvents();
                // The form closes only when the save succeeds; on error the message is shown, and
                // in both cases finally re-enables Save.
                save_grid( device_classToolStripDropDownButton.Text );
                Close();
            }
            catch ( Exception ex )
            {
                MessageBox.Show( ex.Message, "Error - " + Text, MessageBoxButtons.OK, MessageBoxIcon.Information );
            }
            finally
            {
                buttonSave.Enabled = true;
            }
        }

        /// <summary>
        /// Content clicks arrive before a checkbox value is committed, so the new state is read
        /// from EditedFormattedValue. Checking Default clears Default in every other row and checks
        /// Enabled in this row; checking Enabled with an empty alias fills the alias with the
        /// device name. Unchecking changes nothing else.
        /// </summary>
        private void grid_CellContentClick( object sender, DataGridViewCellEventArgs e )
        {
            // A click on the header text comes with row -1.
            if ( e.ColumnIndex >= 0 && e.RowIndex >= 0 )
            {
                if ( grid.Columns[e.ColumnIndex].Name == col_default.Name || grid.Columns[e.ColumnIndex].Name == col_enabled.Name )
                {
                    bool is_default = bool.Parse( grid[e.ColumnIndex, e.RowIndex].EditedFormattedValue.ToString() );
                    if ( is_default )
                    {
                        if ( grid.Columns[e.ColumnIndex].Name == col_default.Name )
                        {
                            for ( int row = 0; row < grid.Rows.Count; row++ )
                            {
                                if ( row != e.RowIndex && !grid.Rows[row].IsNewRow &&
                                    grid[col_default.Name, row].Value != null && (bool)grid[col_default.Name, row].Value )
                                {
                                    grid[col_default.Name, row].Value = false;
                                }
                            }
                            grid[col_enabled.Name, e.RowIndex].Value = true;
                        }
                        else if ( grid[col_logical_name.Name, e.RowIndex].FormattedValue.ToString().Trim().Length == 0 )
                        {
                            grid[col_logical_name.Name, e.RowIndex].Value = grid[col_device_name.Name, e.RowIndex].FormattedValue;
                        }
                    }
                }
            }
        }

        private void buttonAdvanced_Click( object sender, EventArgs e )
        {
            try
            {
                // Opens the configuration file with the program the shell associates with it,
                // maximized.
                ProcessStartInfo si = new ProcessStartInfo( Program.config_xml );
                si.WindowStyle = ProcessWindowStyle.Maximized;
                Process.Start( si );
            }
            catch ( Exception ex )
            {
                Err( ex );
            }
        }

        private void toolStripStatusLabel3_Click( object sender, EventArgs e )
        {
            try
            {
                // Opens a new mail message through the shell's mailto handler, with the subject
                // taken from the query string.
                ProcessStartInfo si = new ProcessStartInfo( "mailto:opos@vendor.example?Subject=POSfor.NET%20to%20OPOS%20Bridge" );
                Process.Start( si );
            }
            catch ( Exception ex )
            {
                Err( ex );
            }
        }

        /// <summary>
        /// Reads the Enabled DWORD of the log key, where any non-zero value means on. With revert
        /// true, it flips the value and writes back 1 or 0, then shows the result in the checkbox
        /// and returns it. If an error occurs, the checkbox keeps its previous state.
        /// </summary>
        private bool update_logging( bool revert )
        {
            bool va = false;
            try
            {
                object o = Program.ReadRegistry( Program.POS4NET_LOG, "Enabled" );
                if ( o != null && (int)o != 0 )
                {
                    va = true;
                }
                if ( revert )
                {
                    va = !va;
                    Program.WriteRegistry( Program.POS4NET_LOG, "Enabled", va ? 1 : 0, RegistryValueKind.DWord );
                }
                checkBoxLogging.Checked = va;
            }
            catch ( Exception ex )
            {
                Err( ex );
            }
            return va;
        }

        private void checkBoxLogging_CheckedChanged( object sender, EventArgs e )
        {
        }

        /// <summary>
        /// The checkbox has AutoCheck off, so a click does not toggle it directly; the registry
        /// value is flipped and the checkbox shows whatever update_logging read and wrote.
        /// </summary>
        private void checkBoxLogging_Click( object sender, EventArgs e )
        {
            update_logging( true );
        }

        private void buttonLogFile_Click( object sender, EventArgs e )
        {
            try
            {
                ProcessStartInfo si = new ProcessStartInfo( "explorer.exe" );
                // Explorer's /select switch opens the folder with the log file highlighted; the
                // quotes keep paths with spaces intact.
                si.Arguments = String.Format( "/select,\"{0}\"", log_file );
                Process.Start( si );
            }
            catch ( Exception ex )
            {
                Err( ex );
            }
        }

    }
}
