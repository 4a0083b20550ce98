/*
 * Holds the display names of seven invoice kinds as public static strings. They are neither
 * readonly nor const, so any code can reassign them at runtime.
 */
using System;

namespace Alritec.FrameWork.MainForm.Wsbg
{
    public class FpName
    {
        public static String SpecialInvoice = "增值税专用发票";
        public static String PlainInvoice = "增值税普通发票";
        public static String MotorVehicleInvoice = "机动车销售统一发票";
        public static String ElectronicInvoice = "增值税电子普通发票";
        public static String RollInvoice = "机动车销售统一发票～税控车辆通行费发票";
        public static String FreightInvoice = "货物运输业增值税专用发票";
        public static String UsedCarInvoice = "二手车销售统一发票";
    }
}
