/*
 * Starts a Windows Forms configuration tool only when a Configuration value exists under the
 * local-machine SOFTWARE\POSfor.NET key, storing its text in config_xml before opening Form1.
 * Otherwise it offers to open a download page. Registry access goes through two helpers that take
 * a path whose first letter selects the hive.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace OPOSbridge_Config
{
    static class Program
    {
        public const string OPOS_ROOTKEY = "SOFTWARE\\OLEforRetail\\ServiceOPOS";
        public const string POS4NET_LOG = "LSOFTWARE\\POSfor.NET\\Logging";
        /// <summary>
        /// Holds the Configuration value's text, or stays empty until Main fills it before the form
        /// starts.
        /// </summary>
        public static string config_xml = "";

        public static object ReadRegistry(string path, string value)
        {
            try
            {
                RegistryKey root = null;
                // The first character picks the hive: 'C' is current user, 'L' is local machine
                // and 'R' is classes root. For example, "LSOFTWARE\\POSfor.NET" opens
                // SOFTWARE\POSfor.NET under local machine. Any other letter leaves root null, and
                // the resulting exception goes to the empty catch, as does the one from an empty
                // path, so the method returns null.
                switch (path[0])
                {
                    case 'C':
                        root = Registry.CurrentUser;
                        break;
                    case 'L':
                        root = Registry.LocalMachine;
                        break;
                    case 'R':
                        root = Registry.ClassesRoot;
                        break;
                }

                using (RegistryKey rkey = root.OpenSubKey(path.Substring(1)))
                {
                    if (rkey != null)
                        return rkey.GetValue(value);
                }
            }
            catch
            {
            }
            // Reached when the key does not exist or any step threw.
            return null;
        }

        public static void WriteRegistry(string path, string value_name, object value, RegistryValueKind kind)
        {
            RegistryKey root = null;
            switch (path[0])
            {
                case 'C':
                    root = Registry.CurrentUser;
                    break;
                case 'L':
                    root = Registry.LocalMachine;
                    break;
                case 'R':
                    root = Registry.ClassesRoot;
                    break;
            }

            // Unlike ReadRegistry, nothing is caught here, so an unknown prefix or an access error
            // reaches the caller. CreateSubKey creates any missing keys along the path.
            using (RegistryKey rkey = root.CreateSubKey(path.Substring(1)))
            {
                rkey.SetValue(value_name, value, kind);
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);            

            object pos_for_net_config = ReadRegistry("LSOFTWARE\\POSfor.NET", "Configuration");
            // Form1 runs only when the value exists, and config_xml is set first so it is ready
            // when the form opens.
            if (pos_for_net_config != null)
            {
                config_xml = pos_for_net_config.ToString();
                Application.Run(new Form1());
            }
            else
            {
                if (MessageBox.Show("Microsoft POS for .NET is not installed.\n\nClick OK to open download link.", "OPOS Bridge Configuration", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                {
                    System.Diagnostics.ProcessStartInfo sInfo =
                        new System.Diagnostics.ProcessStartInfo("http://www.microsoft.com/download/en/details.aspx?id=5355");
                    System.Diagnostics.Process.Start(sInfo);
                }
            }
        }
    }
}
