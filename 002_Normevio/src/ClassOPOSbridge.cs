using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.PointOfService;
using POS.Devices;

namespace Normevio
{
    /// <summary>
    /// The name "OPOS Bridge" is the name POS for .NET uses to find this service object for the
    /// FiscalPrinter device type. Version 1.12 is the UPOS level declared.
    /// </summary>
    [ServiceObject(DeviceType.FiscalPrinter, OPOSBridgeConst.so_name, "Normevio Fiscal Printer (OPOS wrapper)", 1, 12)]
    public class ClassOPOSBridge: FiscalPrinter
    {
        #region privat

        /// <summary>
        /// Every member of this class passes through to this one OPOS driver instance, so all state
        /// (open, claimed, enabled, receipt mode) lives in the driver and none is cached here.
        /// </summary>
        OPOSFiscalPrinterClass fp = new OPOSFiscalPrinterClass();

        /// <summary>
        /// Joins the driver's events to the handlers below, which raise them as POS for .NET events.
        /// </summary>
        public ClassOPOSBridge()
        {
            fp.DirectIOEvent += fp_DirectIOEvent;
            fp.ErrorEvent += fp_ErrorEvent;
            fp.OutputCompleteEvent += fp_OutputCompleteEvent;
            fp.StatusUpdateEvent += fp_StatusUpdateEvent;
        }
        
        /// <summary>
        /// Turns a driver result code into an exception. Success returns quietly; any other code
        /// throws a PosControlException carrying the same ErrorCode and the driver's
        /// ResultCodeExtended. For example, a failed Open with an OpenResult set yields "Fiscal
        /// Printer error: FAILURE; &lt;OpenResult name&gt;".
        /// </summary>
        private void _e(int err, string fn, string ext)
        {
            if (err != (int)ErrorCode.Success)
            {
                // Enum.ToString gives the member name when the code is defined and the bare number
                // when it is not, so an unknown code still shows up in the text.
                string s = string.Format("Fiscal Printer error: {0}", ((ErrorCode)err).ToString().ToUpper());
                // OpenResult only adds detail for Open, so it is appended only when the failing
                // call is Open and the driver actually set it.
                if (fn == "Open" && fp.OpenResult != 0) 
                {
                    s += "; " + ((OPOS_Constants)fp.OpenResult).ToString();
                }
                // ext carries caller-supplied detail, and an empty value adds no separator. The
                // two-argument overload always passes an empty string.
                if (ext.Length > 0) { s += "; " + ext; }
                // ResultCodeExtended only has meaning for an Extended result, so its
                // fiscal-printer constant name is appended only then. The exception still carries
                // the raw extended code whatever the result.
                if (err == (int)ErrorCode.Extended)
                {
                    s += "; " + ((OPOSFiscalPrinterConstants)fp.ResultCodeExtended).ToString();
                }
                throw new PosControlException(s, (ErrorCode)err, fp.ResultCodeExtended);
            }
        }
        /// <summary>
        /// Shorthand used by nearly every method: result code plus the method name, with no extra
        /// text.
        /// </summary>
        private void _e(int err, string fn)
        { 
            _e(err, fn, ""); 
        }

        /// <summary>
        /// Wraps the driver's DirectIO event as a POS for .NET event. Data and Object are copied
        /// back through the ref parameters afterwards, so a subscriber can answer the driver. A
        /// null Object is returned as an empty string.
        /// </summary>
        void fp_DirectIOEvent(int EventNumber, ref int pData, ref string pString)
        {
            var args = new DirectIOEventArgs(EventNumber, pData, pString);
            // The arguments are created before raising the event so their contents can be read
            // back after the subscribers have run.
            DirectIOEvent?.Invoke(this, args);
            pData = args.Data;
            pString = args.Object != null ? args.Object.ToString() : "";
        }

        void fp_OutputCompleteEvent(int OutputID)
        {
            // OutputID is forwarded unchanged, so callers can match it against the ID of the
            // asynchronous request they queued.
            OutputCompleteEvent?.Invoke(this, new OutputCompleteEventArgs(OutputID));
        }

        /// <summary>
        /// Whatever ErrorResponse a subscriber sets (retry, clear, continue) is written back
        /// through pErrorResponse, and that is how the driver learns what to do after the error.
        /// </summary>
        void fp_ErrorEvent(int ResultCode, int ResultCodeExtended, int ErrorLocus, ref int pErrorResponse)
        {
            // Integers from the driver are cast straight to POS for .NET enums. This assumes both
            // sides use the same numeric values, which is why no lookup table is needed.
            var args = new DeviceErrorEventArgs((ErrorCode)ResultCode, ResultCodeExtended, (ErrorLocus)ErrorLocus, (ErrorResponse)pErrorResponse);
            ErrorEvent?.Invoke(this, args);
            pErrorResponse = (int)args.ErrorResponse;
        }

        void fp_StatusUpdateEvent(int Data)
        {
            // Status codes are forwarded as raw integers without translation.
            StatusUpdateEvent?.Invoke(this, new StatusUpdateEventArgs(Data));
        }

        #endregion

        /// <summary> 
        /// Gets the actual printer currency code.
        /// </summary>
        public override FiscalCurrency ActualCurrency
        {
            // Enum properties here are straight casts of the driver's integers, so an undefined
            // driver value comes back as an unnamed enum value instead of an error.
            get { return (FiscalCurrency)fp.ActualCurrency; }
        }
        /// <summary> 
        /// Indicates if an independent various purpose text is permited.
        /// </summary>
        public override string AdditionalHeader
        {
            get
            {
                return fp.AdditionalHeader;
            }
            set
            {
                fp.AdditionalHeader = value;
            }
        }
        /// <summary> 
        /// Indicates if an additional detail string is allowed at the end of fiscal text at the end of the receipt. 
        /// </summary>
        public override string AdditionalTrailer
        {
            get
            {
                return fp.AdditionalTrailer;
            }
            set
            {
                fp.AdditionalTrailer = value;
            }
        }
        /// <summary> 
        /// Gets the number of decimal places in the amount data in the fiscal printer.
        /// </summary>
        public override int AmountDecimalPlaces
        {
            get { return fp.AmountDecimalPlaces; }
        }
        /// <summary> 
        /// Determines whether asynchronous output is enabled or disabled.
        /// </summary>
        public override bool AsyncMode
        {
            get
            {
                return fp.AsyncMode;
            }
            set
            {
                fp.AsyncMode = value;
            }
        }
        /// <summary> 
        /// Opens a fiscal document receipt. Only PrintDocumentLine can be called after BeginFiscalDocument. 
        /// </summary>
        /// <param name="documentAmount">Implementation-specific integer. Normally it is the total amount of the document.</param>
        public override void BeginFiscalDocument(int documentAmount)
        {
	        _e(fp.BeginFiscalDocument(documentAmount), "BeginFiscalDocument");
        }
        /// <summary> 
        /// Opens a fiscal sales receipt.
        /// </summary>
        /// <param name="printHeader">Indicates if the header must be printed.
        /// Receipt headers need not be printed for each fiscal receipt. The Host may explicitly print a header any time before BeginFiscalReceipt to overrule the printHeader parameter.</param>
        public override void BeginFiscalReceipt(bool printHeader)
        {
	        _e(fp.BeginFiscalReceipt(printHeader), "BeginFiscalReceipt");
        }
        /// <summary> 
        /// Begins a fixed-format output transaction.
        /// </summary>
        /// <param name="station">Receipt station in which to output the data.</param>
        /// <param name="documentType">Implementation-defined device-level document identifier.</param>
        public override void BeginFixedOutput(FiscalReceiptStation station, int documentType)
        {
	        _e(fp.BeginFixedOutput((int)station, documentType), "BeginFixedOutput");
        }
        /// <summary> 
        /// Allows the Host application to insert additional forms such as checks inside a receipt/slip/journal station. 
        /// </summary>
        /// <param name="timeout">The timeout, in milliseconds, to wait for a response to the insertion request.</param>
        public override void BeginInsertion(int timeout)
        {
	        _e(fp.BeginInsertion(timeout), "BeginInsertion");
        }
        /// <summary> 
        /// Switches the printer to VAT Item List Mode. 
        /// When the printer is in VAT Item List Mode, it will always issue this receipt type.
        /// </summary>
        /// <param name="vatId"> The VAT Class to list (0 - lists all VAT Classes).</param>
        public override void BeginItemList(int vatId)
        {
	        _e(fp.BeginItemList(vatId), "BeginItemList");
        }
        /// <summary> 
        /// Switches the printer to non-fiscal operation. 
        /// </summary>
        public override void BeginNonFiscal()
        {
	        _e(fp.BeginNonFiscal(), "BeginNonFiscal");
        }
        /// <summary> 
        /// Allows the Host application to remove additional forms such as checks from a receipt/slip/journal.
        /// </summary>
        /// <param name="timeout">The timeout, in milliseconds, to wait for the removal of the form.</param>
        public override void BeginRemoval(int timeout)
        {
	        _e(fp.BeginRemoval(timeout), "BeginRemoval");
        }
        /// <summary> 
        /// Switches the printer into training mode. 
        /// </summary>
        public override void BeginTraining()
        {
	        _e(fp.BeginTraining(), "BeginTraining");
        }
        /// <summary> 
        /// True if additional service-defined header lines can be printed when printing a fiscal receipt; False if additional lines cannot be printed. 
        /// </summary>
        public override bool CapAdditionalHeader
        {
            get { return fp.CapAdditionalHeader; }
        }
        /// <summary> 
        /// True if printing service-defined non-fiscal lines between the current sales receipt lines is supported. 
        /// </summary>
        public override bool CapAdditionalLines
        {
            get { return fp.CapAdditionalLines; }
        }
        /// <summary> 
        /// True if  subsequently-defined free text lines can be printed at the end of the non-fiscal receipts.
        /// </summary>
        public override bool CapAdditionalTrailer
        {
            get { return fp.CapAdditionalTrailer; }
        }
        /// <summary> 
        /// True if the specified amount adjustment (aka surcharge) can be applied after an item or subtotal; False if it cannot be applied.
        /// </summary>
        public override bool CapAmountAdjustment
        {
            get { return fp.CapAmountAdjustment; }
        }
        /// <summary> 
        /// True if the fiscal printer is able to calculate and print the change if a receipt’s total is greater in value than the receipt’s payment total. 
        /// </summary>
        public override bool CapChangeDue
        {
            get { return fp.CapChangeDue; }
        }
        /// <summary> 
        /// True if max allowable fiscal receipt print line lengths are available; False if the printer is using system-defined max values.
        /// </summary>
        public override bool CapCheckTotal
        {
            get { return fp.CapCheckTotal; }
        }
        /// <summary> 
        /// True if the printer has a cover sensor; False if it does not. 
        /// </summary>
        public override bool CapCoverSensor
        {
            get { return fp.CapCoverSensor; }
        }
        /// <summary> 
        /// True if printing fiscal sales receipt header and trailer lines in double-wide mode is supported; False if it is not. 
        /// </summary>
        public override bool CapDoubleWidth
        {
            get { return fp.CapDoubleWidth; }
        }
        /// <summary> 
        /// True if the printer is able to print a duplicate of the last non-training receipt; False if the printer cannot. 
        /// </summary>
        public override bool CapDuplicateReceipt
        {
            get { return fp.CapDuplicateReceipt; }
        }
        /// <summary> 
        /// True if the printer is able to void the transaction by a call to PrintRecVoid having a fiscal receipt containing no item but having tendered the change already (vendor defined behaviour). 
        /// </summary>
        public override bool CapEmptyReceiptIsVoidable
        {
            get { return fp.CapEmptyReceiptIsVoidable; }
        }
        /// <summary> 
        /// True if the printer supports multiple fiscal receipt stations; False if it does not.
        /// </summary>
        public override bool CapFiscalReceiptStation
        {
            get { return fp.CapFiscalReceiptStation; }
        }
        /// <summary> 
        /// True if BeginFiscalReceipt and BeginFiscalDocument can print something different from a receipt or a document; False if the class will always perform a receipt or a document.
        /// </summary>
        public override bool CapFiscalReceiptType
        {
            get { return fp.CapFiscalReceiptType; }
        }
        /// <summary> 
        /// True if the printer supports fixed format outputs; False if it does not. 
        /// </summary>
        public override bool CapFixedOutput
        {
            get { return fp.CapFixedOutput; }
        }
        /// <summary> 
        /// True if the printer supports VAT tables; False if it does not.
        /// </summary>
        public override bool CapHasVatTable
        {
            get { return fp.CapHasVatTable; }
        }
        /// <summary> 
        /// True if the receipt header can be printed independently, does not require an open fiscal receipt to be operational; False if the  receipt header must be printed with an open fiscal receipt.
        /// </summary>
        public override bool CapIndependentHeader
        {
            get { return fp.CapIndependentHeader; }
        }
        /// <summary> 
        /// True if the printer supports the item list mode for VAT items; False if the printer cannot receipt information itemized by tax. 
        /// </summary>
        public override bool CapItemList
        {
            get { return fp.CapItemList; }
        }
        /// <summary> 
        /// True if the printer has a journal empty sensor; False if it does not.
        /// </summary>
        public override bool CapJrnEmptySensor
        {
            get { return fp.CapJrnEmptySensor; }
        }
        /// <summary> 
        /// True if the printer has a journal near-end sensor; False if it does not.
        /// </summary>
        public override bool CapJrnNearEndSensor
        {
            get { return fp.CapJrnNearEndSensor; }
        }
        /// <summary> 
        /// True if the printer has a journal; False if it does not.
        /// </summary>
        public override bool CapJrnPresent
        {
            get { return fp.CapJrnPresent; }
        }
        /// <summary> 
        /// True if the printer supports issuing multiple contractor receipts.
        /// </summary>
        public override bool CapMultiContractor
        {
            get { return fp.CapMultiContractor; }
        }
        /// <summary> 
        /// True if the printer can operate in non-fiscal mode. 
        /// </summary>
        public override bool CapNonFiscalMode
        {
            get { return fp.CapNonFiscalMode; }
        }
        /// <summary> 
        /// True if the printer can only void the last item on the receipt; False if any item can be voided.
        /// </summary>
        public override bool CapOnlyVoidLastItem
        {
            get { return fp.CapOnlyVoidLastItem; }
        }
        /// <summary> 
        /// True if an adjustment is permited before any item has been issued; False if it is not. 
        /// </summary>
        public override bool CapOrderAdjustmentFirst
        {
            get { return fp.CapOrderAdjustmentFirst; }
        }
        /// <summary> 
        /// True if package adjustment is supported at the time of a sale; False if it is not. 
        /// </summary>
        public override bool CapPackageAdjustment
        {
            get { return fp.CapPackageAdjustment; }
        }
        /// <summary> 
        /// True if the specified amount adjustment (aka surcharge) can be applied as a percent discount after an item or subtotal; False if it cannot be applied.
        /// </summary>
        public override bool CapPercentAdjustment
        {
            get { return fp.CapPercentAdjustment; }
        }
        /// <summary> 
        /// True if price adjustment is supported at the time of a sale; False if it is not. 
        /// </summary>
        public override bool CapPositiveAdjustment
        {
            get { return fp.CapPositiveAdjustment; }
        }
        /// <summary> 
        /// True if subtotal surcharges are supported at the time of a sale; False if they are not. 
        /// </summary>
        public override bool CapPositiveSubtotalAdjustment
        {
            get { return fp.CapPositiveSubtotalAdjustment; }
        }
        /// <summary> 
        /// True if text can be printed after or before a line.
        /// </summary>
        public override bool CapPostPreLine
        {
            get { return fp.CapPostPreLine; }
        }
        /// <summary> 
        /// True if the printer is capable of issuing a report containing information about power losses that occurred during operation.
        /// </summary>
        public override bool CapPowerLossReport
        {
            get { return fp.CapPowerLossReport; }
        }
        /// <summary> 
        /// True if predefined payment descriptions are enabled in the printer; False if payment descriptions are free text.
        /// </summary>
        public override bool CapPredefinedPaymentLines
        {
            get { return fp.CapPredefinedPaymentLines; }
        }
        /// <summary> 
        /// True if the printer has a receipt empty sensor; False if it does not.
        /// </summary>
        public override bool CapRecEmptySensor
        {
            get { return fp.CapRecEmptySensor; }
        }
        /// <summary> 
        /// True if the printer has a receipt near-end sensor; False if it does not.
        /// </summary>
        public override bool CapRecNearEndSensor
        {
            get { return fp.CapRecNearEndSensor; }
        }
        /// <summary> 
        /// True if the printer has a receipt paper supply; False if the supply is unlimited (e.g. rolls of paper)..
        /// </summary>
        public override bool CapRecPresent
        {
            get { return fp.CapRecPresent; }
        }
        /// <summary> 
        /// True if the printer can print a receipt where there is no payment received from the customer.
        /// </summary>
        public override bool CapReceiptNotPaid
        {
            get { return fp.CapReceiptNotPaid; }
        }
        /// <summary> 
        /// True if the printer can give the estimated number of fiscal transactions left in the fiscal memory; False if it cannot give such an information.
        /// </summary>
        public override bool CapRemainingFiscalMemory
        {
            get { return fp.CapRemainingFiscalMemory; }
        }
        /// <summary> 
        /// Set to True if the printer can reject a sales receipt print line that contains a reserved word (such as ‘TOTAL’, etc.); False if the printer can accept and print such a reserved word on a print line.
        /// </summary>
        public override bool CapReservedWord
        {
            get { return fp.CapReservedWord; }
        }
        /// <summary> 
        /// True if the printer is able to switch the printing currency; False if only one currency is supported.
        /// </summary>
        public override bool CapSetCurrency
        {
            get { return fp.CapSetCurrency; }
        }
        /// <summary> 
        /// True if program can set the fiscal receipt header text lines; False if the header is set locally.
        /// </summary>
        public override bool CapSetHeader
        {
            get { return fp.CapSetHeader; }
        }
        /// <summary> 
        /// True if the POS ID and cashier ID can be set by command; False if this is not supported.
        /// </summary>
        public override bool CapSetPosId
        {
            get { return fp.CapSetPOSID; }
        }
        /// <summary> 
        /// True if the printer’s Fiscal ID (such as registration number) can be set by command; False if not.
        /// </summary>
        public override bool CapSetStoreFiscalId
        {
            get { return fp.CapSetStoreFiscalID; }
        }
        /// <summary> 
        /// True if program can set the fiscal receipt trailer lines; False if the trailer is set locally.
        /// </summary>
        public override bool CapSetTrailer
        {
            get { return fp.CapSetTrailer; }
        }
        /// <summary> 
        /// True if the printer supports setting the VAT table.
        /// </summary>
        public override bool CapSetVatTable
        {
            get { return fp.CapSetVatTable; }
        }
        /// <summary> 
        /// True if the printer has a transaction slip empty sensor; False if it does not.
        /// </summary>
        public override bool CapSlpEmptySensor
        {
            get { return fp.CapSlpEmptySensor; }
        }
        /// <summary> 
        /// True if the printer supports the transaction slip for fiscal documents output; False if it does not.
        /// </summary>
        public override bool CapSlpFiscalDocument
        {
            get { return fp.CapSlpFiscalDocument; }
        }
        /// <summary> 
        /// True when the printer is equipped with a gate that allows the slip to be print all the way through. This is needed to validate long slips. 
        /// </summary>
        public override bool CapSlpFullSlip
        {
            get { return fp.CapSlpFullSlip; }
        }
        /// <summary> 
        /// True if the printer has a slip near-end sensor; False if it does not.
        /// </summary>
        public override bool CapSlpNearEndSensor
        {
            get { return fp.CapSlpNearEndSensor; }
        }
        /// <summary> 
        /// True if the printer has a transaction slip; False if it does not.
        /// </summary>
        public override bool CapSlpPresent
        {
            get { return fp.CapSlpPresent; }
        }
        /// <summary> 
        /// True if the printer allows users to validate a previously printed slip.
        /// </summary>
        public override bool CapSlpValidation
        {
            get { return fp.CapSlpValidation; }
        }
        /// <summary> 
        /// True if the specified amount adjustment after a subtototal can be performed; False if it cannot be applied.
        /// </summary>
        public override bool CapSubAmountAdjustment
        {
            get { return fp.CapSubAmountAdjustment; }
        }
        /// <summary> 
        /// True if the specified percent adjustment after a subtototal can be performed; False if it cannot be applied.
        /// </summary>
        public override bool CapSubPercentAdjustment
        {
            get { return fp.CapSubPercentAdjustment; }
        }
        /// <summary> 
        /// True if the printer is able to calculate and print the fiscal receipt subtotal; False if it cannot calculate the subtotal value.
        /// </summary>
        public override bool CapSubtotal
        {
            get { return fp.CapSubtotal; }
        }
        /// <summary> 
        /// True if changes in the totalizer types during the transaction are allowed; False if it cannot be applied.
        /// </summary>
        public override bool CapTotalizerType
        {
            get { return fp.CapTotalizerType; }
        }
        /// <summary> 
        /// True if the printer is able to issue a training mode receipt; False if such functionality is not supported.
        /// </summary>
        public override bool CapTrainingMode
        {
            get { return fp.CapTrainingMode; }
        }
        /// <summary> 
        /// True if the printer supports automatic validation of the printed slip; False if it does not.
        /// </summary>
        public override bool CapValidateJournal
        {
            get { return fp.CapValidateJournal; }
        }
        /// <summary> 
        /// True if X reports are supported by the printer, false otherwise.
        /// </summary>
        public override bool CapXReport
        {
            get { return fp.CapXReport; }
        }
        /// <summary> 
        /// Indicates the amount due from the customer.
        /// </summary>
        public override string ChangeDue
        {
            get
            {
                return fp.ChangeDue;
            }
            set
            {
                fp.ChangeDue = value;
            }
        }
        /// <summary> 
        /// Flag indicating whether the receipt total argument in the PrintRecTotal method will be checked. 
        /// </summary>
        public override bool CheckTotal
        {
            get
            {
                return fp.CheckTotal;
            }
            set
            {
                fp.CheckTotal = value;
            }
        }
        /// <summary> 
        /// Clears the printer error state.
        /// </summary>
        public override void ClearError()
        {
	        _e(fp.ClearError(), "ClearError");
        }
        /// <summary> 
        /// Clears the fixed output status error. For future use.
        /// </summary>
        public override void ClearOutput()
        {
	        _e(fp.ClearOutput(), "ClearOutput");
        }
        /// <summary> 
        /// Contractor receipt identifier. 
        /// </summary>
        public override FiscalContractorId ContractorId
        {
            get
            {
                return (FiscalContractorId)fp.ContractorId;
            }
            set
            {
                // Setters cast the enum back to an int, and the driver decides whether the value
                // is allowed.
                fp.ContractorId = (int)value;
            }
        }
        /// <summary> 
        /// Specifies which country-specific document style to print. 
        /// </summary>
        public override FiscalCountryCodes CountryCode
        {
            get { return (FiscalCountryCodes)fp.CountryCode; }
        }
        /// <summary> 
        /// True if the cover is open; False if the cover is closed.
        /// </summary>
        public override bool CoverOpen
        {
            get { return fp.CoverOpen; }
        }
        /// <summary> 
        /// Format of the date as it is printed on receipts, journal, and slips. 
        /// </summary>
        public override FiscalDateType DateType
        {
            get
            {
                return (FiscalDateType)fp.DateType;
            }
            set
            {
                fp.DateType = (int)value;
            }
        }
        /// <summary> 
        /// Indicates whether the current fiscal day is opened. 
        /// </summary>
        public override bool DayOpened
        {
            get { return fp.DayOpened; }
        }
        /// <summary> 
        /// Length, in characters, of the receipt description strings. 
        /// </summary>
        public override int DescriptionLength
        {
            get { return fp.DescriptionLength; }
        }
        /// <summary> 
        /// Indicates whether a duplicate fiscal receipt should be printed for customer purposes.
        /// </summary>
        public override bool DuplicateReceipt
        {
            get
            {
                return fp.DuplicateReceipt;
            }
            set
            {
                fp.DuplicateReceipt = value;
            }
        }
        /// <summary> 
        /// Closes a fiscal document receipt. 
        /// </summary>
        public override void EndFiscalDocument()
        {
            _e(fp.EndFiscalDocument(),"EndFiscalDocument");
        }
        /// <summary> 
        /// Closes a fiscal sales receipt.
        /// </summary>
        /// <param name="printHeader">Indicates if the header must be printed.
        /// Receipt headers need not be printed for each fiscal receipt. The Host may explicitly print a header any time before EndFiscalReceipt to overrule the printHeader parameter.</param>
        public override void EndFiscalReceipt(bool printHeader)
        {
            _e(fp.EndFiscalReceipt(printHeader),"EndFiscalReceipt");
        }
        /// <summary> 
        /// Ends the current fixed-format output transaction.
        /// </summary>
        public override void EndFixedOutput()
        {
            _e(fp.EndFixedOutput(),"EndFixedOutput");
        }
        /// <summary> 
        /// Ends the inserting of additional forms and checks into a receipt/slip/journal.
        /// </summary>
        public override void EndInsertion()
        {
            _e(fp.EndInsertion(),"EndInsertion");
        }
        /// <summary> 
        /// Closes the current VAT item list.
        /// </summary>
        public override void EndItemList()
        {
            _e(fp.EndItemList(),"EndItemList");
        }
        /// <summary> 
        /// Switches the printer back to fiscal operation if the printer is in non-fiscal mode. 
        /// </summary>
        public override void EndNonFiscal()
        {
            _e(fp.EndNonFiscal(),"EndNonFiscal");
        }
        /// <summary> 
        /// This command is used at the end of document handling and it may or may not wait for validation from the user, depending on property CapValidateJournal. 
        /// </summary>
        public override void EndRemoval()
        {
            _e(fp.EndRemoval(),"EndRemoval");
        }
        /// <summary> 
        /// Switches the printer back to fiscal operation from training mode operation. 
        /// </summary>
        public override void EndTraining()
        {
            _e(fp.EndTraining(),"EndTraining");
        }
        /// <summary> 
        /// Occurs when an error is detected on the device.
        /// </summary>
        public override event DeviceErrorEventHandler ErrorEvent;
        /// <summary> 
        /// Indicates the printer error level. 
        /// </summary>
        public override FiscalErrorLevel ErrorLevel
        {
            get { return (FiscalErrorLevel)fp.ErrorLevel; }
        }
        /// <summary> 
        /// Indicates the Fixed Output ID associated with the printer error, zero if unknown. 
        /// </summary>
        public override int ErrorOutId
        {
            get { return fp.ErrorOutID; }
        }
        /// <summary> 
        /// Gets the printer State when an error occurs. 
        /// </summary>
        public override FiscalPrinterState ErrorState
        {
            get { return (FiscalPrinterState)fp.ErrorState; }
        }
        /// <summary> 
        /// Identifies the printer station where the error occurred. 
        /// </summary>
        public override FiscalPrinterStations ErrorStation
        {
            get { return (FiscalPrinterStations)fp.ErrorStation; }
        }
        /// <summary> 
        /// Returns the error string of the last error generated on the device.
        /// </summary>
        public override string ErrorString
        {
            get { return fp.ErrorString; }
        }
        /// <summary> 
        /// Receipt station currently selected as the destination for output. 
        /// </summary>
        public override FiscalReceiptStation FiscalReceiptStation
        {
            get
            {
                return (FiscalReceiptStation)fp.FiscalReceiptStation;
            }
            set
            {
                fp.FiscalReceiptStation = (int)value;
            }
        }
        /// <summary> 
        /// Type of the fiscal receipt. 
        /// </summary>
        public override FiscalReceiptType FiscalReceiptType
        {
            get
            {
                return (FiscalReceiptType)fp.FiscalReceiptType;
            }
            set
            {
                fp.FiscalReceiptType = (int)value;
            }
        }
        /// <summary> 
        /// Specifies whether the FlagWhenIdle and StatusUpdateEvent ProgressReport events should be enabled. 
        /// </summary>
        public override bool FlagWhenIdle
        {
            get
            {
                return fp.FlagWhenIdle;
            }
            set
            {
                fp.FlagWhenIdle = value;
            }
        }
        /// <summary> 
        /// Retrieves data from the device.
        /// </summary>
        /// <param name="dataItem">The identifier for the type of data being requested.</param>
        /// <param name="optArgs">Implementation specific optional argument.</param>
        /// <returns>Object containing the requested information.</returns>
        public override FiscalDataItem GetData(FiscalData dataItem, int optArgs)
        {
            var optarg = optArgs;
            string data = null;
            // optArgs goes into a local because the driver takes it by ref and may overwrite it.
            // The value after the call is what goes into the FiscalDataItem.
            _e(fp.GetData((int)dataItem, ref optarg, ref data), "GetData");
            return new FiscalDataItem(data, optarg);
        }
        /// <summary> 
        /// Gets the date and time in the fiscal printer.
        /// </summary>
        public override DateTime GetDate()
        {
            // The driver reports date and time as "ddMMyyyyHHmm", the same layout dt2str writes.
            // For example, "250320241530" becomes 25 March 2024, 15:30 local time. Seconds are
            // always zero.
            string date = null;
            _e(fp.GetDate(ref date), "GetDate");
            // Anything shorter than 12 characters cannot hold all five fields and is reported as a
            // Failure with the raw text. Longer strings are accepted, and only the first 12
            // characters are read.
            if (date.Length >= 12)
                return new DateTime(int.Parse(date.Substring(4, 4)), int.Parse(date.Substring(2, 2)), int.Parse(date.Substring(0, 2)),
                                                int.Parse(date.Substring(8, 2)), int.Parse(date.Substring(10, 2)), 0, DateTimeKind.Local);
            throw new PosControlException("Bad date/time string: "+date, ErrorCode.Failure);
        }
        /// <summary> 
        /// Gets the current value of the specified totalizer.
        /// </summary>
        /// <param name="vatId">VAT identifier for the VAT Class. 0 if specified totalizer does not correlate to a VAT class .</param>
        /// <param name="optArgs">Implementation defined totalizer that will be requested, 0 if not used.</param>
        /// <returns>Value of the specified totalizer.</returns>
        public override string GetTotalizer(int vatId, FiscalTotalizer optArgs)
        {
            string data = null;
            _e(fp.GetTotalizer(vatId, (int)optArgs, ref data), "GetTotalizer");
            // Whatever string the driver returns comes back as the value, with no parsing here.
            return data;
        }
        /// <summary> 
        /// Gets the value of the printer VAT rate. This method will operate in both fiscal and non-fiscal modes.
        /// </summary>
        /// <param name="vatId">VAT identifier.</param>
        /// <param name="optArgs">Unused. Must be set to 0.</param>
        /// <returns>Current percentage VAT rate in units of 0.01 percent; for example, a VAT rate of 8.25 is reported as 825.</returns>
        public override int GetVatEntry(int vatId, int optArgs)
        {
            int vatValue = 0;
            _e(fp.GetVatEntry(vatId, optArgs, ref vatValue), "GetVatEntry");
            // The rate is returned as the driver reports it, in hundredths of a percent. For
            // example, 825 means 8.25%.
            return vatValue;
        }
        /// <summary> 
        /// True if the journal supply is empty; False if it is not. 
        /// </summary>
        public override bool JrnEmpty
        {
            get { return fp.JrnEmpty; }
        }
        /// <summary> 
        /// True if the journal supply is near empty; False if it is not. 
        /// </summary>
        public override bool JrnNearEnd
        {
            get { return fp.JrnNearEnd; }
        }
        /// <summary> 
        /// Number of characters to send to PrintNormal before the printer starts printing them.
        /// </summary>
        public override int MessageLength
        {
            get { return fp.MessageLength; }
        }
        /// <summary> 
        /// Last OPOSFiscalPrinterConstants::FPTR_SIMCONDITION constant received by the service from PrintNormal(). 
        /// </summary>
        public override FiscalMessageType MessageType
        {
            get
            {
                return (FiscalMessageType)fp.MessageType;
            }
            set
            {
                fp.MessageType = (int)value;
            }
        }
        /// <summary> 
        /// The number of lines in the receipt header. 
        /// </summary>
        public override int NumHeaderLines
        {
            get { return fp.NumHeaderLines; }
        }
        /// <summary> 
        /// The number of lines in the receipt trailer. 
        /// </summary>
        public override int NumTrailerLines
        {
            get { return fp.NumTrailerLines; }
        }
        /// <summary> 
        /// The number of rates in the printers VAT table. 
        /// </summary>
        public override int NumVatRates
        {
            get { return fp.NumVatRates; }
        }
        /// <summary> 
        /// Occurs when the device completed an asynchronous output request.
        /// </summary>
        public override event OutputCompleteEventHandler OutputCompleteEvent;
        /// <summary> 
        /// Indicates the Fixed Output ID associated with the status update. 
        /// </summary>
        public override int OutputId
        {
            get { return fp.OutputID; }
        }
        /// <summary> 
        /// A piece of text that will be printed after a receipt line if the CapPostPreLine is True, otherwise the PostLine will start printing after the next receipt line. This value will reset after every recipt line. 
        /// </summary>
        public override string PostLine
        {
            get
            {
                return fp.PostLine;
            }
            set
            {
                fp.PostLine = value;
            }
        }
        /// <summary> 
        /// A piece of text that will be printed before a receipt line if the CapPostPreLine is True, otherwise the PreLine will start printing before the current receipt line. This value will reset after every recipt line. 
        /// </summary>
        public override string PreLine
        {
            get
            {
                return fp.PreLine;
            }
            set
            {
                fp.PreLine = value;
            }
        }
        /// <summary> 
        /// The list of predefined payment lines that are currently programmed into the fiscal printer in a comma separated list. 
        /// </summary>
        public override string[] PredefinedPaymentLines
        {
            get
            {
                // Only a comma followed by one space is tightened. A space after a semicolon, or
                // two spaces after a comma, stays part of the next name.
                // Both commas and semicolons count as separators, and empty entries are removed.
                // For example, "Cash, Card;;Check" gives Cash, Card and Check. An empty driver
                // string gives an empty array.
                return fp.PredefinedPaymentLines.Replace(", ", ",").Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
        /// <summary> 
        /// Prints a duplicate of the last non-training fiscal receipt. 
        /// </summary>
        public override void PrintDuplicateReceipt()
        {
            _e(fp.PrintDuplicateReceipt(),"PrintDuplicateReceipt");
        }
        /// <summary> 
        /// Prints a fiscal document line on an open receipt. Used for fiscal receipts containing lines not covered by other OPOS methods. 
        /// </summary>
        /// <param name="documentLine">Text line to print.</param>
        public override void PrintFiscalDocumentLine(string documentLine)
        {
            _e(fp.PrintFiscalDocumentLine(documentLine), "PrintFiscalDocumentLine");
        }
        /// <summary> 
        /// Sends fixed-format output to the printer.
        /// </summary>
        /// <param name="documentType">Implementation-defined device-level document identifier.</param>
        /// <param name="lineNumber">Reserved, must be zero.</param>
        /// <param name="data">The data to be printed by the device.</param>
        public override void PrintFixedOutput(int documentType, int lineNumber, string data)
        {
            // lineNumber is forwarded unchanged.
            _e(fp.PrintFixedOutput(documentType, lineNumber, data), "PrintFixedOutput");
        }
        /// <summary> 
        /// Sends normal non-fiscal print data to the station specified in function BeginFiscalReceipt. 
        /// </summary>
        /// <param name="station">Receipt station in which to print the data.</param>
        /// <param name="data">Non-fiscal data to print. 40 characters of printable data plus 2 for CR + LF.</param>
        public override void PrintNormal(FiscalPrinterStations station, string data)
        {
            // The station enum goes to the driver as its integer value.
            _e(fp.PrintNormal((int)station, data), "PrintNormal");
        }

        /// <summary>
        /// Formats a date as "ddMMyyyyHHmm", the layout the driver expects. For example, 5 January
        /// 2024 09:07 becomes "050120240907". Seconds and smaller units are dropped.
        /// </summary>
        private string dt2str(DateTime dt) { return String.Format("{0:ddMMyyyyHHmm}", dt); }

        /// <summary> 
        /// Prints a report showing the fiscal totals for the days/periods within the specified date range.
        /// </summary>
        /// <param name="startingDate">Starting Date of the range of dates to report (time part of the Date/Time argument is ignored).</param>
        /// <param name="endingDate">Ending Date of the range of dates to report (time part of the Date/Time argument is ignored).</param>
        public override void PrintPeriodicTotalsReport(DateTime startingDate, DateTime endingDate)
        {
            // Both dates go through dt2str, so the time of day is sent as well. Whether the driver
            // ignores it is up to the driver.
            _e(fp.PrintPeriodicTotalsReport(dt2str(startingDate), dt2str(endingDate)), "PrintPeriodicTotalsReport");
        }
        /// <summary> 
        /// Prints a power loss report.
        /// </summary>
        public override void PrintPowerLossReport()
        {
            _e(fp.PrintPowerLossReport(), "PrintPowerLossReport");
        }
        /// <summary> 
        /// Used for cash accounting.
        /// </summary>
        /// <param name="amount">The cash amount to enter into the accounting system.</param>
        public override void PrintRecCash(decimal amount)
        {
            _e(fp.PrintRecCash(amount), "PrintRecCash");
        }
        /// <summary> 
        /// Prints a receipt item in the fiscal receipt. 
        /// </summary>
        /// <param name="description">Description of the item being sold or refunded.</param>
        /// <param name="price">Price of the item as it will appear on the receipt.</param>
        /// <param name="quantity">Quantity of the item; up to 6 decimal places of precision (to the right of the decimal).</param>
        /// <param name="vatInfo">VAT info code for the specified item.</param>
        /// <param name="unitPrice">Price per unit of the item being sold or refunded.</param>
        /// <param name="unitName">The description of the unit.</param>
        public override void PrintRecItem(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName)
        {
            // quantity is passed as an int. Any scaling for QuantityDecimalPlaces is left to the
            // caller and the driver, since none is applied here.
            _e(fp.PrintRecItem(description, price, quantity, vatInfo, unitPrice, unitName), "PrintRecItem");
        }
        /// <summary> 
        /// Prints an amount adjustment after a receipt item. 
        /// </summary>
        /// <param name="adjustmentType">Type of adjustment: surcharge, percentage discount, etc.</param>
        /// <param name="description">Description of the adjustment.</param>
        /// <param name="amount">The amount of the adjustment,</param>
        /// <param name="vatInfo">VAT info code for the item.</param>
        public override void PrintRecItemAdjustment(FiscalAdjustment adjustmentType, string description, decimal amount, int vatInfo)
        {
            _e(fp.PrintRecItemAdjustment((int)adjustmentType, description, amount, vatInfo), "PrintRecItemAdjustment");
        }
        /// <summary> 
        /// Voids the specified amount adjustment for the specified receipt line.
        /// </summary>
        /// <param name="adjustmentType">Type of adjustment: surcharge, percentage discount, etc.</param>
        /// <param name="description">Description of the adjustment.</param>
        /// <param name="amount">The amount of the adjustment,</param>
        /// <param name="vatInfo">VAT info code for the item.</param>
        public override void PrintRecItemAdjustmentVoid(FiscalAdjustment adjustmentType, string description, decimal amount, int vatInfo)
        {
            _e(fp.PrintRecItemAdjustmentVoid((int)adjustmentType, description, amount, vatInfo), "PrintRecItemAdjustmentVoid");
        }
        /// <summary> 
        /// Allows the sale of a fuel item. Will also enable the fuel pump to vend fuel if the controlling OPOS service object can do so. 
        /// </summary>
        /// <param name="description">Description of the item.</param>
        /// <param name="price">Total price of the item.</param>
        /// <param name="quantity">Quantity of the item; up to 3 decimal places of precision (to the right of the decimal).</param>
        /// <param name="vatInfo">VAT info code for the item.</param>
        /// <param name="unitPrice">Price per unit of the item being sold.</param>
        /// <param name="unitName">The description of the unit.</param>
        /// <param name="specialTax">Special tax amount for the item. May be zero if there is no special tax amount.</param>
        /// <param name="specialTaxName">Special tax name for the item. May be null.</param>
        public override void PrintRecItemFuel(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName, decimal specialTax, string specialTaxName)
        {
            // As with PrintRecItem, quantity stays an int and no decimal scaling is applied here.
            _e(fp.PrintRecItemFuel(description, price, quantity, vatInfo, unitPrice, unitName, specialTax, specialTaxName), "PrintRecItemFuel");
        }
        /// <summary> 
        /// Voids the sale of the specified fuel item. Will also enable the fuel pump to vend fuel if the controlling OPOS service object can do so. 
        /// </summary>
        /// <param name="description">Description of the item, corresponding to item to be voided.</param>
        /// <param name="price">Total price of the item.</param>
        /// <param name="vatInfo">VAT info code for the item.</param>
        /// <param name="specialTax">Special tax amount for the item. May be zero if there is no special tax amount.</param>
        public override void PrintRecItemFuelVoid(string description, decimal price, int vatInfo, decimal specialTax)
        {
            _e(fp.PrintRecItemFuelVoid(description, price, vatInfo, specialTax), "PrintRecItemFuelVoid");
        }
        /// <summary> 
        /// Voids the sale of the specified item.
        /// </summary>
        /// <param name="description">Description of the item, corresponding to item to be voided.</param>
        /// <param name="price">Price of the item to be voided.</param>
        /// <param name="quantity">Quantity of the item to be voided.</param>
        /// <param name="vatInfo">VAT info code for the item.</param>
        /// <param name="unitPrice">Price per unit of the item being being voided.</param>
        /// <param name="unitName">The description of the unit.</param>
        public override void PrintRecItemVoid(string description, decimal price, int quantity, int vatInfo, decimal unitPrice, string unitName)
        {
            _e(fp.PrintRecItemVoid(description, price, quantity, vatInfo, unitPrice, unitName), "PrintRecItemVoid");
        }
        /// <summary> 
        /// Allows the refund of a previously sold item. 
        /// </summary>
        /// <param name="description">The description of the item.</param>
        /// <param name="amount">The amount of the refund.</param>
        /// <param name="quantity">Quantity of the item; up to 6 decimal places of precision (to the right of the decimal).</param>
        /// <param name="vatInfo">VAT info code for the item.</param>
        /// <param name="unitAmount">Amount per unit of the item being refunded.</param>
        /// <param name="unitName">The description of the unit.</param>
        public override void PrintRecItemRefund(string description, decimal amount, int quantity, int vatInfo, decimal unitAmount, string unitName)
        {
            _e(fp.PrintRecItemRefund(description, amount, quantity, vatInfo, unitAmount, unitName), "PrintRecItemRefund");
        }
        /// <summary> 
        /// Voids the refund of a previously sold item.
        /// </summary>
        /// <param name="description">Description of the item being sold or refunded. Must correspond to the description of item to be voided.</param>
        /// <param name="amount">Total amount of the item.</param>
        /// <param name="quantity">Quantity of the item; up to 6 decimal places of precision (to the right of the decimal).</param>
        /// <param name="vatInfo">VAT info code for the item.</param>
        /// <param name="unitAmount">Amount per unit of the item being refunded.</param>
        /// <param name="unitName">The description of the unit.</param>
        public override void PrintRecItemRefundVoid(string description, decimal amount, int quantity, int vatInfo, decimal unitAmount, string unitName)
        {
            _e(fp.PrintRecItemRefundVoid(description, amount, quantity, vatInfo, unitAmount, unitName), "PrintRecItemRefundVoid");
        }
        /// <summary> 
        /// Prints a free form text in the fiscal document.
        /// </summary>
        /// <param name="message"> The text to be printed.</param>
        public override void PrintRecMessage(string message)
        {
            _e(fp.PrintRecMessage(message), "PrintRecMessage");
        }
        /// <summary> 
        /// Enters a receipt annulment for the specified open receipt. 
        /// </summary>
        /// <param name="description">An optional text line to be printed.</param>
        /// <param name="amount"> Conditionally required. The amount that should not be paid by the customer.</param>
        public override void PrintRecNotPaid(string description, decimal amount)
        {
            _e(fp.PrintRecNotPaid(description, amount), "PrintRecNotPaid");
        }
        /// <summary> 
        /// Voids a specified package adjustment amount. 
        /// </summary>
        /// <param name="adjustmentType">Type of adjustment: surcharge, percentage discount, etc.</param>
        /// <param name="vatAdjustments">A collection with adjustment information for each affected VAT entry.</param>
        public override void PrintRecPackageAdjustVoid(FiscalAdjustmentType adjustmentType, IEnumerable<VatInfo> vatAdjustments)
        {
            // The VAT entries become "id,amount" pairs joined by ";". For example, ids 1 and 2
            // with amounts 5 and 3 give "1,5;2,3". An empty collection sends an empty string.
            var s = new StringBuilder();
            foreach (var i in vatAdjustments)
            {
                if (s.Length > 0) s.Append(";");
                s.AppendFormat("{0},{1}", i.Id, i.Amount);
            }
            _e(fp.PrintRecPackageAdjustVoid((int)adjustmentType, s.ToString()), "PrintRecPackageAdjustVoid");
        }
        /// <summary> 
        /// Enters a specified package amount adjustment. 
        /// </summary>
        /// <param name="adjustmentType">Type of adjustment: surcharge, percentage discount, etc.</param>
        /// <param name="description">The adjustment description that is printed.</param>
        /// <param name="vatAdjustments">A collection with adjustment information for each affected VAT entry</param>
        public override void PrintRecPackageAdjustment(FiscalAdjustmentType adjustmentType, string description, IEnumerable<VatInfo> vatAdjustments)
        {
            // Same "id,amount;id,amount" layout as PrintRecPackageAdjustVoid. Both must keep the
            // same layout so a void lines up with the adjustment it cancels.
            var s = new StringBuilder();
            foreach (var i in vatAdjustments)
            {
                if (s.Length > 0) s.Append(";");
                s.AppendFormat("{0},{1}", i.Id, i.Amount);
            }
            _e(fp.PrintRecPackageAdjustment((int)adjustmentType, description, s.ToString()), "PrintRecPackageAdjustment");
        }
        /// <summary> 
        /// Allows the printing of a refund on the receipt that cannot be associated with a previously sold item. 
        /// </summary>
        /// <param name="description"> The description of the refund.</param>
        /// <param name="amount">The net amount of the refund.</param>
        /// <param name="vatInfo">VAT info code for the item.</param>
        public override void PrintRecRefund(string description, decimal amount, int vatInfo)
        {
            _e(fp.PrintRecRefund(description, amount, vatInfo), "PrintRecRefund");
        }
        /// <summary> 
        /// Voids the refund of a previously sold item.
        /// </summary>
        /// <param name="description">The description of the item, corresponding with the item to be voided.</param>
        /// <param name="amount">The net amount of the refund.</param>
        /// <param name="vatInfo">VAT info code for the item.</param>
        public override void PrintRecRefundVoid(string description, decimal amount, int vatInfo)
        {
            _e(fp.PrintRecRefundVoid(description, amount, vatInfo), "PrintRecRefundVoid");
        }
        /// <summary> 
        /// Generates the printed fiscal receipt subtotal; also resets the printer’s parser with the subtotal amount. 
        /// </summary>
        /// <param name="amount">The amount to reset the printer’s parser.</param>
        public override void PrintRecSubtotal(decimal amount)
        {
            _e(fp.PrintRecSubtotal(amount), "PrintRecSubtotal");
        }
        /// <summary> 
        /// Specifies an amount adjustment that is to be voided after a subtotal. 
        /// </summary>
        /// <param name="adjustmentType">Type of adjustment: surcharge, percentage discount, etc.</param>
        /// <param name="amount">The amount of the adjustment.</param>
        public override void PrintRecSubtotalAdjustVoid(FiscalAdjustment adjustmentType, decimal amount)
        {
            _e(fp.PrintRecSubtotalAdjustVoid((int)adjustmentType, amount), "PrintRecSubtotalAdjustVoid");
        }
        /// <summary> 
        /// Specifies a percent or amount adjustment that is to be applied after a subtotal. 
        /// </summary>
        /// <param name="adjustmentType">Type of adjustment: surcharge, percentage discount, etc.</param>
        /// <param name="description">The adjustment description that is printed.</param>
        /// <param name="amount">The amount of the adjustment.</param>
        public override void PrintRecSubtotalAdjustment(FiscalAdjustment adjustmentType, string description, decimal amount)
        {
            _e(fp.PrintRecSubtotalAdjustment((int)adjustmentType, description, amount), "PrintRecSubtotalAdjustment");
        }
        /// <summary> 
        /// Sends the Tax ID to the fiscal printer. 
        /// </summary>
        /// <param name="taxId">The customer’s tax ID.</param>
        public override void PrintRecTaxId(string taxId)
        {
            // The driver method is spelled PrintRecTaxID. The name given to _e follows the POS for
            // .NET spelling so error text matches the caller's method.
            _e(fp.PrintRecTaxID(taxId), "PrintRecTaxId");
        }
        /// <summary> 
        /// Prints the fiscal receipt total and ends the payment/tender portion of the receipt. 
        /// </summary>
        /// <param name="total">The total of the receipt, never zero or negative.</param>
        /// <param name="payment">The amount of this tendering. Normally this is the total amount of the receipt and this can only be done using PredefinedPaymentLine 0.</param>
        /// <param name="description">The description of the tender line.</param>
        public override void PrintRecTotal(decimal total, decimal payment, string description)
        {
            _e(fp.PrintRecTotal(total, payment, description), "PrintRecTotal");
        }
        /// <summary> 
        /// Prints an explanatory text line for one of preceding item sale voids. 
        /// </summary>
        /// <param name="description">Future use, must be empty or null string.</param>
        public override void PrintRecVoid(string description)
        {
            _e(fp.PrintRecVoid(description), "PrintRecVoid");
        }
        /// <summary> 
        /// Prints a fiscal report. 
        /// </summary>
        /// <param name="reportType">Type of fiscal report to print.</param>
        /// <param name="startNum">Starting report number. For report types of Date, startNum is the starting date for the report.</param>
        /// <param name="endNum">Ending report number. For report types of Date, endNum is the ending date for the report.</param>
        public override void PrintReport(ReportType reportType, string startNum, string endNum)
        {
            // The start and end values are passed as given, so for date reports the caller must
            // already supply the driver's date text.
            _e(fp.PrintReport((int)reportType, startNum, endNum), "PrintReport");
        }
        /// <summary> 
        /// Prints a non-fiscal X report. Z report is printed with function ResetPrinter. 
        /// </summary>
        public override void PrintXReport()
        {
            _e(fp.PrintXReport(), "PrintXReport");
        }
        /// <summary> 
        /// Prints a Z report. Same as ResetPrinter.
        /// </summary>
        public override void PrintZReport()
        {
            // Passes straight to the driver's PrintZReport. ResetPrinter calls a separate driver
            // method, so the two are not routed through one another here.
            _e(fp.PrintZReport(), "PrintZReport");
        }
        /// <summary> 
        /// The state of the fiscal printer.
        /// </summary>
        public override FiscalPrinterState PrinterState
        {
            get
            {
                return (FiscalPrinterState)fp.PrinterState;
            }
        }
        /// <summary> 
        /// Number of decimal places of precision in the quantity data in the fiscal printer.
        /// </summary>
        public override int QuantityDecimalPlaces
        {
            get
            {
                return fp.QuantityDecimalPlaces;
            }
        }
        /// <summary> 
        /// Max total characters per item line, including the ‘× unit price’ portion of the item line. 
        /// </summary>
        public override int QuantityLength
        {
            get
            {
                return fp.QuantityLength;
            }
        }
        /// <summary> 
        /// True if the receipt supply is empty; False if it is not. 
        /// </summary>
        public override bool RecEmpty
        {
            get
            {
                return fp.RecEmpty;
            }
        }
        /// <summary> 
        /// True if the receipt supply is near empty; False if it is not. 
        /// </summary>
        public override bool RecNearEnd
        {
            get
            {
                return fp.RecNearEnd;
            }
        }
        /// <summary> 
        /// Remaining number of fiscal transactions that can be printed. 
        /// </summary>
        public override int RemainingFiscalMemory
        {
            get
            {
                return fp.RemainingFiscalMemory;
            }
        }
        /// <summary> 
        /// If the fiscal printer returns an intervention needed status, this string property indicates the reservative word in the text line that caused the intervention status. 
        /// </summary>
        public override string ReservedWord
        {
            get { return fp.ReservedWord; }
        }
        /// <summary> 
        /// Prints a Z-report. Z-report is always printed when closing the business day.
        /// </summary>
        public override void ResetPrinter()
        {
            // Goes to the driver's ResetPrinter, not to PrintZReport. What that prints is up to
            // the driver.
            _e(fp.ResetPrinter(), "ResetPrinter");
        }
        /// <summary> 
        /// Switches the printer to a new currency. 
        /// </summary>
        /// <param name="newCurrency">The desired currency.</param>
        public override void SetCurrency(FiscalCurrency newCurrency)
        {
            _e(fp.SetCurrency((int)newCurrency), "SetCurrency");
        }
        /// <summary> 
        /// Sets the date of the fiscal printer. 
        /// </summary>
        /// <param name="newDate">Date to which to set the fiscal printer.</param>
        public override void SetDate(DateTime newDate)
        {
            // The printer clock gets minute precision only, because dt2str drops the seconds.
            _e(fp.SetDate(dt2str(newDate)), "SetDate");
        }
        /// <summary> 
        /// Specifies a receipt header line. 
        /// </summary>
        /// <param name="lineNumber">Specifies which header line this is, starting with 1 as the first line.</param>
        /// <param name="text">Text to print as the header line.</param>
        /// <param name="doubleWidth">True if it is a double-wide line; False otherwise.</param>
        public override void SetHeaderLine(int lineNumber, string text, bool doubleWidth)
        {
            _e(fp.SetHeaderLine(lineNumber, text, doubleWidth), "SetHeaderLine");
        }
        /// <summary> 
        /// Sets the POS ID and cashier ID.
        /// </summary>
        public override void SetPosId(string posId, string cashierId)
        {
            // The driver method is SetPOSID, and the error text uses the POS for .NET name
            // SetPosId.
            _e(fp.SetPOSID(posId, cashierId), "SetPosId");
        }
        /// <summary> 
        /// Sets the store unique fiscal identifier. 
        /// </summary>
        /// <param name="id">Printer’s unique fiscal identifying number to be set in the printer, such as a registration number.</param>
        public override void SetStoreFiscalId(string id)
        {
            // The driver method is SetStoreFiscalID, and the error text uses SetStoreFiscalId.
            _e(fp.SetStoreFiscalID(id), "SetStoreFiscalId");
        }
        /// <summary> 
        /// Specifies a receipt trailer line. 
        /// </summary>
        /// <param name="lineNumber">Specifies which trailer line this is, starting with 1 as the first trailer line.</param>
        /// <param name="text">Text to print next to the header line.</param>
        /// <param name="doubleWidth">True if it is a double-wide line; False otherwise.</param>
        public override void SetTrailerLine(int lineNumber, string text, bool doubleWidth)
        {
            _e(fp.SetTrailerLine(lineNumber, text, doubleWidth), "SetTrailerLine");
        }
        /// <summary> 
        /// Downloads the VAT table previously set with SetVatValue to the printer. This command marks the end of VAT table updates and has to be marked once after service object's properties are updated accordingly. 
        /// </summary>
        public override void SetVatTable()
        {
            // The driver keeps values sent by SetVatValue until this call. Calling SetVatValue
            // without this leaves the printer table unchanged.
            _e(fp.SetVatTable(), "SetVatTable");
        }
        /// <summary> 
        /// Updates a VAT value in the table from the service, but does not download to the printer.
        /// </summary>
        /// <param name="vatId">VAT identifier.</param>
        /// <param name="vatValue">New value for the specified VAT rate.</param>
        public override void SetVatValue(int vatId, string vatValue)
        {
            // vatValue is passed as a string exactly as given. No parsing or range check happens
            // here.
            _e(fp.SetVatValue(vatId, vatValue), "SetVatValue");
        }
        /// <summary> 
        /// Chooses the receipt station in which to print a fiscal document.
        /// </summary>
        public override FiscalSlipSelection SlipSelection
        {
            get
            {
                return (FiscalSlipSelection)fp.SlipSelection;
            }
            set
            {
                fp.SlipSelection = (int)value;
            }
        }
        /// <summary> 
        /// True if the slip transaction supply is empty; False if it is not. 
        /// </summary>
        public override bool SlpEmpty
        {
            get
            {
                return fp.SlpEmpty;
            }
        }
        /// <summary> 
        /// True if the slip transaction supply is near empty; False if it is not. 
        /// </summary>
        public override bool SlpNearEnd
        {
            get
            {
                return fp.SlpNearEnd;
            }
        }
        /// <summary> 
        /// Sets the totalizer mode for all future items sent to the fiscal printer.
        /// </summary>
        public override FiscalTotalizerType TotalizerType
        {
            get
            {
                return (FiscalTotalizerType)fp.TotalizerType;
            }
            set
            {
                fp.TotalizerType = (int)value;
            }
        }
        /// <summary> 
        /// True if the training mode is active; False otherwise.
        /// </summary>
        public override bool TrainingModeActive
        {
            get
            {
                return fp.TrainingModeActive;
            }
        }
        /// <summary> 
        /// Parses the specified string for reserved words and re-programs it if necessary.
        /// </summary>
        public override void VerifyItem(string itemName, int vatId)
        {
            _e(fp.VerifyItem(itemName, vatId), "VerifyItem");
        }
        /// <summary> 
        /// Indicates the type of power reporting supported.
        /// </summary>
        public override PowerReporting CapPowerReporting
        {
            get
            {
                return (PowerReporting)fp.CapPowerReporting;
            }
        }
        /// <summary> 
        /// True if the fiscal printer allows updating for the fiscal statistics; False if it cannot update fiscal statistics using UpdateStatistics.
        /// </summary>
        public override bool CapStatisticsReporting
        {
            get { return fp.CapStatisticsReporting; }
        }
        /// <summary> 
        /// True if the fiscal printer can update statistical information; False if the printer cannot update statistical information using RetrieveStatistics
        /// </summary>
        public override bool CapUpdateStatistics
        {
            get { return fp.CapUpdateStatistics; }
        }
        /// <summary> 
        /// Checks the health of the device.
        /// </summary>
        /// <param name="level">Indicates the level of checking that is to be performed. ‘health’ for a basic connectivity test, ‘interactive’ for a test that requires operator intervention, and ‘ADS’ for verifying pump to POS connectivity.</param>
        public override string CheckHealth(HealthCheckLevel level)
        {
            _e(fp.CheckHealth((int)level), "CheckHealth");
            // CheckHealthText is read only after the driver reports success. On failure _e has
            // already thrown.
            return fp.CheckHealthText;
        }
        /// <summary> 
        /// This is the textual string that is the result of an integrated device self check health check.
        /// </summary>
        public override string CheckHealthText
        {
            get { return fp.CheckHealthText; }
        }
        /// <summary> 
        /// Obtains exclusive ownership of the device.
        /// </summary>
        public override void Claim(int timeout)
        {
            // The POS for .NET name Claim maps to the OPOS ClaimDevice call. The timeout is passed
            // on unchanged, in milliseconds.
            _e(fp.ClaimDevice(timeout), "Claim");
        }
        /// <summary> 
        /// True if the device is claimed.
        /// </summary>
        public override bool Claimed
        {
            get { return fp.Claimed; }
        }
        /// <summary> 
        /// Closes connection to assosiated device.
        /// </summary>
        public override void Close()
        {
            // Close is passed straight through, and a driver failure is raised as an exception
            // with the method name "Close".
            _e(fp.Close(), "Close");
        }
        /// <summary> 
        /// A textual description of the device. This is a free text field and can be written in any human readable form, provided that it does not exceed 50 characters.
        /// </summary>
        public override string DeviceDescription
        {
            get { return fp.DeviceDescription; }
        }
        /// <summary> 
        /// Indicates the device is ready to perform I/O.
        /// </summary>
        public override bool DeviceEnabled
        {
            get
            {
                return fp.DeviceEnabled;
            }
            set
            {
                fp.DeviceEnabled = value;
            }
        }
        /// <summary> 
        /// The name of the device, as specified when it was installed. 
        /// </summary>
        public override string DeviceName
        {
            get { return fp.DeviceName; }
        }
        /// <summary> 
        /// Executes free format DirectIO commands.
        /// </summary>
        /// <param name="command">The command being sent to the device.</param>
        /// <param name="data">The data field of the structure, used for integer input and/or output.</param>
        /// <param name="obj">The object reference input and/or output field, or string containing non-numeric data.</param>
        public override DirectIOData DirectIO(int command, int data, object obj)
        {
            // data is copied because the driver takes it by ref. The returned DirectIOData holds
            // the value the driver left there.
            var odata = data;
            string oobj;
            // The driver only takes a string, so any object is reduced to its ToString() and null
            // becomes "". The object in the result is always a string, even when a non-string was
            // passed in.
            if (obj != null)
                oobj = obj.ToString(); 
            else 
                oobj = ""; 
            _e(fp.DirectIO(command, ref odata, ref oobj), "DirectIO");
            return new DirectIOData(odata, oobj);
        }
        /// <summary> 
        /// Occurs for directly reported device events. 
        /// </summary>
        public override event DirectIOEventHandler DirectIOEvent;
        /// <summary> 
        /// True if the Service is directly raising events, False if delaying until DispatchEvents is called. 
        /// </summary>
        public override bool FreezeEvents
        {
            get
            {
                return fp.FreezeEvents;
            }
            set
            {
                fp.FreezeEvents = value;
            }
        }
        /// <summary> 
        /// Initializes the service by acquiring its device specific resources. 
        /// </summary>
        public override void Open()
        {
            // With no DevicePath configured, the driver is opened under the fixed name
            // "opos_bridge". Any nonempty path is passed on unchanged.
            string dp = base.DevicePath;
            if (dp.Length == 0) dp = OPOSBridgeConst.default_device_name;
            // The method name "Open" is what makes _e add the driver's OpenResult to the error
            // text.
            _e(fp.Open(dp), "Open");
        }
        /// <summary> 
        /// Current power reporting model.
        /// </summary>
        public override PowerNotification PowerNotify
        {
            get
            {
                return (PowerNotification)fp.PowerNotify;
            }
            set
            {
                fp.PowerNotify = (int)value;
            }
        }
        /// <summary> 
        /// Gets the current PowerState of device.
        /// </summary>
        public override PowerState PowerState
        {
            get { return (PowerState)fp.PowerState; }
        }
        /// <summary> 
        /// Relinquishes exclusive ownership of the device.
        /// </summary>
        public override void Release()
        {
            // Release maps to the OPOS ReleaseDevice call.
            _e(fp.ReleaseDevice(), "Release");
        }

        /// <summary>
        /// All statistics calls end up in these three helpers, so the driver sees a single string
        /// per call and errors are reported under one name.
        /// </summary>
        private void _ResetStatistics(string stat)
        {
            _e(fp.ResetStatistics(stat), "ResetStatistics");
        }
        private string _RetrieveStatistics(string stat)
        {
            // The request string goes into a local because the driver returns the result in the
            // same ref argument. The caller gets the driver's output, not the names it asked for.
            var s = stat;
            _e(fp.RetrieveStatistics(ref s), "RetrieveStatistics");
            return s;
        }
        private void _UpdateStatistics(string stat)
        {
            _e(fp.UpdateStatistics(stat), "UpdateStatistics");
        }

        /// <summary> 
        /// Initializes the indicated fiscal statistic.
        /// </summary>
        public override void ResetStatistic(string statistic)
        {
            _ResetStatistics(statistic);
        }
        /// <summary> 
        /// Resets the statistics identified by the given names.
        /// </summary>
        public override void ResetStatistics(string[] statistics)
        {
            // Names are joined with commas and no spaces. For example, {"A","B"} becomes "A,B". An
            // empty array sends an empty string, which the parameterless overload uses to mean
            // every statistic.
            string s = "";
            for (int i = 0; i < statistics.Length; i++)
            {
                if (s.Length > 0) s += ",";
                s += statistics[i];
            }
            _ResetStatistics(s);
        }

        /// <summary> 
        /// Resets the statistics identified by statistics. 
        /// </summary>
        public override void ResetStatistics(StatisticCategories statistics)
        {
            // Manufacturer maps to the prefix "M_" and Upos to "U_". Any other category leaves the
            // qualifier empty, which is the same string that ResetStatistics() sends for all
            // statistics.
            string qual = "";
            switch (statistics)
            {
                case StatisticCategories.Manufacturer: qual = "M_"; break;
                case StatisticCategories.Upos: qual = "U_"; break;
            }
            _ResetStatistics(qual);
        }
        /// <summary> 
        /// Resets all available statistics. 
        /// </summary>
        public override void ResetStatistics()
        {
            // An empty name string asks for all statistics. The category overload sends the same
            // string when the category is neither Manufacturer nor Upos.
            _ResetStatistics("");
        }
        /// <summary> 
        /// Returns the statistic labeled by statistics.
        /// </summary>
        public override string RetrieveStatistic(string statistic)
        {
            return _RetrieveStatistics(statistic);
        }
        /// <summary> 
        /// Returns the statistics labeled by statistics.
        /// </summary>
        public override string RetrieveStatistics(string[] statistics)
        {
            // Same comma joining as ResetStatistics(string[]). An empty array sends "", so it
            // returns the same result as RetrieveStatistics().
            string s = "";
            for (int i = 0; i < statistics.Length; i++)
            {
                if (s.Length > 0) s += ",";
                s += statistics[i];
            }
            return _RetrieveStatistics(s);
        }
        /// <summary> 
        /// Returns the statistics identified by statistics.
        /// </summary>
        public override string RetrieveStatistics(StatisticCategories statistics)
        {
            // "M_" selects manufacturer statistics and "U_" the UPOS ones. Any other category
            // falls through to "", which retrieves everything.
            string qual = "";
            switch (statistics)
            {
                case StatisticCategories.Manufacturer: qual = "M_"; break;
                case StatisticCategories.Upos: qual = "U_"; break;
            }
            return _RetrieveStatistics(qual);
        }
        /// <summary> 
        /// Returns all fiscal statistics available to the user. 
        /// </summary>
        public override string RetrieveStatistics()
        {
            return _RetrieveStatistics("");
        }

        /// <summary> 
        /// The version of the service object. The value returned should be a dotted sequence of up to four decimal numbers. A minimum of two is required.
        /// </summary>
        public override Version ServiceObjectVersion
        {
            get
            {
                // The driver encodes its version as one integer with three decimal digits per
                // part, major×1000000 + minor×1000 + build. For example, 1012003 becomes 1.12.3.
                var ver = fp.ServiceObjectVersion;
                // The fourth part is fixed at 2 and does not come from the driver. A part above
                // 999 would overflow into the next part, so % 1000 keeps each field to three
                // digits.
                return new Version(ver / 1000000 % 1000, ver / 1000 % 1000, ver % 1000, 2);
            }
        }
        /// <summary> 
        /// The brief concise description of the service object. This description should contain details such as the environment and devices being supported.
        /// </summary>
        public override string ServiceObjectDescription
        {
            // The driver's own description is kept and prefixed, so tools can see both that this
            // is the bridge and which driver lies behind it.
            get { return string.Format(OPOSBridgeConst.so_description_fmt, fp.ServiceObjectDescription); }
        }
        /// <summary> 
        /// The current state of the ControlObject.
        /// </summary>
        public override ControlState State
        {
            get { return (ControlState)fp.State; }
        }
        /// <summary> 
        /// Occurs for device status updates where no other event is more appropriate. 
        /// </summary>
        public override event StatusUpdateEventHandler StatusUpdateEvent;
        /// <summary> 
        /// Updates statistics.
        /// </summary>
        public override void UpdateStatistic(string name, object value)
        {
            // Sent as a single "name=value" pair, with the value written by its ToString(). For
            // example, name "X" and value 3 give "X=3".
            _UpdateStatistics(string.Format("{0}={1}", name, value));
        }
        /// <summary> 
        /// Updates the specified statistics identified by statistics. 
        /// </summary>
        public override void UpdateStatistics(StatisticCategories statistics, object value)
        {
            // The category prefix stands in the place of a name. For example, Manufacturer with
            // value 0 gives "M_=0". Any other category gives "=0", with no name at all.
            string qual = "";
            switch (statistics)
            {
                case StatisticCategories.Manufacturer: qual = "M_"; break;
                case StatisticCategories.Upos: qual = "U_"; break;
            }
            _UpdateStatistics(string.Format("{0}={1}", qual, value));
        }
        /// <summary> 
        /// Updates the given statistics with their values. 
        /// </summary>
        public override void UpdateStatistics(Statistic[] statistics)
        {
            // Each statistic becomes "name=value", joined by commas. For example, A=1 and B=2 give
            // "A=1,B=2". An empty array sends an empty string.
            string s = "";
            for (int i = 0; i < statistics.Length; i++)
            {
                if (s.Length > 0) s += ",";
                s += string.Format("{0}={1}", statistics[i].Name, statistics[i].Value);
            }
            _UpdateStatistics(s);
        }
    }


}
