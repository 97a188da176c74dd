using System.Windows.Forms;

namespace FP_Server {
    /// <summary>
    /// Paper out or cover open: Retry once the printer is ready again, or Cancel.
    /// </summary>
    public partial class FormPaperOut : Form {
        public FormPaperOut() {
            InitializeComponent();
            Program.TranslateForm(this);
        }
    }
}
