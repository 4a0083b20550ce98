/*
 * Holds one invoice's print data as plain settable properties, with its line items in a list of
 * detail objects and a nested invoiceVehicleInfo; neither class validates, converts or formats any
 * value itself.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PrintBusiness
{
    /// <summary>
    /// 发票打印模型
    /// </summary>
    public class InvoiceData
    {
        public string account { get; set; }
        public string address { get; set; }
        public string buyerName { get; set; }
        public string cRC { get; set; }
        public string vehicleFlag { get; set; }
        public string checker { get; set; }
        /// <summary>
        /// 开票员
        /// </summary>
        public string clerk { get; set; }
        public string cpybz { get; set; }
        /// <summary>
        /// Stays null unless assigned because no initializer creates the list, so code that loops
        /// over the line items has to allow for a missing list; each entry is one detail row.
        /// </summary>
        public List<detail> detail { get; set; }
        public string ewm { get; set; }
        /// <summary>
        /// The three calculated totals are text rather than numbers, so any arithmetic on them
        /// needs a parse first, and the caller has to decide what to do with text that does not
        /// parse.
        /// </summary>
        public string f_bhtaxtotal_calc { get; set; }
        public string f_ordertotal_calc { get; set; }
        public string f_taxtotal_calc { get; set; }
        public string fpdm { get; set; }
        public string fphm { get; set; }
        public string fpmw { get; set; }
        public string invoiceId { get; set; }
        public string invoiceLine { get; set; }
        public string invoiceValidStatus { get; set; }
        public string invoice_time { get; set; }
        public string jqbh { get; set; }
        public string jym { get; set; }
        public string kprq { get; set; }
        public string kptype { get; set; }
        public string orderno { get; set; }
        public string payee { get; set; }
        public string phone { get; set; }
        public string qdAndZkeFlag { get; set; }
        public string qdbz { get; set; }
        public string qdxmmc { get; set; }
        public string remark { get; set; }
        public string saleAccount { get; set; }
        public string saleBankName { get; set; }
        public string saleBankAccount { get; set; }
        public string saleAddress { get; set; }
        public string saleName { get; set; }
        public string saleTaxnum { get; set; }
        public string salephone { get; set; }
        public string taxnum { get; set; }
        public string telephone { get; set; }
        /// <summary>
        /// Stays null when not assigned, like every other reference-typed property here.
        /// </summary>
        public invoiceVehicleInfo invoiceVehicleInfo { get; set; }
    }
    /// <summary>
    /// 发票打印详情模型
    /// </summary>
    public class detail
    {
        /// <summary>
        /// Mixes text and decimal fields: number, price and taxFreePrice read 0 when never set,
        /// while the string fields, taxFreeAmount included, stay null.
        /// </summary>
        public string addedValueTaxMgr { get; set; }
        public string containTax { get; set; }
        public string deductions { get; set; }
        public string goodsCode { get; set; }
        public string goodsCodeAbb { get; set; }
        public string goodsName { get; set; }
        public string id { get; set; }
        public string incentivesFlag { get; set; }
        public string index { get; set; }
        public string invoiceId { get; set; }
        public string invoiceLineProperty { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal number { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal price { get; set; }
        public string selfCode { get; set; }
        public string specAndTypes { get; set; }
        public string tax { get; set; }
        public string taxAmount { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public string taxFreeAmount { get; set; }
        /// <summary>
        /// 不含税单价
        /// </summary>
        public decimal taxFreePrice { get; set; }
        /// <summary>
        /// Kept as text like tax and taxAmount, so using it with the decimal taxFreePrice needs a
        /// parse first, e.g. "0.13" parsed and multiplied by 100 gives 13.
        /// </summary>
        public string taxRate { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string unit { get; set; }
        public string zeroTaxRateFlag { get; set; }
    }

}
