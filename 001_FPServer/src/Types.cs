using System.IO;
using System.Windows.Forms;

namespace FP_Server {
    /// <summary>
    /// A value with its display text, for the device combo column and the test dialog.
    /// </summary>
    public class cb_list {
        public cb_list(object value, string display) {
            Value = value;
            Display = display;
        }

        public object Value { get; set; }
        public string Display { get; set; }
    }

    /// <summary>
    /// A watcher of one incoming-folder row, with the device of that row.
    /// </summary>
    public class _FSW : FileSystemWatcher {
        public string DeviceName;
    }

    /// <summary>
    /// A grid whose Enter key goes to KeyDown first; it moves to the next row only when no
    /// handler took the key.
    /// </summary>
    public class _DGV : DataGridView {
        protected override bool ProcessDialogKey(Keys keyData) {
            if ((keyData & Keys.KeyCode) == Keys.Enter) {
                KeyEventArgs e = new KeyEventArgs(keyData);
                OnKeyDown(e);
                if (e.Handled) {
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessDataGridViewKey(KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter && e.Handled) {
                return true;
            }
            return base.ProcessDataGridViewKey(e);
        }
    }

    /// <summary>
    /// One item or cash line of a receipt command; the defaults mean "not given".
    /// </summary>
    public class rcpt_line {
        public string pre_line, post_line, code, description, unit_name, display_line_1, display_line_2;
        public decimal quantity = 1, price, discount, cash_amount;
        public int vat_info, department = -1, discount_type = -1;
    }

    public class rcpt_subtotal {
        public string description, pre_line, post_line;
        public decimal discount;
        public int discount_type = -1;
    }

    public class rcpt_payment {
        /// <summary>
        /// -1 pays the whole total.
        /// </summary>
        public decimal amount = -1;
        public string type;
    }

    /// <summary>
    /// The OPOS result codes by name.
    /// </summary>
    public enum _opos_err {
        OPOS_SUCCESS = 0,
        OPOS_E_CLOSED = 101,
        OPOS_E_CLAIMED = 102,
        OPOS_E_NOTCLAIMED = 103,
        OPOS_E_NOSERVICE = 104,
        OPOS_E_DISABLED = 105,
        OPOS_E_ILLEGAL = 106,
        OPOS_E_NOHARDWARE = 107,
        OPOS_E_OFFLINE = 108,
        OPOS_E_NOEXIST = 109,
        OPOS_E_EXISTS = 110,
        OPOS_E_FAILURE = 111,
        OPOS_E_TIMEOUT = 112,
        OPOS_E_BUSY = 113,
        OPOS_E_EXTENDED = 114,
        OPOS_E_DEPRECATED = 115
    }
}
