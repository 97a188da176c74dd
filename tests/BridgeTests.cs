using System;
using System.Collections.Generic;
using Microsoft.PointOfService;
using Microsoft.Win32;
using Normevio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The OPOS Bridge as a POS for .NET application drives it, on the OPOS driver stand-in.
    /// </summary>
    public class BridgeTests
    {
        /// <summary>
        /// Every test starts from freshly seeded registry values and a reset printer, so
        /// PrinterState is Monitor and no receipt is open.
        /// </summary>
        static FiscalPrinter Enabled(string device = "normeviofp")
        {
            Seed.Init();
            FiscalPrinter fp = new ClassOPOSBridge();
            fp.DevicePath = device;
            fp.Open();
            fp.Claim(1000);
            fp.DeviceEnabled = true;
            fp.ResetPrinter();
            return fp;
        }

        [Fact]
        public void A_receipt_total_comes_back_through_the_bridge()
        {
            FiscalPrinter fp = Enabled();
            fp.BeginFiscalReceipt(true);
            // UPOS quantities are in thousandths, so 2000 is two pieces: 2 × 1.20 = 2.40.
            fp.PrintRecItem("Bread", 0, 2000, 1, 1.20m, "pc");
            fp.PrintRecItemAdjustment((FiscalAdjustment)3, "10%", 10, 1);
            // The 10% adjustment takes 0.24 off 2.40, giving 2.16.
            Assert.Equal("2.16", fp.GetData(FiscalData.CurrentTotal, 0).Data);
            // Paying 5 covers the 2.16 total, so the receipt waits for EndFiscalReceipt.
            fp.PrintRecTotal(0, 5, "Cash");
            Assert.Equal(FiscalPrinterState.FiscalReceiptEnding, fp.PrinterState);
            fp.EndFiscalReceipt(true);
            Assert.Equal(FiscalPrinterState.Monitor, fp.PrinterState);
            fp.Close();
        }

        [Fact]
        public void Driver_errors_arrive_as_PosControlException_with_the_codes()
        {
            FiscalPrinter unknown = new ClassOPOSBridge();
            unknown.DevicePath = "nosuch";
            PosControlException ex = Assert.Throws<PosControlException>(() => unknown.Open());
            Assert.Equal(ErrorCode.NoExist, ex.ErrorCode);
            // Bridge messages read "Fiscal Printer error: ", then the result name, "; " and the
            // driver's own text.
            Assert.Equal("Fiscal Printer error: NOEXIST; OPOS_OR_REGBADNAME", ex.Message);

            FiscalPrinter fp = Enabled();
            // No receipt is open, so the driver refuses with the extended code named
            // OPOS_EFPTR_WRONG_STATE.
            ex = Assert.Throws<PosControlException>(() => fp.EndFiscalReceipt(true));
            Assert.Equal(ErrorCode.Extended, ex.ErrorCode);
            Assert.Equal(207, ex.ErrorCodeExtended);
            Assert.EndsWith("; OPOS_EFPTR_WRONG_STATE", ex.Message);
            fp.Close();
            Assert.Equal(ErrorCode.Closed, Assert.Throws<PosControlException>(() => fp.BeginNonFiscal()).ErrorCode);
        }

        [Fact]
        public void Driver_events_arrive_as_POS_for_NET_events_and_the_answers_go_back()
        {
            FiscalPrinter fp = Enabled();
            fp.AsyncMode = true;
            List<string> seen = new List<string>();
            fp.OutputCompleteEvent += (s, e) => seen.Add("done " + e.OutputId);
            fp.DirectIOEvent += (s, e) => seen.Add("dio " + e.EventNumber + " " + e.Object);
            fp.ErrorEvent += (s, e) =>
            {
                seen.Add("error " + e.ErrorCodeExtended);
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Seed.device_key + "normeviofp"))
                    k.DeleteValue("CoverOpen");
                e.ErrorResponse = ErrorResponse.Retry;
            };
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Seed.device_key + "normeviofp"))
                k.SetValue("CoverOpen", "1");
            fp.BeginNonFiscal();
            fp.DirectIO(9, 9, "Country");
            Assert.Equal(new[] { "error 201", "done 1", "dio 9 BA" }, seen);

            // While frozen, the completion is queued. Unfreezing delivers it as the fourth event.
            fp.FreezeEvents = true;
            fp.EndNonFiscal();
            Assert.Equal(3, seen.Count);
            fp.FreezeEvents = false;
            Assert.Equal("done 2", seen[3]);
            fp.Close();

            // Closing with an asynchronous output pending and no handlers attached must not throw.
            FiscalPrinter quiet = Enabled();
            quiet.AsyncMode = true;
            quiet.BeginNonFiscal();
            quiet.Close();
        }

        [Fact]
        public void An_unanswered_error_is_cleared_and_power_notify_reports_online()
        {
            FiscalPrinter fp = Enabled();
            // UPOS lets PowerNotify change only while the device is disabled. Enabling afterwards
            // reports the online status.
            fp.DeviceEnabled = false;
            fp.PowerNotify = (PowerNotification)1;
            int status = 0;
            fp.StatusUpdateEvent += (s, e) => status = e.Status;
            fp.DeviceEnabled = true;
            Assert.Equal(2001, status);

            fp.AsyncMode = true;
            bool done = false;
            fp.OutputCompleteEvent += (s, e) => done = true;
            // Clear drops the pending output, so no OutputCompleteEvent comes and the state
            // returns to Monitor.
            fp.ErrorEvent += (s, e) => e.ErrorResponse = ErrorResponse.Clear;
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Seed.device_key + "normeviofp"))
                k.SetValue("RecEmpty", "1");
            try
            {
                fp.BeginNonFiscal();
            }
            finally
            {
                // RecEmpty is removed even on failure, so later tests get a printer with paper.
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Seed.device_key + "normeviofp"))
                    k.DeleteValue("RecEmpty");
            }
            Assert.False(done);
            Assert.Equal(FiscalPrinterState.Monitor, fp.PrinterState);
            fp.Close();
        }

        [Fact]
        public void Version_and_statistics_are_mapped_as_described()
        {
            FiscalPrinter fp = Enabled();
            Assert.Equal(new Version(1, 12, 0, 2), fp.ServiceObjectVersion);
            Assert.Equal("POSfor.Net Bridge to: OPOS fiscal printer stand-in", fp.ServiceObjectDescription);
            fp.UpdateStatistics(new[] { new Statistic("U_A", 1), new Statistic("M_B", 2) });
            Assert.Equal("U_A=1,M_B=2", fp.RetrieveStatistics(new[] { "U_A", "M_B" }));
            // Only statistics in the Upos category are reset: U_A drops to 0 and M_B keeps its
            // value.
            fp.ResetStatistics(StatisticCategories.Upos);
            Assert.Equal("U_A=0", fp.RetrieveStatistics(StatisticCategories.Upos));
            fp.UpdateStatistics(StatisticCategories.Manufacturer, 7);
            Assert.Equal("M_B=7", fp.RetrieveStatistic("M_B"));
            Assert.Equal(new[] { "0", "1", "2", "3" }, fp.PredefinedPaymentLines);
            fp.Close();
        }
    }
}
