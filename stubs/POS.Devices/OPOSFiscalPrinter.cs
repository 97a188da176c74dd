// STAND-IN: the OPOS fiscal printer control object with its service object and the printer behind
// it, which these machines lack. Only the members that FP Server and the OPOS Bridge call are here.
// A device exists when HKLM\SOFTWARE\OLEforRetail\ServiceOPOS\FiscalPrinter\<name> exists; its values
// there are the printer's settings (Country, RecEmpty, CoverOpen, ...). The printer keeps its
// documents and counters in memory for the life of the process and prints its journal to standard
// output, each line prefixed with the device name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace POS.Devices
{
    public enum OPOS_Constants
    {
        OPOS_SUCCESS = 0,
        OPOS_S_CLOSED = 1,
        OPOS_S_IDLE = 2,
        OPOS_CH_INTERNAL = 1,
        OPOS_PN_ENABLED = 1,
        OPOS_EL_OUTPUT = 1,
        OPOS_ER_RETRY = 11,
        OPOS_E_CLOSED = 101,
        OPOS_E_NOTCLAIMED = 103,
        OPOS_E_DISABLED = 105,
        OPOS_E_ILLEGAL = 106,
        OPOS_E_NOEXIST = 109,
        OPOS_E_FAILURE = 111,
        OPOS_E_TIMEOUT = 112,
        OPOS_E_EXTENDED = 114,
        OPOS_OR_ALREADYOPEN = 301,
        OPOS_OR_REGBADNAME = 302,
        OPOS_SUE_POWER_ONLINE = 2001
    }

    public enum OPOSFiscalPrinterConstants
    {
        FPTR_S_RECEIPT = 2,
        FPTR_PS_MONITOR = 1,
        FPTR_PS_FISCAL_RECEIPT = 2,
        FPTR_PS_FISCAL_RECEIPT_TOTAL = 3,
        FPTR_PS_FISCAL_RECEIPT_ENDING = 4,
        FPTR_PS_FISCAL_DOCUMENT = 5,
        FPTR_PS_FIXED_OUTPUT = 6,
        FPTR_PS_ITEM_LIST = 7,
        FPTR_PS_NONFISCAL = 9,
        FPTR_RT_CASH_IN = 1,
        FPTR_RT_CASH_OUT = 2,
        FPTR_RT_SALES = 4,
        FPTR_RT_SIMPLE_INVOICE = 6,
        FPTR_RT_REFUND = 7,
        FPTR_MT_FREE_TEXT = 24,
        FPTR_GD_CURRENT_TOTAL = 1,
        FPTR_GD_RECEIPT_NUMBER = 3,
        FPTR_AT_AMOUNT_DISCOUNT = 1,
        FPTR_AT_AMOUNT_SURCHARGE = 2,
        FPTR_AT_PERCENTAGE_DISCOUNT = 3,
        FPTR_AT_PERCENTAGE_SURCHARGE = 4,
        FPTR_RT_ORDINAL = 1,
        FPTR_RT_DATE = 2,
        OPOS_EFPTR_COVER_OPEN = 201,
        OPOS_EFPTR_JRN_EMPTY = 202,
        OPOS_EFPTR_REC_EMPTY = 203,
        OPOS_EFPTR_SLP_EMPTY = 204,
        OPOS_EFPTR_MISSING_DEVICES = 206,
        OPOS_EFPTR_WRONG_STATE = 207
    }

    public delegate void OPOSDirectIOEventHandler(int EventNumber, ref int pData, ref string pString);
    public delegate void OPOSErrorEventHandler(int ResultCode, int ResultCodeExtended, int ErrorLocus, ref int pErrorResponse);
    public delegate void OPOSOutputCompleteEventHandler(int OutputID);
    public delegate void OPOSStatusUpdateEventHandler(int Data);

    public class OPOSFiscalPrinterClass
    {
        private const string device_key = "SOFTWARE\\OLEforRetail\\ServiceOPOS\\FiscalPrinter\\";
        // The service commands of DirectIO function 9, as FP Server numbers them.
        private const int DIO_CMD_LAST_ERR = 7, DIO_CMD_READ_REG_STRING = 9, DIO_CMD_READ_EJ = 270, DIO_CMD_SET_CLIENT = 271;

        private const int MONITOR = (int)OPOSFiscalPrinterConstants.FPTR_PS_MONITOR,
            RECEIPT = (int)OPOSFiscalPrinterConstants.FPTR_PS_FISCAL_RECEIPT,
            RECEIPT_TOTAL = (int)OPOSFiscalPrinterConstants.FPTR_PS_FISCAL_RECEIPT_TOTAL,
            RECEIPT_ENDING = (int)OPOSFiscalPrinterConstants.FPTR_PS_FISCAL_RECEIPT_ENDING,
            DOCUMENT = (int)OPOSFiscalPrinterConstants.FPTR_PS_FISCAL_DOCUMENT,
            FIXED_OUTPUT = (int)OPOSFiscalPrinterConstants.FPTR_PS_FIXED_OUTPUT,
            ITEM_LIST = (int)OPOSFiscalPrinterConstants.FPTR_PS_ITEM_LIST,
            NONFISCAL = (int)OPOSFiscalPrinterConstants.FPTR_PS_NONFISCAL;

        /// <summary>
        /// The printer itself: what it has printed and counted outlives the control object, so an
        /// open document is still open after a close and a new open (hence ResetPrinter).
        /// </summary>
        private class _printer
        {
            public int state = MONITOR, receipt_type, receipt_no, refund_no, z_no, client_no;
            public decimal total, paid, last_item, last_total, last_paid, change, daily_total;
            public bool voided;
            public long invoice_next = 1, invoice_end = 9999999999;
            public TimeSpan clock;
            public List<string> journal = new List<string>();
            public Dictionary<int, int> vat = new Dictionary<int, int>(), vat_pending = new Dictionary<int, int>();
            public Dictionary<int, string> dio = new Dictionary<int, string>();
            public Dictionary<string, string> stats = new Dictionary<string, string>();
        }
        private static readonly Dictionary<string, _printer> printers = new Dictionary<string, _printer>(StringComparer.OrdinalIgnoreCase);

        private _printer p;
        private bool enabled, freeze;
        private int last_err;
        private readonly List<Action> queued = new List<Action>();

        public event OPOSDirectIOEventHandler DirectIOEvent;
        public event OPOSErrorEventHandler ErrorEvent;
        public event OPOSOutputCompleteEventHandler OutputCompleteEvent;
        public event OPOSStatusUpdateEventHandler StatusUpdateEvent;

        public OPOSFiscalPrinterClass()
        {
            State = (int)OPOS_Constants.OPOS_S_CLOSED;
            DeviceName = "";
            DeviceDescription = "";
            CheckHealthText = "";
            ErrorString = "";
            AdditionalHeader = "";
            AdditionalTrailer = "";
            ChangeDue = "";
            PreLine = "";
            PostLine = "";
            CheckTotal = true;
            FiscalReceiptType = (int)OPOSFiscalPrinterConstants.FPTR_RT_SALES;
            MessageType = (int)OPOSFiscalPrinterConstants.FPTR_MT_FREE_TEXT;
        }

        // ---- state, results and events ----

        public int State { get; private set; }
        public int OpenResult { get; private set; }
        public int ResultCodeExtended { get; private set; }
        public bool Claimed { get; private set; }
        public string DeviceName { get; private set; }
        public string DeviceDescription { get; private set; }
        public string CheckHealthText { get; private set; }
        public int OutputID { get; private set; }
        public int PowerState { get; private set; }
        public int PowerNotify { get; set; }
        public bool AsyncMode { get; set; }
        public bool TrainingModeActive { get; private set; }

        /// <summary>
        /// Setting this on an unclaimed device is silently dropped here and leaves no result code.
        /// In OPOS the set fails with OPOS_E_NOTCLAIMED.
        /// </summary>
        public bool DeviceEnabled
        {
            get { return enabled; }
            set
            {
                // Only a claimed device can be enabled; enabling with PowerNotify on reports the
                // printer online.
                if (!Claimed || value == enabled)
                    return;
                enabled = value;
                if (enabled && PowerNotify == (int)OPOS_Constants.OPOS_PN_ENABLED)
                {
                    PowerState = (int)OPOS_Constants.OPOS_SUE_POWER_ONLINE;
                    raise(() => StatusUpdateEvent?.Invoke(PowerState));
                }
            }
        }

        /// <summary>
        /// While frozen, events wait in order; unfreezing delivers them.
        /// </summary>
        public bool FreezeEvents
        {
            get { return freeze; }
            set
            {
                freeze = value;
                while (!freeze && queued.Count > 0)
                {
                    Action a = queued[0];
                    queued.RemoveAt(0);
                    a();
                }
            }
        }

        private void raise(Action a)
        {
            if (freeze)
                queued.Add(a);
            else
                a();
        }

        private int ok()
        {
            ResultCodeExtended = 0;
            last_err = 0;
            return (int)OPOS_Constants.OPOS_SUCCESS;
        }

        private int fail(OPOS_Constants rc)
        {
            ResultCodeExtended = 0;
            return (int)rc;
        }

        private int ext(OPOSFiscalPrinterConstants code)
        {
            ResultCodeExtended = (int)code;
            last_err = (int)code;
            return (int)OPOS_Constants.OPOS_E_EXTENDED;
        }

        private object reg(string name)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(device_key + DeviceName))
            {
                return k == null ? null : k.GetValue(name);
            }
        }

        private void jrn(string line)
        {
            p.journal.Add(line);
            Console.WriteLine("{0}: {1}", DeviceName, line);
        }

        private static string money(decimal d)
        {
            return d.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The device must be open, claimed and enabled, and the printer in one of the states given
        /// (any state when none is given).
        /// </summary>
        private int ready(params int[] states)
        {
            if (State == (int)OPOS_Constants.OPOS_S_CLOSED)
                return fail(OPOS_Constants.OPOS_E_CLOSED);
            if (!Claimed)
                return fail(OPOS_Constants.OPOS_E_NOTCLAIMED);
            if (!enabled)
                return fail(OPOS_Constants.OPOS_E_DISABLED);
            if (states.Length > 0 && Array.IndexOf(states, p.state) == -1)
                return ext(OPOSFiscalPrinterConstants.OPOS_EFPTR_WRONG_STATE);
            return (int)OPOS_Constants.OPOS_SUCCESS;
        }

        /// <summary>
        /// Paper and cover, read from the device's registry values on every call.
        /// </summary>
        private int paper()
        {
            if (Convert.ToString(reg("CoverOpen")) == "1")
                return ext(OPOSFiscalPrinterConstants.OPOS_EFPTR_COVER_OPEN);
            if (Convert.ToString(reg("RecEmpty")) == "1")
                return ext(OPOSFiscalPrinterConstants.OPOS_EFPTR_REC_EMPTY);
            return (int)OPOS_Constants.OPOS_SUCCESS;
        }

        /// <summary>
        /// One printing call: checks, then paper and cover, then the work, which changes the printer
        /// and returns the journal line. In AsyncMode the call returns at once; a paper or cover
        /// failure goes to ErrorEvent, retried while the answer is Retry, and the end of the output
        /// to OutputCompleteEvent.
        /// </summary>
        private int print(int[] states, Func<string> work)
        {
            int rc = ready(states);
            if (rc != 0)
                return rc;
            if (!AsyncMode)
            {
                rc = paper();
                if (rc != 0)
                    return rc;
                jrn(work());
                return ok();
            }
            int id = ++OutputID;
            while ((rc = paper()) != 0)
            {
                if (freeze || ErrorEvent == null)
                    return rc;
                int response = (int)OPOS_Constants.OPOS_ER_RETRY;
                ErrorEvent(rc, ResultCodeExtended, (int)OPOS_Constants.OPOS_EL_OUTPUT, ref response);
                if (response != (int)OPOS_Constants.OPOS_ER_RETRY)
                    return ok();
            }
            jrn(work());
            raise(() => OutputCompleteEvent?.Invoke(id));
            return ok();
        }

        private int print(int state, Func<string> work)
        {
            return print(new int[] { state }, work);
        }

        private static int[] in_receipt = { RECEIPT, RECEIPT_TOTAL, RECEIPT_ENDING };

        // ---- open, claim, enable ----

        public int Open(string DeviceName)
        {
            if (State != (int)OPOS_Constants.OPOS_S_CLOSED)
            {
                OpenResult = (int)OPOS_Constants.OPOS_OR_ALREADYOPEN;
                return fail(OPOS_Constants.OPOS_E_ILLEGAL);
            }
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(device_key + DeviceName))
            {
                if (k == null)
                {
                    OpenResult = (int)OPOS_Constants.OPOS_OR_REGBADNAME;
                    return fail(OPOS_Constants.OPOS_E_NOEXIST);
                }
                DeviceDescription = Convert.ToString(k.GetValue(""));
            }
            OpenResult = 0;
            this.DeviceName = DeviceName;
            if (!printers.TryGetValue(DeviceName, out p))
                printers[DeviceName] = p = new _printer();
            State = (int)OPOS_Constants.OPOS_S_IDLE;
            return ok();
        }

        public int Close()
        {
            if (State == (int)OPOS_Constants.OPOS_S_CLOSED)
                return fail(OPOS_Constants.OPOS_E_CLOSED);
            enabled = false;
            Claimed = false;
            queued.Clear();
            State = (int)OPOS_Constants.OPOS_S_CLOSED;
            return ok();
        }

        /// <summary>
        /// Timeout is ignored, and the claim succeeds whenever the device is open, even if another
        /// control object already holds it. In OPOS a device claimed elsewhere makes ClaimDevice
        /// wait up to Timeout and then fail with OPOS_E_TIMEOUT.
        /// </summary>
        public int ClaimDevice(int Timeout)
        {
            if (State == (int)OPOS_Constants.OPOS_S_CLOSED)
                return fail(OPOS_Constants.OPOS_E_CLOSED);
            Claimed = true;
            return ok();
        }

        public int ReleaseDevice()
        {
            if (State == (int)OPOS_Constants.OPOS_S_CLOSED)
                return fail(OPOS_Constants.OPOS_E_CLOSED);
            if (!Claimed)
                return fail(OPOS_Constants.OPOS_E_NOTCLAIMED);
            enabled = false;
            Claimed = false;
            return ok();
        }

        public int CheckHealth(int Level)
        {
            int rc = ready();
            if (rc != 0)
                return rc;
            CheckHealthText = string.Format("Health check {0}: {1}", Level, paper() == 0 ? "OK" : ((OPOSFiscalPrinterConstants)ResultCodeExtended).ToString());
            return ok();
        }

        public int ClearError()
        {
            int rc = ready();
            return rc != 0 ? rc : ok();
        }

        public int ClearOutput()
        {
            int rc = ready();
            if (rc != 0)
                return rc;
            queued.Clear();
            return ok();
        }

        /// <summary>
        /// Abandons any open document and returns the printer to the monitor state.
        /// </summary>
        public int ResetPrinter()
        {
            int rc = ready();
            if (rc != 0)
                return rc;
            if (p.state != MONITOR)
                jrn("*** DOCUMENT ABANDONED ***");
            p.state = MONITOR;
            return ok();
        }

        // ---- fiscal receipt ----

        public int FiscalReceiptType { get; set; }
        public int FiscalReceiptStation { get; set; }
        public int MessageType { get; set; }
        public string PreLine { get; set; }
        public string PostLine { get; set; }
        public bool CheckTotal { get; set; }
        public int PrinterState { get { return p == null ? MONITOR : p.state; } }

        public int BeginFiscalReceipt(bool PrintHeader)
        {
            return print(MONITOR, () =>
            {
                p.state = RECEIPT;
                p.receipt_type = FiscalReceiptType;
                p.total = p.paid = p.last_item = 0;
                p.voided = false;
                return string.Format("--- FISCAL RECEIPT ({0}) ---", name(FiscalReceiptType, "FPTR_RT_SALES", "FPTR_RT_CASH_IN", "FPTR_RT_CASH_OUT", "FPTR_RT_SIMPLE_INVOICE", "FPTR_RT_REFUND"));
            });
        }

        /// <summary>
        /// The first of the candidate names that has this value: the constants' groups share numbers.
        /// </summary>
        private static string name(int value, params string[] candidates)
        {
            return candidates.FirstOrDefault(c => (int)Enum.Parse(typeof(OPOSFiscalPrinterConstants), c) == value) ?? value.ToString();
        }

        /// <summary>
        /// Quantity in thousandths times the unit price; without a unit price, the price itself.
        /// </summary>
        private static decimal amount(decimal price, int quantity, decimal unit_price)
        {
            if (unit_price == 0)
                return price;
            return Math.Round(unit_price * (quantity == 0 ? 1000 : quantity) / 1000, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// VatInfo is dropped by every item, refund and adjustment call that ends here, so no
        /// per-VAT totals are kept. A real fiscal printer validates VatInfo against its VAT table
        /// and books each amount under that rate.
        /// </summary>
        private int item(string description, decimal sum, string text)
        {
            return print(RECEIPT, () =>
            {
                p.total += sum;
                p.last_item = sum;
                return string.Format("{0} {1} {2}", description, text, money(sum));
            });
        }

        public int PrintRecItem(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            return item(Description, amount(Price, Quantity, UnitPrice), string.Format("{0}{1} x {2} =", (Quantity / 1000m).ToString(CultureInfo.InvariantCulture), UnitName, money(UnitPrice)));
        }

        public int PrintRecItemVoid(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName)
        {
            return item(Description, -amount(Price, Quantity, UnitPrice), "VOID");
        }

        public int PrintRecItemRefund(string Description, decimal Amount, int Quantity, int VatInfo, decimal UnitAmount, string UnitName)
        {
            return item(Description, -amount(Amount, Quantity, UnitAmount), "REFUND");
        }

        public int PrintRecItemRefundVoid(string Description, decimal Amount, int Quantity, int VatInfo, decimal UnitAmount, string UnitName)
        {
            return item(Description, amount(Amount, Quantity, UnitAmount), "REFUND VOID");
        }

        public int PrintRecItemFuel(string Description, decimal Price, int Quantity, int VatInfo, decimal UnitPrice, string UnitName, decimal SpecialTax, string SpecialTaxName)
        {
            return item(Description, amount(Price, Quantity, UnitPrice), SpecialTaxName);
        }

        public int PrintRecItemFuelVoid(string Description, decimal Price, int VatInfo, decimal SpecialTax)
        {
            return item(Description, -Price, "VOID");
        }

        public int PrintRecRefund(string Description, decimal Amount, int VatInfo)
        {
            return item(Description, -Amount, "REFUND");
        }

        public int PrintRecRefundVoid(string Description, decimal Amount, int VatInfo)
        {
            return item(Description, Amount, "REFUND VOID");
        }

        public int PrintRecCash(decimal Amount)
        {
            return item("CASH", Amount, "");
        }

        /// <summary>
        /// Amounts count as given, percentages of the basis; discounts lower the total.
        /// </summary>
        private int adjust(int type, string description, decimal value, decimal basis, int sign)
        {
            decimal sum;
            switch (type)
            {
                case (int)OPOSFiscalPrinterConstants.FPTR_AT_AMOUNT_DISCOUNT: sum = -value; break;
                case (int)OPOSFiscalPrinterConstants.FPTR_AT_AMOUNT_SURCHARGE: sum = value; break;
                case (int)OPOSFiscalPrinterConstants.FPTR_AT_PERCENTAGE_DISCOUNT: sum = -Math.Round(basis * value / 100, 2, MidpointRounding.AwayFromZero); break;
                case (int)OPOSFiscalPrinterConstants.FPTR_AT_PERCENTAGE_SURCHARGE: sum = Math.Round(basis * value / 100, 2, MidpointRounding.AwayFromZero); break;
                default: return fail(OPOS_Constants.OPOS_E_ILLEGAL);
            }
            return print(RECEIPT, () =>
            {
                p.total += sign * sum;
                return string.Format("{0} {1} {2}", description, name(type, "FPTR_AT_AMOUNT_DISCOUNT", "FPTR_AT_AMOUNT_SURCHARGE", "FPTR_AT_PERCENTAGE_DISCOUNT", "FPTR_AT_PERCENTAGE_SURCHARGE"), money(sign * sum));
            });
        }

        public int PrintRecItemAdjustment(int AdjustmentType, string Description, decimal Amount, int VatInfo)
        {
            return adjust(AdjustmentType, Description, Amount, p == null ? 0 : p.last_item, 1);
        }

        public int PrintRecItemAdjustmentVoid(int AdjustmentType, string Description, decimal Amount, int VatInfo)
        {
            return adjust(AdjustmentType, Description, Amount, p == null ? 0 : p.last_item, -1);
        }

        public int PrintRecSubtotalAdjustment(int AdjustmentType, string Description, decimal Amount)
        {
            return adjust(AdjustmentType, Description, Amount, p == null ? 0 : p.total, 1);
        }

        public int PrintRecSubtotalAdjustVoid(int AdjustmentType, decimal Amount)
        {
            return adjust(AdjustmentType, "", Amount, p == null ? 0 : p.total, -1);
        }

        /// <summary>
        /// VatAdjustment is "vat,amount;vat,amount": the amounts are adjusted together.
        /// </summary>
        private int package(int type, string description, string vat_adjustment, int sign)
        {
            decimal sum = 0;
            foreach (string pair in vat_adjustment.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = pair.Split(',');
                sum += decimal.Parse(f[f.Length - 1], CultureInfo.InvariantCulture);
            }
            return adjust(type, description, sum, p == null ? 0 : p.total, sign);
        }

        public int PrintRecPackageAdjustment(int AdjustmentType, string Description, string VatAdjustment)
        {
            return package(AdjustmentType, Description, VatAdjustment, 1);
        }

        public int PrintRecPackageAdjustVoid(int AdjustmentType, string VatAdjustment)
        {
            return package(AdjustmentType, "", VatAdjustment, -1);
        }

        public int PrintRecSubtotal(decimal Amount)
        {
            return print(RECEIPT, () => "SUBTOTAL " + money(p.total));
        }

        /// <summary>
        /// A payment; a payment of 0 settles what is left. Once paid covers the total the receipt
        /// is ending.
        /// </summary>
        private int pay(decimal payment, string description)
        {
            return print(new int[] { RECEIPT, RECEIPT_TOTAL }, () =>
            {
                if (payment == 0)
                    payment = Math.Max(p.total - p.paid, 0);
                p.paid += payment;
                p.state = p.paid >= p.total ? RECEIPT_ENDING : RECEIPT_TOTAL;
                return string.Format("TOTAL {0}  PAID {1} {2}", money(p.total), description, money(payment));
            });
        }

        public int PrintRecTotal(decimal Total, decimal Payment, string Description)
        {
            // Total is ignored, although CheckTotal starts out true. In UnifiedPOS, with
            // CheckTotal set, a Total that differs from the printer's own total makes the call
            // fail.
            return pay(Payment, Description);
        }

        public int PrintRecNotPaid(string Description, decimal Amount)
        {
            return pay(Amount, "NOT PAID " + Description);
        }

        public int PrintRecVoid(string Description)
        {
            return print(new int[] { RECEIPT, RECEIPT_TOTAL }, () =>
            {
                p.voided = true;
                p.state = RECEIPT_ENDING;
                return "*** RECEIPT VOID *** " + Description;
            });
        }

        public int PrintRecMessage(string Message)
        {
            return print(in_receipt, () => Message);
        }

        public int PrintRecTaxID(string TaxID)
        {
            return print(in_receipt, () => "TAX ID " + TaxID);
        }

        /// <summary>
        /// Ends a paid receipt (a cash in or out receipt needs no payment) and numbers it.
        /// </summary>
        public int EndFiscalReceipt(bool PrintHeader)
        {
            bool cash = p != null && p.state == RECEIPT && (p.receipt_type == (int)OPOSFiscalPrinterConstants.FPTR_RT_CASH_IN || p.receipt_type == (int)OPOSFiscalPrinterConstants.FPTR_RT_CASH_OUT);
            return print(cash ? RECEIPT : RECEIPT_ENDING, () =>
            {
                p.state = MONITOR;
                if (p.voided)
                    return "--- END (VOID) ---";
                int no = p.receipt_type == (int)OPOSFiscalPrinterConstants.FPTR_RT_REFUND ? ++p.refund_no : ++p.receipt_no;
                if (p.receipt_type == (int)OPOSFiscalPrinterConstants.FPTR_RT_SIMPLE_INVOICE)
                    p.invoice_next++;
                p.daily_total += p.receipt_type == (int)OPOSFiscalPrinterConstants.FPTR_RT_REFUND ? -p.total : p.total;
                p.last_total = p.total;
                p.last_paid = p.paid;
                p.change = Math.Max(p.paid - p.total, 0);
                return string.Format("--- END #{0}  CHANGE {1} ---", no, money(p.change));
            });
        }

        // ---- other documents ----

        public int BeginNonFiscal()
        {
            return print(MONITOR, () => { p.state = NONFISCAL; return "--- NON-FISCAL ---"; });
        }

        public int PrintNormal(int Station, string Data)
        {
            return print(new int[] { NONFISCAL, RECEIPT }, () => Data);
        }

        public int EndNonFiscal()
        {
            return print(NONFISCAL, () => { p.state = MONITOR; return "--- END NON-FISCAL ---"; });
        }

        public int BeginFiscalDocument(int DocumentAmount)
        {
            return print(MONITOR, () => { p.state = DOCUMENT; return "--- FISCAL DOCUMENT " + DocumentAmount + " ---"; });
        }

        public int PrintFiscalDocumentLine(string DocumentLine)
        {
            return print(DOCUMENT, () => DocumentLine);
        }

        public int EndFiscalDocument()
        {
            return print(DOCUMENT, () => { p.state = MONITOR; return "--- END FISCAL DOCUMENT ---"; });
        }

        public int BeginFixedOutput(int Station, int DocumentType)
        {
            return print(MONITOR, () => { p.state = FIXED_OUTPUT; return "--- FIXED OUTPUT " + DocumentType + " ---"; });
        }

        public int PrintFixedOutput(int DocumentType, int LineNumber, string Data)
        {
            return print(FIXED_OUTPUT, () => Data);
        }

        public int EndFixedOutput()
        {
            return print(FIXED_OUTPUT, () => { p.state = MONITOR; return "--- END FIXED OUTPUT ---"; });
        }

        public int BeginItemList(int VatID)
        {
            return print(MONITOR, () => { p.state = ITEM_LIST; return "--- ITEM LIST ---"; });
        }

        public int VerifyItem(string ItemName, int VatID)
        {
            return print(ITEM_LIST, () => ItemName);
        }

        public int EndItemList()
        {
            return print(ITEM_LIST, () => { p.state = MONITOR; return "--- END ITEM LIST ---"; });
        }

        public int BeginTraining()
        {
            return print(MONITOR, () => { TrainingModeActive = true; return "--- TRAINING ---"; });
        }

        public int EndTraining()
        {
            return print(MONITOR, () => { TrainingModeActive = false; return "--- END TRAINING ---"; });
        }

        // There is no slip station, so nothing can be inserted or removed.
        public int BeginInsertion(int Timeout)
        {
            int rc = ready();
            return rc != 0 ? rc : fail(OPOS_Constants.OPOS_E_ILLEGAL);
        }

        public int EndInsertion() { return BeginInsertion(0); }
        public int BeginRemoval(int Timeout) { return BeginInsertion(0); }
        public int EndRemoval() { return BeginInsertion(0); }

        public int PrintDuplicateReceipt()
        {
            return print(MONITOR, () => "DUPLICATE OF RECEIPT #" + p.receipt_no);
        }

        // ---- reports ----

        public int PrintXReport()
        {
            return print(MONITOR, () => "X REPORT  DAILY TOTAL " + money(p.daily_total));
        }

        public int PrintZReport()
        {
            return print(MONITOR, () =>
            {
                string line = string.Format("Z REPORT #{0}  DAILY TOTAL {1}", ++p.z_no, money(p.daily_total));
                p.daily_total = 0;
                return line;
            });
        }

        public int PrintReport(int ReportType, string StartNum, string EndNum)
        {
            return print(MONITOR, () => string.Format("REPORT {0} {1} - {2}", name(ReportType, "FPTR_RT_ORDINAL", "FPTR_RT_DATE"), StartNum, EndNum));
        }

        public int PrintPeriodicTotalsReport(string Date1, string Date2)
        {
            return print(MONITOR, () => string.Format("PERIODIC TOTALS {0} - {1}", Date1, Date2));
        }

        public int PrintPowerLossReport()
        {
            return print(MONITOR, () => "POWER LOSS REPORT");
        }

        // ---- data, VAT, date, setup ----

        public int GetData(int DataItem, ref int OptArgs, ref string Data)
        {
            // Only the current total and the receipt number are served; any other DataItem gives
            // OPOS_E_ILLEGAL. UnifiedPOS defines many more data items for this call.
            int rc = ready();
            if (rc != 0)
                return rc;
            switch (DataItem)
            {
                case (int)OPOSFiscalPrinterConstants.FPTR_GD_CURRENT_TOTAL: Data = money(p.total); break;
                case (int)OPOSFiscalPrinterConstants.FPTR_GD_RECEIPT_NUMBER: Data = p.receipt_no.ToString(); break;
                default: return fail(OPOS_Constants.OPOS_E_ILLEGAL);
            }
            return ok();
        }

        public int GetTotalizer(int VatID, int OptArgs, ref string Data)
        {
            int rc = ready();
            if (rc != 0)
                return rc;
            // VatID and OptArgs are ignored, so the answer is always the day's running total. In
            // UnifiedPOS the totalizer chosen depends on these arguments and TotalizerType.
            Data = money(p.daily_total);
            return ok();
        }

        public int SetVatValue(int VatID, string VatValue)
        {
            int rc = ready(MONITOR), rate;
            if (rc != 0)
                return rc;
            if (!int.TryParse(VatValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out rate) || VatID < 1 || VatID > NumVatRates)
                return fail(OPOS_Constants.OPOS_E_ILLEGAL);
            p.vat_pending[VatID] = rate;
            return ok();
        }

        public int SetVatTable()
        {
            return print(MONITOR, () =>
            {
                foreach (KeyValuePair<int, int> v in p.vat_pending)
                    p.vat[v.Key] = v.Value;
                p.vat_pending.Clear();
                return "VAT TABLE " + string.Join(" ", p.vat.OrderBy(v => v.Key).Select(v => v.Key + "=" + v.Value));
            });
        }

        public int GetVatEntry(int VatID, int OptArgs, ref int VatRate)
        {
            int rc = ready();
            if (rc != 0)
                return rc;
            if (!p.vat.TryGetValue(VatID, out VatRate))
                return fail(OPOS_Constants.OPOS_E_ILLEGAL);
            return ok();
        }

        /// <summary>
        /// Dates go both ways as "ddMMyyyyHHmm".
        /// </summary>
        public int SetDate(string Date)
        {
            int rc = ready(MONITOR);
            if (rc != 0)
                return rc;
            DateTime d;
            if (!DateTime.TryParseExact(Date, "ddMMyyyyHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return fail(OPOS_Constants.OPOS_E_ILLEGAL);
            p.clock = d - DateTime.Now;
            return ok();
        }

        public int GetDate(ref string Date)
        {
            int rc = ready();
            if (rc != 0)
                return rc;
            Date = (DateTime.Now + p.clock).ToString("ddMMyyyyHHmm", CultureInfo.InvariantCulture);
            return ok();
        }

        public int SetHeaderLine(int LineNumber, string Text, bool DoubleWidth)
        {
            // The line is only journaled, not stored for later receipts. LineNumber is not checked
            // against NumHeaderLines, where a real printer rejects an out-of-range line with
            // OPOS_E_ILLEGAL. SetTrailerLine behaves the same way.
            return print(MONITOR, () => string.Format("HEADER {0}: {1}", LineNumber, Text));
        }

        public int SetTrailerLine(int LineNumber, string Text, bool DoubleWidth)
        {
            return print(MONITOR, () => string.Format("TRAILER {0}: {1}", LineNumber, Text));
        }

        public int SetPOSID(string POSID, string CashierID)
        {
            return print(MONITOR, () => string.Format("POS {0} CASHIER {1}", POSID, CashierID));
        }

        public int SetStoreFiscalID(string ID)
        {
            return print(MONITOR, () => "STORE FISCAL ID " + ID);
        }

        public int SetCurrency(int NewCurrency)
        {
            // This succeeds even though CapSetCurrency stays false and ActualCurrency never
            // changes. In UnifiedPOS a printer without that capability rejects the call with
            // OPOS_E_ILLEGAL.
            return print(MONITOR, () => "CURRENCY " + NewCurrency);
        }

        // ---- statistics: "name=value" pairs; a name ending in "_" (or none) stands for all that
        // start with it ----

        private IEnumerable<string> stat_names(string names)
        {
            if (names.Length == 0 || names.EndsWith("_"))
                return p.stats.Keys.Where(k => k.StartsWith(names)).ToList();
            return names.Split(',');
        }

        public int ResetStatistics(string StatisticsBuffer)
        {
            int rc = ready();
            if (rc != 0)
                return rc;
            foreach (string name in stat_names(StatisticsBuffer))
                p.stats[name] = "0";
            return ok();
        }

        public int RetrieveStatistics(ref string pStatisticsBuffer)
        {
            int rc = ready();
            if (rc != 0)
                return rc;
            string value;
            // The buffer holds plain comma-separated "name=value" pairs. UnifiedPOS statistics are
            // exchanged as an XML document instead.
            pStatisticsBuffer = string.Join(",", stat_names(pStatisticsBuffer).Select(n => n + "=" + (p.stats.TryGetValue(n, out value) ? value : "")));
            return ok();
        }

        public int UpdateStatistics(string StatisticsBuffer)
        {
            int rc = ready();
            if (rc != 0)
                return rc;
            foreach (string pair in StatisticsBuffer.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                foreach (string name in stat_names(pair.Substring(0, i)))
                    p.stats[name] = pair.Substring(i + 1);
            }
            return ok();
        }

        // ---- DirectIO ----

        /// <summary>
        /// Function 9 runs the service command given in pData, function 1 the command string;
        /// anything else is only journaled. In AsyncMode the reply comes through DirectIOEvent.
        /// </summary>
        public int DirectIO(int Command, ref int pData, ref string pString)
        {
            // Allowed once the device is open: FP Server reads the printer's settings before the claim.
            if (State == (int)OPOS_Constants.OPOS_S_CLOSED)
                return fail(OPOS_Constants.OPOS_E_CLOSED);
            int rc = 0, data = pData;
            string text = pString ?? "";
            if (Command == 9)
                rc = service(ref data, ref text);
            else if (Command == 1)
                rc = command(ref text);
            else
                jrn(string.Format("DIRECTIO {0} {1} {2}", Command, data, text));
            if (rc != 0)
                return rc;
            if (AsyncMode)
                raise(() => DirectIOEvent?.Invoke(Command, ref data, ref text));
            else
            {
                pData = data;
                pString = text;
            }
            return ok();
        }

        private int service(ref int data, ref string text)
        {
            switch (data)
            {
                case DIO_CMD_READ_REG_STRING:
                    object v = reg(text);
                    if (v == null)
                        return fail(OPOS_Constants.OPOS_E_FAILURE);
                    text = v.ToString();
                    int.TryParse(text, out data);
                    break;
                case DIO_CMD_LAST_ERR:
                    data = last_err;
                    text = last_err == 0 ? "" : ((OPOSFiscalPrinterConstants)last_err).ToString();
                    break;
                case DIO_CMD_SET_CLIENT:
                    p.dio[data] = text;
                    text = (++p.client_no).ToString();
                    break;
                case DIO_CMD_READ_EJ:
                    // "<what to read>>file": the journal goes to the file.
                    int i = text.IndexOf('>');
                    if (i != -1)
                        File.WriteAllLines(text.Substring(i + 1), p.journal);
                    break;
                default:
                    p.dio[data] = text;
                    break;
            }
            return (int)OPOS_Constants.OPOS_SUCCESS;
        }

        /// <summary>
        /// "q": last sales and refund receipt numbers; "r": the last receipt's total, paid and
        /// change (at offset 56, 11 wide); "p": next invoice number and range end; "P&lt;start&gt;;&lt;end&gt;"
        /// sets the invoice range. Any other command (display lines, reports, operator, duplicates)
        /// is printed.
        /// </summary>
        private int command(ref string text)
        {
            if (text == "q")
                text = string.Format("{0};{1}", p.receipt_no, p.refund_no);
            else if (text == "r")
                text = string.Format("{0,28}{1,28}{2,11};", money(p.last_total), money(p.last_paid), money(p.change));
            else if (text == "p")
                text = string.Format("{0:0000000000};{1:0000000000}", p.invoice_next, p.invoice_end);
            else if (text.StartsWith("P"))
            {
                string[] f = text.Substring(1).Split(';');
                long start, end;
                if (f.Length != 2 || !long.TryParse(f[0], out start) || !long.TryParse(f[1], out end) || start > end)
                    return fail(OPOS_Constants.OPOS_E_ILLEGAL);
                p.invoice_next = start;
                p.invoice_end = end;
                jrn(string.Format("INVOICE RANGE {0} - {1}", start, end));
            }
            else
                jrn(text);
            return (int)OPOS_Constants.OPOS_SUCCESS;
        }

        // ---- plain properties with the usual defaults ----

        public bool CoverOpen { get { return Convert.ToString(reg("CoverOpen")) == "1"; } }
        public bool RecEmpty { get { return Convert.ToString(reg("RecEmpty")) == "1"; } }
        public bool RecNearEnd { get; private set; }
        public bool JrnEmpty { get; private set; }
        public bool JrnNearEnd { get; private set; }
        public bool SlpEmpty { get; private set; }
        public bool SlpNearEnd { get; private set; }
        public bool DayOpened { get { return p != null && (p.receipt_no + p.refund_no) > 0; } }
        public int NumVatRates { get { return 8; } }
        public int NumHeaderLines { get { return 6; } }
        public int NumTrailerLines { get { return 3; } }
        public int DescriptionLength { get { return 32; } }
        public int MessageLength { get { return 40; } }
        public int AmountDecimalPlaces { get { return 2; } }
        public int QuantityDecimalPlaces { get { return 3; } }
        public int QuantityLength { get { return 10; } }
        public int RemainingFiscalMemory { get; private set; }
        public string ReservedWord { get { return "TOTAL"; } }
        public string PredefinedPaymentLines { get { return "0,1,2,3"; } }
        public int ServiceObjectVersion { get { return 1012000; } }
        public string ServiceObjectDescription { get { return "OPOS fiscal printer stand-in"; } }
        public int ActualCurrency { get; private set; }
        public int CountryCode { get; private set; }
        public int ContractorId { get; set; }
        public int DateType { get; set; }
        public int SlipSelection { get; set; }
        public int TotalizerType { get; set; }
        public bool DuplicateReceipt { get; set; }
        public bool FlagWhenIdle { get; set; }
        public string AdditionalHeader { get; set; }
        public string AdditionalTrailer { get; set; }
        public string ChangeDue { get; set; }
        public int ErrorLevel { get; private set; }
        public int ErrorOutID { get; private set; }
        public int ErrorState { get; private set; }
        public int ErrorStation { get; private set; }
        public string ErrorString { get; private set; }
        public int CapPowerReporting { get; private set; }
        public bool CapStatisticsReporting { get { return true; } }
        public bool CapUpdateStatistics { get { return true; } }
        public bool CapAdditionalHeader { get; private set; }
        public bool CapAdditionalLines { get { return true; } }
        public bool CapAdditionalTrailer { get; private set; }
        public bool CapAmountAdjustment { get { return true; } }
        public bool CapChangeDue { get; private set; }
        public bool CapCheckTotal { get { return true; } }
        public bool CapCoverSensor { get { return true; } }
        public bool CapDoubleWidth { get; private set; }
        public bool CapDuplicateReceipt { get { return true; } }
        public bool CapEmptyReceiptIsVoidable { get { return true; } }
        public bool CapFiscalReceiptStation { get; private set; }
        public bool CapFiscalReceiptType { get { return true; } }
        public bool CapFixedOutput { get { return true; } }
        public bool CapHasVatTable { get { return true; } }
        public bool CapIndependentHeader { get; private set; }
        public bool CapItemList { get { return true; } }
        public bool CapJrnEmptySensor { get; private set; }
        public bool CapJrnNearEndSensor { get; private set; }
        public bool CapJrnPresent { get { return true; } }
        public bool CapMultiContractor { get; private set; }
        public bool CapNonFiscalMode { get { return true; } }
        public bool CapOnlyVoidLastItem { get; private set; }
        public bool CapOrderAdjustmentFirst { get; private set; }
        public bool CapPackageAdjustment { get { return true; } }
        public bool CapPercentAdjustment { get { return true; } }
        public bool CapPositiveAdjustment { get { return true; } }
        public bool CapPositiveSubtotalAdjustment { get { return true; } }
        public bool CapPostPreLine { get { return true; } }
        public bool CapPowerLossReport { get { return true; } }
        public bool CapPredefinedPaymentLines { get { return true; } }
        public bool CapRecEmptySensor { get { return true; } }
        public bool CapRecNearEndSensor { get; private set; }
        public bool CapRecPresent { get { return true; } }
        public bool CapReceiptNotPaid { get { return true; } }
        public bool CapRemainingFiscalMemory { get; private set; }
        public bool CapReservedWord { get { return true; } }
        public bool CapSetCurrency { get; private set; }
        public bool CapSetHeader { get { return true; } }
        public bool CapSetPOSID { get { return true; } }
        public bool CapSetStoreFiscalID { get { return true; } }
        public bool CapSetTrailer { get { return true; } }
        public bool CapSetVatTable { get { return true; } }
        public bool CapSlpEmptySensor { get; private set; }
        public bool CapSlpFiscalDocument { get; private set; }
        public bool CapSlpFullSlip { get; private set; }
        public bool CapSlpNearEndSensor { get; private set; }
        public bool CapSlpPresent { get; private set; }
        public bool CapSlpValidation { get; private set; }
        public bool CapSubAmountAdjustment { get { return true; } }
        public bool CapSubPercentAdjustment { get { return true; } }
        public bool CapSubtotal { get { return true; } }
        public bool CapTotalizerType { get { return true; } }
        public bool CapTrainingMode { get { return true; } }
        public bool CapValidateJournal { get; private set; }
        public bool CapXReport { get { return true; } }
    }
}
