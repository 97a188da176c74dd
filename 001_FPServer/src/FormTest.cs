using System;
using System.Windows.Forms;

namespace FP_Server {
    /// <summary>
    /// Test mode: shows the command and lets the user pick the simulated result.
    /// </summary>
    public partial class FormTest : Form {
        public FormTest() {
            InitializeComponent();
            // Translated first: the list's entries are result names, not keys.
            Program.TranslateForm(this);
            // Enum values come in numeric order, so OPOS_SUCCESS is the first entry.
            foreach (_opos_err code in Enum.GetValues(typeof(_opos_err))) {
                comboBoxErr.Items.Add(new cb_list((int)code, code.ToString()));
            }
            comboBoxErr.SelectedIndex = 0;
        }

        /// <summary>
        /// Keep the chosen result for the next commands until the scan stops.
        /// </summary>
        public bool repeat_always {
            get { return checkBoxRepeat.Checked; }
        }
    }
}
