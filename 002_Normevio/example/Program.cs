// Example host for the OPOS Bridge: does the part of POS for .NET that an application relies on,
// and no more. It finds the FiscalPrinter service object named "OPOS Bridge" in the bridge
// assembly, creates it with the OPOS device name from the command line as its DevicePath, and
// prints a receipt with two items and a payment through it.
using System;
using System.Linq;
using System.Reflection;
using Microsoft.PointOfService;

namespace Normevio.Example
{
    class Program
    {
        static int Main(string[] args)
        {
            Type so = Assembly.Load("Normevio").GetTypes().First(t => t.GetCustomAttributes(typeof(ServiceObjectAttribute), false)
                .Cast<ServiceObjectAttribute>().Any(a => a.DeviceType == DeviceType.FiscalPrinter && a.Name == "OPOS Bridge"));
            FiscalPrinter fp = (FiscalPrinter)Activator.CreateInstance(so);
            fp.DevicePath = args.Length > 0 ? args[0] : "";
            try
            {
                fp.Open();
                fp.Claim(1000);
                fp.DeviceEnabled = true;
                fp.BeginFiscalReceipt(true);
                fp.PrintRecItem("Bread", 0, 2000, 1, 1.20m, "pc");
                fp.PrintRecItem("Milk", 0, 1000, 1, 0.99m, "l");
                Console.WriteLine("Total: {0}", fp.GetData(FiscalData.CurrentTotal, 0).Data);
                fp.PrintRecTotal(0, 5m, "Cash");
                Console.WriteLine("Printer state: {0}", fp.PrinterState);
                fp.EndFiscalReceipt(true);
                fp.Close();
                return 0;
            }
            catch (PosControlException ex)
            {
                Console.WriteLine("{0} (ErrorCode {1}, ErrorCodeExtended {2})", ex.Message, ex.ErrorCode, ex.ErrorCodeExtended);
                return 1;
            }
        }
    }
}
