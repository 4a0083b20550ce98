/*
 * Holds one invoice record as ten string properties. Each property is a plain get/set over a
 * private backing field, with no validation or conversion. Values that look numeric, such as the
 * billing sequence or invoice number, are kept as text, so any parsing or comparison is left to
 * the caller. The constructor starts every field as an empty string, so a new instance returns
 * non-null values until a caller assigns null.
 */
using System;

namespace Alritec.FrameWork.MainForm.Wsbg
{
    public class FpModel
    {
        public String InvoiceTypeCode
        {
            get => this._InvoiceTypeCode;
            set => this._InvoiceTypeCode = value;
        }

        public String ElectronicCode
        {
            get => this._ElectronicCode;
            set => this._ElectronicCode = value;
        }

        public String BillingSerial
        {
            get => this._BillingSerial;
            set => this._BillingSerial = value;
        }

        public String BillingSequence
        {
            get => this._BillingSequence;
            set => this._BillingSequence = value;
        }

        public String VehicleBillingCode
        {
            get => this._VehicleBillingCode;
            set => this._VehicleBillingCode = value;
        }

        public String VehicleBillingTag
        {
            get => this._VehicleBillingTag;
            set => this._VehicleBillingTag = value;
        }

        public String InvoiceCode
        {
            get => this._InvoiceCode;
            set => this._InvoiceCode = value;
        }

        public String InvoiceNumber
        {
            get => this._InvoiceNumber;
            set => this._InvoiceNumber = value;
        }

        /// <summary>
        /// The status is free text, and the class does not restrict it to any set of allowed
        /// values.
        /// </summary>
        public String InvoiceStatus
        {
            get => this._InvoiceStatus;
            set => this._InvoiceStatus = value;
        }

        public String BillingMachineNumber
        {
            get => this._BillingMachineNumber;
            set => this._BillingMachineNumber = value;
        }

        /// <summary>
        /// The setters store whatever they are given, including null, so the constructor's
        /// empty-string defaults can be replaced with null.
        /// </summary>
        private String _InvoiceTypeCode;
        private String _ElectronicCode;
        private String _BillingSerial;
        private String _BillingSequence;
        private String _VehicleBillingCode;
        private String _VehicleBillingTag;
        private String _InvoiceCode;
        private String _InvoiceNumber;
        private String _InvoiceStatus;
        private String _BillingMachineNumber;


        /// <summary>
        /// In C# an object initializer runs after the constructor, so values given in new FpModel {
        /// ... } replace these empty defaults.
        /// </summary>
        public FpModel()
        {
            this._InvoiceTypeCode = "";
            this._ElectronicCode = "";
            this._BillingSerial = "";
            this._BillingSequence = "";
            this._VehicleBillingCode = "";
            this._VehicleBillingTag = "";
            this._InvoiceCode = "";
            this._InvoiceNumber = "";
            this._InvoiceStatus = "";
            this._BillingMachineNumber = "";
        }
    }
}
