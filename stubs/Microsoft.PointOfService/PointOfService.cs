// STAND-IN: the part of POS for .NET (Microsoft.PointOfService) that the OPOS Bridge service object
// is built against. POS for .NET is the host that loads service objects and is not available on
// these machines; here are only the types the bridge uses: the abstract FiscalPrinter with exactly
// the members the bridge overrides, the attribute that names a service object, the exception, the
// event types and the enums the bridge casts to. ErrorCode, ErrorLocus and ErrorResponse keep the
// OPOS numbers, as in POS for .NET.
using System;
using System.Collections.Generic;

namespace Microsoft.PointOfService
{
    public enum DeviceType { FiscalPrinter }
    /// <summary>
    /// Only five result codes are named in this stub; POS for .NET's ErrorCode also names the rest
    /// of the OPOS codes, such as Claimed, Illegal, Offline, Timeout and Busy, each with its OPOS
    /// number.
    /// </summary>
    public enum ErrorCode { Success = 0, Closed = 101, NoExist = 109, Failure = 111, Extended = 114 }
    /// <summary>
    /// This stub's ErrorLocus has no members, so any value cast to it has no name; POS for .NET
    /// names Output, Input and InputData.
    /// </summary>
    public enum ErrorLocus { }
    /// <summary>
    /// ContinueInput is missing in this stub; POS for .NET's ErrorResponse has it beside Retry and
    /// Clear.
    /// </summary>
    public enum ErrorResponse { Retry = 11, Clear = 12 }
    public enum StatisticCategories { Manufacturer = 1, Upos = 2 }
    /// <summary>
    /// Only two printer states are named in this stub; POS for .NET's FiscalPrinterState also names
    /// the other states, such as FiscalReceipt and FiscalReceiptTotal, which lie between these two
    /// numbers.
    /// </summary>
    public enum FiscalPrinterState { Monitor = 1, FiscalReceiptEnding = 4 }
    /// <summary>
    /// These enums have no named members in this stub, so the bridge's values reach it only as bare
    /// numbers; the POS for .NET enums name their values.
    /// </summary>
    public enum FiscalAdjustment { }
    public enum FiscalAdjustmentType { }
    public enum FiscalContractorId { }
    public enum FiscalCountryCodes { }
    public enum FiscalCurrency { }
    /// <summary>
    /// Only CurrentTotal is named in this stub; POS for .NET's FiscalData names the other data
    /// items that GetData can read too.
    /// </summary>
    public enum FiscalData { CurrentTotal = 1 }
    public enum FiscalDateType { }
    public enum FiscalErrorLevel { }
    public enum FiscalMessageType { }
    public enum FiscalPrinterStations { }
    public enum FiscalReceiptStation { }
    public enum FiscalReceiptType { }
    public enum FiscalSlipSelection { }
    public enum FiscalTotalizer { }
    public enum FiscalTotalizerType { }
    public enum ReportType { }
    public enum HealthCheckLevel { }
    public enum ControlState { }
    public enum PowerNotification { }
    public enum PowerReporting { }
    public enum PowerState { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceObjectAttribute : Attribute
    {
        public ServiceObjectAttribute(DeviceType deviceType, string name, string description, int uposMajorVersion, int uposMinorVersion)
        {
            DeviceType = deviceType;
            Name = name;
            Description = description;
        }
        public DeviceType DeviceType { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
    }

    public class PosControlException : Exception
    {
        public PosControlException(string message, ErrorCode errorCode) : this(message, errorCode, 0) { }
        public PosControlException(string message, ErrorCode errorCode, int errorCodeExtended) : base(message)
        {
            ErrorCode = errorCode;
            ErrorCodeExtended = errorCodeExtended;
        }
        public ErrorCode ErrorCode { get; private set; }
        public int ErrorCodeExtended { get; private set; }
    }

    public class DirectIOEventArgs : EventArgs
    {
        public DirectIOEventArgs(int eventNumber, int data, object obj)
        {
            EventNumber = eventNumber;
            Data = data;
            Object = obj;
        }
        public int EventNumber { get; private set; }
        public int Data { get; set; }
        public object Object { get; set; }
    }

    public class DeviceErrorEventArgs : EventArgs
    {
        public DeviceErrorEventArgs(ErrorCode errorCode, int errorCodeExtended, ErrorLocus errorLocus, ErrorResponse errorResponse)
        {
            ErrorCode = errorCode;
            ErrorCodeExtended = errorCodeExtended;
            ErrorLocus = errorLocus;
            ErrorResponse = errorResponse;
        }
        public ErrorCode ErrorCode { get; private set; }
        public int ErrorCodeExtended { get; private set; }
        public ErrorLocus ErrorLocus { get; private set; }
        public ErrorResponse ErrorResponse { get; set; }
    }

    public class OutputCompleteEventArgs : EventArgs
    {
        public OutputCompleteEventArgs(int outputId) { OutputId = outputId; }
        public int OutputId { get; private set; }
    }

    public class StatusUpdateEventArgs : EventArgs
    {
        public StatusUpdateEventArgs(int status) { Status = status; }
        public int Status { get; private set; }
    }

    public delegate void DirectIOEventHandler(object sender, DirectIOEventArgs e);
    public delegate void DeviceErrorEventHandler(object sender, DeviceErrorEventArgs e);
    public delegate void OutputCompleteEventHandler(object sender, OutputCompleteEventArgs e);
    public delegate void StatusUpdateEventHandler(object sender, StatusUpdateEventArgs e);

    public class DirectIOData
    {
        public DirectIOData(int data, object obj)
        {
            Data = data;
            Object = obj;
        }
        public int Data { get; private set; }
        public object Object { get; private set; }
    }

    public class FiscalDataItem
    {
        public FiscalDataItem(string data, int itemOption)
        {
            Data = data;
            ItemOption = itemOption;
        }
        public string Data { get; private set; }
        public int ItemOption { get; private set; }
    }

    public class VatInfo
    {
        public VatInfo(int id, decimal amount)
        {
            Id = id;
            Amount = amount;
        }
        public int Id { get; private set; }
        public decimal Amount { get; private set; }
    }

    public class Statistic
    {
        public Statistic(string name, object value)
        {
            Name = name;
            Value = value;
        }
        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// The part of every device that the host sets: the device path from the configuration.
    /// </summary>
    public abstract class PosCommon
    {
        private string device_path = "";
        public string DevicePath { get { return device_path; } set { device_path = value ?? ""; } }
    }

    public abstract class FiscalPrinter : PosCommon
    {
        public abstract FiscalCurrency ActualCurrency { get; }
        public abstract string AdditionalHeader { get; set; }
        public abstract string AdditionalTrailer { get; set; }
        public abstract int AmountDecimalPlaces { get; }
        public abstract bool AsyncMode { get; set; }
        public abstract void BeginFiscalDocument(int documentAmount);
        public abstract void BeginFiscalReceipt(bool printHeader);
        public abstract void BeginFixedOutput(FiscalReceiptStation station, int documentType);
        public abstract void BeginInsertion(int timeout);
        public abstract void BeginItemList(int vatId);
        public abstract void BeginNonFiscal();
        public abstract void BeginRemoval(int timeout);
        public abstract void BeginTraining();
        public abstract bool CapAdditionalHeader { get; }
        public abstract bool CapAdditionalLines { get; }
        public abstract bool CapAdditionalTrailer { get; }
        public abstract bool CapAmountAdjustment { get; }
        public abstract bool CapChangeDue { get; }
        public abstract bool CapCheckTotal { get; }
        public abstract bool CapCoverSensor { get; }
        public abstract bool CapDoubleWidth { get; }
        public abstract bool CapDuplicateReceipt { get; }
        public abstract bool CapEmptyReceiptIsVoidable { get; }
        public abstract bool CapFiscalReceiptStation { get; }
        public abstract bool CapFiscalReceiptType { get; }
        public abstract bool CapFixedOutput { get; }
        public abstract bool CapHasVatTable { get; }
        public abstract bool CapIndependentHeader { get; }
        public abstract bool CapItemList { get; }
        public abstract bool CapJrnEmptySensor { get; }
        public abstract bool CapJrnNearEndSensor { get; }
        public abstract bool CapJrnPresent { get; }
        public abstract bool CapMultiContractor { get; }
        public abstract bool CapNonFiscalMode { get; }
        public abstract bool CapOnlyVoidLastItem { get; }
        public abstract bool CapOrderAdjustmentFirst { get; }
        public abstract bool CapPackageAdjustment { get; }
        public abstract bool CapPercentAdjustment { get; }
        public abstract bool CapPositiveAdjustment { get; }
        public abstract bool CapPositiveSubtotalAdjustment { get; }
        public abstract bool CapPostPreLine { get; }
        public abstract bool CapPowerLossReport { get; }
        public abstract bool CapPredefinedPaymentLines { get; }
        public abstract bool CapRecEmptySensor { get; }
        public abstract bool CapRecNearEndSensor { get; }
        public abstract bool CapRecPresent { get; }
        public abstract bool CapReceiptNotPaid { get; }
        public abstract bool CapRemainingFiscalMemory { get; }
        public abstract bool CapReservedWord { get; }
        public abstract bool CapSetCurrency { get; }
        public abstract bool CapSetHeader { get; }
        public abstract bool CapSetPosId { get; }
        public abstract bool CapSetStoreFiscalId { get; }
        public abstract bool CapSetTrailer { get; }
        public abstract bool CapSetVatTable { get; }
        public abstract bool CapSlpEmptySensor { get; }
        public abstract bool CapSlpFiscalDocument { get; }
        public abstract bool CapSlpFullSlip { get; }
        public abstract bool CapSlpNearEndSensor { get; }
        public abstract bool CapSlpPresent { get; }
        public abstract bool CapSlpValidation { get; }
        public abstract bool CapSubAmountAdjustment { get; }
        public abstract bool CapSubPercentAdjustment { get; }
        public abstract bool CapSubtotal { get; }
        public abstract bool CapTotalizerType { get; }
        public abstract bool CapTrainingMode { get; }
        public abstract bool CapValidateJournal { get; }
        public abstract bool CapXReport { get; }
        public abstract string ChangeDue { get; set; }
        public abstract bool CheckTotal { get; set; }
        public abstract void ClearError();
        public abstract void ClearOutput();
        public abstract FiscalContractorId ContractorId { get; set; }
        public abstract FiscalCountryCodes CountryCode { get; }
        public abstract bool CoverOpen { get; }
        public abstract FiscalDateType DateType { get; set; }
        public abstract bool DayOpened { get; }
        public abstract int DescriptionLength { get; }
        public abstract bool DuplicateReceipt { get; set; }
        public abstract void EndFiscalDocument();
        public abstract void EndFiscalReceipt(bool printHeader);
        public abstract void EndFixedOutput();
        public abstract void EndInsertion();
        public abstract void EndItemList();
        public abstract void EndNonFiscal();
        public abstract void EndRemoval();
        public abstract void EndTraining();
        public abstract event DeviceErrorEventHandler ErrorEvent;
        public abstract FiscalErrorLevel ErrorLevel { get; }
        public abstract int ErrorOutId { get; }
        public abstract FiscalPrinterState ErrorState { get; }
        public abstract FiscalPrinterStations ErrorStation { get; }
        public abstract string ErrorString { get; }
        public abstract FiscalReceiptStation FiscalReceiptStation { get; set; }
        public abstract FiscalReceiptType FiscalReceiptType { get; set; }
        public abstract bool FlagWhenIdle { get; set; }
        public abstract FiscalDataItem GetData(FiscalData dataItem, int optArgs);
        public abstract DateTime GetDate();
        public abstract string GetTotalizer(int vatId, FiscalTotalizer optArgs);
        public abstract int GetVatEntry(int vatId, int optArgs);
        public abstract bool JrnEmpty { get; }
        public abstract bool JrnNearEnd { get; }
        public abstract int MessageLength { get; }
        public abstract FiscalMessageType MessageType { get; set; }
        public abstract int NumHeaderLines { get; }
        public abstract int NumTrailerLines { get; }
        public abstract int NumVatRates { get; }
        public abstract event OutputCompleteEventHandler OutputCompleteEvent;
        public abstract int OutputId { get; }
        public abstract string PostLine { get; set; }
        public abstract string PreLine { get; set; }
        public abstract string[] PredefinedPaymentLines { get; }
        public abstract void PrintDuplicateReceipt();
        public abstract void PrintFiscalDocumentLine(string documentLine);
        public abstract void PrintFixedOutput(int documentType, int lineNumber, string data);
        public abstract void PrintNormal(FiscalPrinterStations station, string data);
        public abstract void PrintPeriodicTotalsReport(DateTime startingDate, DateTime endingDate);
        public abstract void PrintPowerLossReport();
        public abstract void PrintRecCash(decimal amount);
        public abstract void PrintRecItem(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName);
        public abstract void PrintRecItemAdjustment(FiscalAdjustment adjustmentType, string description, decimal amount, int vatInfo);
        public abstract void PrintRecItemAdjustmentVoid(FiscalAdjustment adjustmentType, string description, decimal amount, int vatInfo);
        public abstract void PrintRecItemFuel(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName, decimal specialTax, string specialTaxName);
        public abstract void PrintRecItemFuelVoid(string description, decimal price, int vatInfo, decimal specialTax);
        public abstract void PrintRecItemVoid(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName);
        public abstract void PrintRecItemRefund(string description, decimal amount, int quantity, int vatInfo, decimal unitAmount, string unitName);
        public abstract void PrintRecItemRefundVoid(string description, decimal amount, int quantity, int vatInfo, decimal unitAmount, string unitName);
        public abstract void PrintRecMessage(string message);
        public abstract void PrintRecNotPaid(string description, decimal amount);
        public abstract void PrintRecPackageAdjustVoid(FiscalAdjustmentType adjustmentType, IEnumerable<VatInfo> vatAdjustments);
        public abstract void PrintRecPackageAdjustment(FiscalAdjustmentType adjustmentType, string description, IEnumerable<VatInfo> vatAdjustments);
        public abstract void PrintRecRefund(string description, decimal amount, int vatInfo);
        public abstract void PrintRecRefundVoid(string description, decimal amount, int vatInfo);
        public abstract void PrintRecSubtotal(decimal amount);
        public abstract void PrintRecSubtotalAdjustVoid(FiscalAdjustment adjustmentType, decimal amount);
        public abstract void PrintRecSubtotalAdjustment(FiscalAdjustment adjustmentType, string description, decimal amount);
        public abstract void PrintRecTaxId(string taxId);
        public abstract void PrintRecTotal(decimal total, decimal payment, string description);
        public abstract void PrintRecVoid(string description);
        public abstract void PrintReport(ReportType reportType, string startNum, string endNum);
        public abstract void PrintXReport();
        public abstract void PrintZReport();
        public abstract FiscalPrinterState PrinterState { get; }
        public abstract int QuantityDecimalPlaces { get; }
        public abstract int QuantityLength { get; }
        public abstract bool RecEmpty { get; }
        public abstract bool RecNearEnd { get; }
        public abstract int RemainingFiscalMemory { get; }
        public abstract string ReservedWord { get; }
        public abstract void ResetPrinter();
        public abstract void SetCurrency(FiscalCurrency newCurrency);
        public abstract void SetDate(DateTime newDate);
        public abstract void SetHeaderLine(int lineNumber, string text, bool doubleWidth);
        public abstract void SetPosId(string posId, string cashierId);
        public abstract void SetStoreFiscalId(string id);
        public abstract void SetTrailerLine(int lineNumber, string text, bool doubleWidth);
        public abstract void SetVatTable();
        public abstract void SetVatValue(int vatId, string vatValue);
        public abstract FiscalSlipSelection SlipSelection { get; set; }
        public abstract bool SlpEmpty { get; }
        public abstract bool SlpNearEnd { get; }
        public abstract FiscalTotalizerType TotalizerType { get; set; }
        public abstract bool TrainingModeActive { get; }
        public abstract void VerifyItem(string itemName, int vatId);
        /// <summary>
        /// In this stub the members common to all devices sit on FiscalPrinter itself; in POS for
        /// .NET, members such as Open, Claim, Release, DeviceEnabled, CheckHealth, DirectIO and the
        /// statistics methods are declared on PosCommon, and FiscalPrinter inherits them.
        /// </summary>
        public abstract PowerReporting CapPowerReporting { get; }
        public abstract bool CapStatisticsReporting { get; }
        public abstract bool CapUpdateStatistics { get; }
        public abstract string CheckHealth(HealthCheckLevel level);
        public abstract string CheckHealthText { get; }
        public abstract void Claim(int timeout);
        public abstract bool Claimed { get; }
        public abstract void Close();
        public abstract string DeviceDescription { get; }
        public abstract bool DeviceEnabled { get; set; }
        public abstract string DeviceName { get; }
        public abstract DirectIOData DirectIO(int command, int data, object obj);
        public abstract event DirectIOEventHandler DirectIOEvent;
        public abstract bool FreezeEvents { get; set; }
        public abstract void Open();
        public abstract PowerNotification PowerNotify { get; set; }
        public abstract PowerState PowerState { get; }
        public abstract void Release();
        public abstract void ResetStatistic(string statistic);
        public abstract void ResetStatistics(string[] statistics);
        public abstract void ResetStatistics(StatisticCategories statistics);
        public abstract void ResetStatistics();
        public abstract string RetrieveStatistic(string statistic);
        public abstract string RetrieveStatistics(string[] statistics);
        public abstract string RetrieveStatistics(StatisticCategories statistics);
        public abstract string RetrieveStatistics();
        public abstract Version ServiceObjectVersion { get; }
        public abstract string ServiceObjectDescription { get; }
        public abstract ControlState State { get; }
        public abstract event StatusUpdateEventHandler StatusUpdateEvent;
        public abstract void UpdateStatistic(string name, object value);
        public abstract void UpdateStatistics(StatisticCategories statistics, object value);
        public abstract void UpdateStatistics(Statistic[] statistics);
    }
}
