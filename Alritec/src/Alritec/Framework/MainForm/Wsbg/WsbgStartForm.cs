/*
 * Shows a fixed-size, always-on-top dialog with two grids. The upper grid lists
 * enterprise-information changes, one row per changed item, with its old and new content. The
 * lower, read-only grid lists invoice entries, each with two amounts. The caller builds the form
 * and then fills each grid through its public method. These methods read static state from
 * WsbgClientAndServer (a row count, industry lists and a flag) and the tax card created in the
 * constructor. initDgridview_QYXX clears the fields of the model it is given as it goes. The OK
 * button only closes the form.
 */
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.FrameWork.MainForm.Wsbg;
using Alritec.FTaxBase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;

namespace Alritec.Framework.MainForm.Wsbg
{
    public class WsbgStartForm : BaseForm
    {
        private List<FpModel> flist;

        private ILog logger;

        /// <summary>
        /// Supplies the tax clock and the enterprise type that decide whether entries with type
        /// code "004" get a row in initDgridview_PZSQ.
        /// </summary>
        private TaxCard taxcard;

        private IContainer components;

        private DataGridView dataGridViewQYXX;

        private ButtonPw btn_ok;

        private DataGridView dataGridViewPZSQ;

        private Label label2;

        private Label label3;

        private Label label4;

        private DataGridViewTextBoxColumn Column1;

        private DataGridViewTextBoxColumn Column2;

        private DataGridViewTextBoxColumn Column3;

        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;

        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;

        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;

        /// <summary>
        /// The tax card and logger are set up before InitializeComponent, but the grids exist only
        /// after it returns. Both fill methods must therefore be called on a fully constructed
        /// form.
        /// </summary>
        public WsbgStartForm()
        {
            this.flist = new List<FpModel>();
            this.logger = LogUtil.GetLogger<WsbgStartForm>();
            this.taxcard = TaxCardFactory.CreateTaxCard();
            this.InitializeComponent();
        }

        /// <summary>
        /// Message 161 is WM_NCLBUTTONDOWN, and a WParam of 2 is HTCAPTION, so this catches a
        /// left-button press on the title bar. It rewrites the press as WM_LBUTTONDOWN (513) with
        /// zero coordinates before default handling. The caption press therefore never reaches the
        /// default handling that starts dragging the window. All other messages pass through
        /// unchanged.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (((m.Msg == 161) && (m.WParam.ToInt32() == 2)))
            {
                m.Msg = 513;
                m.LParam = IntPtr.Zero;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Appends one row to the lower grid for each list item whose InvoiceTypeCode is one of
        /// seven recognised codes; items with any other code add nothing. Rows are only appended,
        /// never cleared, so calling this twice shows every entry twice. An empty list leaves the
        /// grid untouched.
        /// </summary>
        public void initDgridview_PZSQ(List<FpModel> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Read before Rows.Add, so num is the index of the row about to be added. This
                // holds because the grid disallows user-added rows, so there is no trailing
                // new-row placeholder in RowCount.
                int num = this.dataGridViewPZSQ.RowCount;
                // The type-code checks are separate ifs, not else-ifs, but each item has a single
                // code, so at most one branch runs per item.
                if (("004" == list[i].InvoiceTypeCode))
                {
                    // Hides a "004" entry only when all three hold: the tax clock month is before
                    // 201607, the enterprise is ISXGM, and XGMZP_FLAG is not "1.0". The yyyyMM
                    // strings have fixed width, so CompareTo orders them like dates. For example,
                    // a clock of May 2016 gives "201605", which is below "201607". With ISXGM true
                    // and the flag "0", the row is skipped; with the flag "1.0", the row is shown.
                    if (!((this.taxcard.TaxClock.ToString("yyyyMM").CompareTo("201607") < 0) && this.taxcard.QYLX.ISXGM && !("1.0".Equals(WsbgClientAndServer.XGMZP_FLAG))))
                    {
                        this.dataGridViewPZSQ.Rows.Add();
                        this.dataGridViewPZSQ.Rows[num].Cells[0].Value = "手工购买的增值税普通发票";
                        if (!string.IsNullOrEmpty(list[i].ElectronicCode))
                        {
                            // Non-empty text is parsed as a decimal and shown with two decimals,
                            // so "12.5" becomes "12.50" and "3" becomes "3.00". Text that is not a
                            // number makes Convert.ToDecimal throw and stops the fill. Null or
                            // empty text is stored as it is.
                            this.dataGridViewPZSQ.Rows[num].Cells[1].Value = Convert.ToDecimal(list[i].ElectronicCode).ToString("0.00");
                        }
                        else
                        {
                            this.dataGridViewPZSQ.Rows[num].Cells[1].Value = list[i].ElectronicCode;
                        }
                        // BillingSerial goes into cell 2 unformatted. Only cells 1 and 3 receive
                        // the two-decimal formatting.
                        this.dataGridViewPZSQ.Rows[num].Cells[2].Value = list[i].BillingSerial;
                        if (!string.IsNullOrEmpty(list[i].BillingSequence))
                        {
                            this.dataGridViewPZSQ.Rows[num].Cells[3].Value = Convert.ToDecimal(list[i].BillingSequence).ToString("0.00");
                        }
                        else
                        {
                            this.dataGridViewPZSQ.Rows[num].Cells[3].Value = list[i].BillingSequence;
                        }
                    }
                }

                // Every branch below repeats the same four-cell layout. Only the label in cell 0
                // changes with the type code.
                if (("008" == list[i].InvoiceTypeCode))
                {
                    this.dataGridViewPZSQ.Rows.Add();
                    this.dataGridViewPZSQ.Rows[num].Cells[0].Value = "初始化领用的增值税普通发票";
                    if (!string.IsNullOrEmpty(list[i].ElectronicCode))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = Convert.ToDecimal(list[i].ElectronicCode).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = list[i].ElectronicCode;
                    }
                    this.dataGridViewPZSQ.Rows[num].Cells[2].Value = list[i].BillingSerial;
                    if (!string.IsNullOrEmpty(list[i].BillingSequence))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = Convert.ToDecimal(list[i].BillingSequence).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = list[i].BillingSequence;
                    }
                }

                if (("006" == list[i].InvoiceTypeCode))
                {
                    this.dataGridViewPZSQ.Rows.Add();
                    this.dataGridViewPZSQ.Rows[num].Cells[0].Value = "手工领用的增值税专用发票";
                    if (!string.IsNullOrEmpty(list[i].ElectronicCode))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = Convert.ToDecimal(list[i].ElectronicCode).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = list[i].ElectronicCode;
                    }
                    this.dataGridViewPZSQ.Rows[num].Cells[2].Value = list[i].BillingSerial;
                    if (!string.IsNullOrEmpty(list[i].BillingSequence))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = Convert.ToDecimal(list[i].BillingSequence).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = list[i].BillingSequence;
                    }
                }
                if (("012" == list[i].InvoiceTypeCode))
                {
                    this.dataGridViewPZSQ.Rows.Add();
                    this.dataGridViewPZSQ.Rows[num].Cells[0].Value = "初始化领用的增值税专用发票";
                    if (!string.IsNullOrEmpty(list[i].ElectronicCode))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = Convert.ToDecimal(list[i].ElectronicCode).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = list[i].ElectronicCode;
                    }
                    this.dataGridViewPZSQ.Rows[num].Cells[2].Value = list[i].BillingSerial;
                    if (!string.IsNullOrEmpty(list[i].BillingSequence))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = Convert.ToDecimal(list[i].BillingSequence).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = list[i].BillingSequence;
                    }
                }
                if (("026" == list[i].InvoiceTypeCode))
                {
                    this.dataGridViewPZSQ.Rows.Add();
                    this.dataGridViewPZSQ.Rows[num].Cells[0].Value = "手工领用的机动车专用发票";
                    if (!string.IsNullOrEmpty(list[i].ElectronicCode))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = Convert.ToDecimal(list[i].ElectronicCode).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = list[i].ElectronicCode;
                    }
                    this.dataGridViewPZSQ.Rows[num].Cells[2].Value = list[i].BillingSerial;
                    if (!string.IsNullOrEmpty(list[i].BillingSequence))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = Convert.ToDecimal(list[i].BillingSequence).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = list[i].BillingSequence;
                    }
                }
                if (("034" == list[i].InvoiceTypeCode))
                {
                    this.dataGridViewPZSQ.Rows.Add();
                    this.dataGridViewPZSQ.Rows[num].Cells[0].Value = "代开的机动车专用发票";
                    if (!string.IsNullOrEmpty(list[i].ElectronicCode))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = Convert.ToDecimal(list[i].ElectronicCode).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = list[i].ElectronicCode;
                    }
                    this.dataGridViewPZSQ.Rows[num].Cells[2].Value = list[i].BillingSerial;
                    if (!string.IsNullOrEmpty(list[i].BillingSequence))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = Convert.ToDecimal(list[i].BillingSequence).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = list[i].BillingSequence;
                    }
                }
                if (("018" == list[i].InvoiceTypeCode))
                {
                    this.dataGridViewPZSQ.Rows.Add();
                    this.dataGridViewPZSQ.Rows[num].Cells[0].Value = "手工领用的货物运输业增值税专用发票";
                    if (!string.IsNullOrEmpty(list[i].ElectronicCode))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = Convert.ToDecimal(list[i].ElectronicCode).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[1].Value = list[i].ElectronicCode;
                    }
                    this.dataGridViewPZSQ.Rows[num].Cells[2].Value = list[i].BillingSerial;
                    if (!string.IsNullOrEmpty(list[i].BillingSequence))
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = Convert.ToDecimal(list[i].BillingSequence).ToString("0.00");
                    }
                    else
                    {
                        this.dataGridViewPZSQ.Rows[num].Cells[3].Value = list[i].BillingSequence;
                    }
                }
            }
        }
        
        /// <summary>
        /// Fills the upper grid with one row per changed item. The loop runs bgxx_nmuber_qycstb
        /// times. On each pass the else-if chain picks the first field, in a fixed priority order,
        /// that is not "", adds its row, then sets that field to "". This blanking makes the next
        /// pass move on to the next changed field. As a result, the caller's model has these fields
        /// emptied afterwards. Example: with only TaxpayerName and Region set and a count of 3,
        /// pass 0 adds the name row, pass 1 adds the region row and pass 2 adds nothing.
        /// </summary>
        public void initDgridview_QYXX(BGXXModel bgxxmodel)
        {
            
            // Makes the industry-list row appear at most once. The branch clears no model field,
            // so without this flag it would match on every later pass.
            bool hysqShown = false;
            // Once a pass matches no branch, no later pass can match either, because state changes
            // only inside a branch. Rows therefore stay contiguous, and Rows[i] below is the row
            // just added, provided the grid was empty when the method started.
            for (int i = 0; i < WsbgClientAndServer.bgxx_nmuber_qycstb; i++)
            {
                // Recreated on each pass and only written. Writing arrRow[i] throws once i reaches
                // 21, so the loop count must not exceed 21.
                int[] arrRow = new int[21];
                // The test is against "" only, so a null field counts as changed and gets a row
                // with a null new value. It is then set to "", so it is handled once.
                if ("" != bgxxmodel.TaxpayerName)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.nsrmc_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Nsrmc_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.TaxpayerName;
                    bgxxmodel.TaxpayerName = "";
                }
                else if ("" != bgxxmodel.TaxAuthorityCode)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.ssswjgdm_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Ssswjgdm_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.TaxAuthorityCode;
                    bgxxmodel.TaxAuthorityCode = "";
                }
                else if ("" != bgxxmodel.TaxAuthorityName)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.swjgmc_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Swjgmc_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.TaxAuthorityName;
                    bgxxmodel.TaxAuthorityName = "";
                }
                else if ("" != bgxxmodel.TaxpayerType)
                {
                    // From this item onward, the raw field value is stored in the new-content
                    // cell's Tag, while its Value gets the matching display text. The old-content
                    // cell gets only display text.
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.nsrxz_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Nsrxz_show_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.TaxpayerType;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.Nsrxz_show;
                    bgxxmodel.TaxpayerType = "";
                }
                else if ("" != bgxxmodel.Region)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.tdqy_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Tdqy_show_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.Region;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.Tdqy_show;
                    bgxxmodel.Region = "";
                }
                else if ("" != bgxxmodel.PilotEnterpriseFlag)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.syncpfpqybs_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Syncpfpqybs_show_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.PilotEnterpriseFlag;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.Syncpfpqybs_show;
                    bgxxmodel.PilotEnterpriseFlag = "";
                }
                else if ("" != bgxxmodel.SourceEnterpriseFlag)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.tlysqybs_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Tlysqybs_show_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.SourceEnterpriseFlag;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.Tlysqybs_show;
                    bgxxmodel.SourceEnterpriseFlag = "";
                }
                else if ("" != bgxxmodel.ElectronicInvoiceFlag)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.dzfpbs_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Dzfpbs_show_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.ElectronicInvoiceFlag;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.Dzfpbs_show;
                    bgxxmodel.ElectronicInvoiceFlag = "";
                }
                else if ("" != bgxxmodel.GoodsCodeScope)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.spbmtsqy_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Spbmtsqy_show_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.GoodsCodeScope;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.Spbmtsqy_show;
                    bgxxmodel.GoodsCodeScope = "";
                }
                else if ("" != bgxxmodel.EnterpriseType)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.qylx_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Qylx_show_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.EnterpriseType;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.Qylx_show;
                    bgxxmodel.EnterpriseType = "";
                }
                else if ("" != bgxxmodel.TaxScaleFlagReason)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.TaxScaleFlagField;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.PreviousTaxScaleFlagDisplay;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.TaxScaleFlagReason;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.TaxScaleFlagDisplay;
                    bgxxmodel.TaxScaleFlagReason = "";
                }
                else if (!hysqShown && (WsbgClientAndServer.hysqxxList_QYCSTB != null) && (WsbgClientAndServer.hysqxxList_QYCSTB.Count > 0))
                {
                    hysqShown = true;
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.hysqdm_name;
                    if (WsbgClientAndServer.hysqxxList_old_QYCSTB != null)
                    {
                        // Both lists are joined in the same way: a leading "\r\n", then for each
                        // entry "\r\n" + code + "~" + name + "!!!". For one entry with code A and
                        // name B, this gives "\r\n\r\nA~B!!!".
                        string str = "\r\n";
                        for (int j = 0; j < WsbgClientAndServer.hysqxxList_old_QYCSTB.Count; j++)
                        {
                            str = str + "\r\n" + WsbgClientAndServer.hysqxxList_old_QYCSTB[j].Hysqdm_old + "~" + WsbgClientAndServer.hysqxxList_old_QYCSTB[j].Hysqmc_old + "!!!";
                        }

                        // Substring(1, Length - 1) drops only the first character, the leading
                        // "\r", so the example becomes "\n\r\nA~B!!!". An empty old list yields
                        // "\n". A null old list leaves the old-content cell unset.
                        this.dataGridViewQYXX.Rows[i].Cells[1].Value = str.Substring(1, str.Length - 1);
                    }
                    string str2 = "\r\n";
                    for (int k = 0; k < WsbgClientAndServer.hysqxxList_QYCSTB.Count; k++)
                    {
                        str2 = str2 + "\r\n" + WsbgClientAndServer.hysqxxList_QYCSTB[k].HysqCode + "~" + WsbgClientAndServer.hysqxxList_QYCSTB[k].HysqName + "!!!";
                    }
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = str2.Substring(1, str2.Length - 1);
                }
                else if ("" != bgxxmodel.RefinedOilEnterpriseFlag)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.cpyqybs_name;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Cpyqybz_show_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.RefinedOilEnterpriseFlag;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.RefinedOilEnterpriseFlagDisplay;
                    bgxxmodel.RefinedOilEnterpriseFlag = "";
                }
                else if ("" != bgxxmodel.RefinedOilStartTime)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.RefinedOilStartTimeField;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.Cpyqssj_show_old;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.RefinedOilStartTime;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.RefinedOilStartTimeDisplay;
                    bgxxmodel.RefinedOilStartTime = "";
                }
                else if ("" != bgxxmodel.RefinedOilEndTime)
                {
                    arrRow[i] = this.dataGridViewQYXX.Rows.Add();
                    this.dataGridViewQYXX.Rows[i].Cells[0].Value = BGXX_NAME.RefinedOilEndTimeField;
                    this.dataGridViewQYXX.Rows[i].Cells[1].Value = bgxxmodel.PreviousRefinedOilEndTimeDisplay;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Tag = bgxxmodel.RefinedOilEndTime;
                    this.dataGridViewQYXX.Rows[i].Cells[2].Value = bgxxmodel.RefinedOilEndTimeDisplay;
                    bgxxmodel.RefinedOilEndTime = "";
                }
            }
        }


        /// <summary>
        /// Closes the form without reading or changing either grid.
        /// </summary>
        private void btn_ok_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, not from the finalizer,
        /// then lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool bool_0)
        {
            if ((bool_0 && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(bool_0);
        }

        /// <summary>
        /// Designer-generated layout. The upper grid has change-item, original-content and
        /// new-content columns, each read-only. The lower grid is read-only with four columns, in
        /// the order the fill method writes cells 0 to 3. Both grids disallow user-added rows,
        /// which the fill methods' row-index arithmetic depends on. The form is fixed-size, has no
        /// minimize or maximize box, and stays on top.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle5 = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle6 = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle7 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WsbgStartForm));
            this.dataGridViewQYXX = new System.Windows.Forms.DataGridView();
            this.btn_ok = new Alritec.Framework.Plugin.Core.Controls.ButtonPw();
            this.dataGridViewPZSQ = new System.Windows.Forms.DataGridView();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewQYXX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPZSQ)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewQYXX
            // 
            this.dataGridViewQYXX.AllowUserToAddRows = false;
            this.dataGridViewQYXX.AllowUserToDeleteRows = false;
            this.dataGridViewQYXX.AllowUserToResizeRows = false;
            this.dataGridViewQYXX.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.dataGridViewQYXX.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            dataGridViewCellStyle.Font = new System.Drawing.Font("宋体", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewQYXX.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
            this.dataGridViewQYXX.ColumnHeadersHeight = 22;
            this.dataGridViewQYXX.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewQYXX.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            this.dataGridViewQYXX.EnableHeadersVisualStyles = false;
            this.dataGridViewQYXX.Location = new System.Drawing.Point(25, 45);
            this.dataGridViewQYXX.Name = "dataGridViewQYXX";
            this.dataGridViewQYXX.RowHeadersVisible = false;
            this.dataGridViewQYXX.RowTemplate.Height = 23;
            this.dataGridViewQYXX.Size = new System.Drawing.Size(601, 203);
            this.dataGridViewQYXX.TabIndex = 0;
            // 
            // btn_ok
            // 
            this.btn_ok.BackColorActive = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(150)))), ((int)(((byte)(243)))));
            this.btn_ok.BackColorNormal = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(118)))), ((int)(((byte)(210)))));
            this.btn_ok.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_ok.ForeColor = System.Drawing.Color.White;
            this.btn_ok.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_ok.Location = new System.Drawing.Point(544, 450);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(82, 30);
            this.btn_ok.TabIndex = 7;
            this.btn_ok.Text = "确定";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // dataGridViewPZSQ
            // 
            this.dataGridViewPZSQ.AllowUserToAddRows = false;
            this.dataGridViewPZSQ.AllowUserToDeleteRows = false;
            this.dataGridViewPZSQ.AllowUserToResizeRows = false;
            this.dataGridViewPZSQ.BackgroundColor = System.Drawing.SystemColors.ButtonHighlight;
            this.dataGridViewPZSQ.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewPZSQ.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewPZSQ.ColumnHeadersHeight = 22;
            this.dataGridViewPZSQ.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewPZSQ.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4});
            this.dataGridViewPZSQ.EnableHeadersVisualStyles = false;
            this.dataGridViewPZSQ.Location = new System.Drawing.Point(25, 280);
            this.dataGridViewPZSQ.Name = "dataGridViewPZSQ";
            this.dataGridViewPZSQ.ReadOnly = true;
            this.dataGridViewPZSQ.RowHeadersVisible = false;
            this.dataGridViewPZSQ.RowTemplate.Height = 23;
            this.dataGridViewPZSQ.Size = new System.Drawing.Size(601, 164);
            this.dataGridViewPZSQ.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("宋体", 9.75F);
            this.label2.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.label2.Location = new System.Drawing.Point(-18, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(685, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "提示：打*的项目为系统根据策略自动添加至报备信息中，如不需要报备请删除，若和实际不符请修改";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label3.Location = new System.Drawing.Point(12, 258);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(99, 19);
            this.label3.TabIndex = 11;
            this.label3.Text = "升版信息列表";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new System.Drawing.Point(12, 23);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(73, 19);
            this.label4.TabIndex = 13;
            this.label4.Text = "企业信息";
            // 
            // Column1
            // 
            defaultCellStyle.Font = new System.Drawing.Font("宋体", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Column1.DefaultCellStyle = defaultCellStyle;
            this.Column1.HeaderText = "变化项";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column1.Width = 198;
            // 
            // Column2
            // 
            defaultCellStyle2.Font = new System.Drawing.Font("宋体", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Column2.DefaultCellStyle = defaultCellStyle2;
            this.Column2.HeaderText = "原内容";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column2.Width = 200;
            // 
            // Column3
            // 
            defaultCellStyle3.Font = new System.Drawing.Font("宋体", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Column3.DefaultCellStyle = defaultCellStyle3;
            this.Column3.HeaderText = "变化后的内容";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column3.Width = 200;
            // 
            // dataGridViewTextBoxColumn1
            // 
            defaultCellStyle4.Font = new System.Drawing.Font("宋体", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = defaultCellStyle4;
            this.dataGridViewTextBoxColumn1.HeaderText = "报备事项";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn1.Width = 117;
            // 
            // dataGridViewTextBoxColumn2
            // 
            defaultCellStyle5.Font = new System.Drawing.Font("宋体", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = defaultCellStyle5;
            this.dataGridViewTextBoxColumn2.HeaderText = "发票种类代码";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn2.Width = 161;
            // 
            // dataGridViewTextBoxColumn3
            // 
            defaultCellStyle6.Font = new System.Drawing.Font("宋体", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dataGridViewTextBoxColumn3.DefaultCellStyle = defaultCellStyle6;
            this.dataGridViewTextBoxColumn3.HeaderText = "税控开票剩余金额";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Width = 160;
            // 
            // dataGridViewTextBoxColumn4
            // 
            defaultCellStyle7.Font = new System.Drawing.Font("宋体", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dataGridViewTextBoxColumn4.DefaultCellStyle = defaultCellStyle7;
            this.dataGridViewTextBoxColumn4.HeaderText = "离线开票剩余金额";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            this.dataGridViewTextBoxColumn4.Width = 160;
            // 
            // WsbgStartForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(663, 490);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dataGridViewPZSQ);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.dataGridViewQYXX);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WsbgStartForm";
            this.Text = " 升版信息列表";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewQYXX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPZSQ)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
