using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using Alritec.Framework.Plugin.Core.Util;
using Newtonsoft.Json;
using PrintBusiness;
using Stubs.Printing;
using W;

namespace NPrint
{
    /// <summary>
    /// 发票打印: takes a print request ({"batchFlag","type":W.PrintType,"content":[InvoiceData...]})
    /// and prints each invoice (Print_FP) or its goods list (Print_QD) on the default printer, or on
    /// the stand-in printer where none is installed. Answers a PrintResult as JSON.
    /// </summary>
    public class PrintForm
    {
        /// <summary>
        /// Per-print state carried across PrintPage events and reset in Print. One PrintForm
        /// therefore runs one print at a time.
        /// </summary>
        private List<List<string>> documents;
        private int documentIndex;
        private int lineIndex;

        /// <summary>
        /// Always answers JSON. Result is true only when ErrList is empty, and ResultMsg joins
        /// errors with ";", e.g. "a;b". Print_NULL prints nothing and succeeds.
        /// </summary>
        public string AnalysisData4Dll(string param)
        {
            NPrint.PrintResult printResult = new NPrint.PrintResult();
            printResult.ErrList = new List<string>();
            try
            {
                CloudFpxx request = JsonConvert.DeserializeObject<CloudFpxx>(param);
                W.PrintType printType;
                if (request == null || request.content == null || request.content.Length == 0)
                {
                    printResult.ErrList.Add("没有要打印的发票");
                }
                else if (!Enum.TryParse(request.type, out printType) || !Enum.IsDefined(typeof(W.PrintType), printType))
                {
                    printResult.ErrList.Add("打印类型错误:" + request.type);
                }
                else if (printType != W.PrintType.Print_NULL)
                {
                    Print(request.content, printType);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogManage.Error("打印失败", ex);
                printResult.ErrList.Add("打印失败:" + ex.Message);
            }
            printResult.Result = printResult.ErrList.Count == 0;
            printResult.ResultMsg = string.Join(";", printResult.ErrList);
            return JsonConvert.SerializeObject(printResult);
        }

        private void Print(InvoiceData[] invoices, W.PrintType printType)
        {
            documents = new List<List<string>>();
            foreach (InvoiceData invoice in invoices)
            {
                // Print_FP prints the full invoice. Every other defined type prints the goods
                // list.
                documents.Add(printType == W.PrintType.Print_FP ? InvoiceLines(invoice) : ListLines(invoice));
            }
            documentIndex = 0;
            lineIndex = 0;
            using (PrintDocument document = new PrintDocument())
            {
                // The job name comes from the first invoice only.
                document.DocumentName = printType + "_" + invoices[0].fpdm + "_" + invoices[0].fphm;
                document.PrintPage += Document_PrintPage;
                // Without any installed printer, the page is rendered through ImagePrinter
                // instead.
                if (PrinterSettings.InstalledPrinters.Count > 0)
                {
                    document.Print();
                }
                else
                {
                    ImagePrinter.Print(document);
                }
            }
        }

        private static List<string> InvoiceLines(InvoiceData invoice)
        {
            List<string> lines = new List<string>();
            lines.Add("发票代码:" + invoice.fpdm + "  发票号码:" + invoice.fphm + "  开票日期:" + invoice.kprq);
            lines.Add("机器编号:" + invoice.jqbh + "  校验码:" + invoice.jym);
            lines.Add("购买方:" + invoice.buyerName + "  " + invoice.taxnum);
            lines.Add("    " + invoice.address + " " + invoice.phone + "  " + invoice.account);
            lines.AddRange(DetailLines(invoice));
            lines.Add("合计:" + invoice.f_bhtaxtotal_calc + "  税额:" + invoice.f_taxtotal_calc + "  价税合计:" + invoice.f_ordertotal_calc);
            lines.Add("销售方:" + invoice.saleName + "  " + invoice.saleTaxnum);
            lines.Add("    " + invoice.saleAddress + " " + invoice.salephone + "  " + invoice.saleBankName + " " + invoice.saleBankAccount);
            lines.Add("备注:" + invoice.remark);
            lines.Add("收款人:" + invoice.payee + "  复核:" + invoice.checker + "  开票人:" + invoice.clerk);
            return lines;
        }

        private static List<string> ListLines(InvoiceData invoice)
        {
            List<string> lines = new List<string>();
            lines.Add("销售货物或者提供应税劳务清单  发票代码:" + invoice.fpdm + "  发票号码:" + invoice.fphm);
            lines.Add("购买方:" + invoice.buyerName + "  销售方:" + invoice.saleName);
            lines.AddRange(DetailLines(invoice));
            lines.Add("填开日期:" + invoice.kprq);
            return lines;
        }

        private static IEnumerable<string> DetailLines(InvoiceData invoice)
        {
            // A null detail list adds no lines rather than throwing.
            if (invoice.detail == null)
            {
                yield break;
            }
            foreach (PrintBusiness.detail item in invoice.detail)
            {
                // Columns are separated by two spaces. string.Join writes null fields as empty.
                yield return string.Join("  ", item.goodsName, item.specAndTypes, item.unit, item.number.ToString(), item.price.ToString(),
                    item.taxFreeAmount, item.taxRate, item.tax);
            }
        }

        /// <summary>Each invoice starts a page; lines that do not fit go on the next.</summary>
        private void Document_PrintPage(object sender, PrintPageEventArgs e)
        {
            e.Graphics.TextRenderingHint = FontSetupUtil.TextHint;
            using (Font font = new Font(FontSetupUtil.FontName, 10f))
            {
                float lineHeight = font.GetHeight(e.Graphics);
                float y = e.MarginBounds.Top;
                List<string> lines = documents[documentIndex];
                // A line is drawn only if its full height fits above the bottom margin. lineIndex
                // survives between pages, so the next page resumes at the first line not drawn.
                for (; lineIndex < lines.Count && y + lineHeight <= e.MarginBounds.Bottom; lineIndex++)
                {
                    e.Graphics.DrawString(lines[lineIndex], font, Brushes.Black, e.MarginBounds.Left, y);
                    y += lineHeight;
                }
            }
            // A finished invoice advances to the next one, which starts on a fresh page even if
            // space remains.
            if (lineIndex >= documents[documentIndex].Count)
            {
                documentIndex++;
                lineIndex = 0;
            }
            e.HasMorePages = documentIndex < documents.Count;
        }
    }
}
