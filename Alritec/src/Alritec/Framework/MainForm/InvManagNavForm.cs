/*
 * Runs a navigation page of invoice-management functions. Each single-function button and each
 * drop-down item passes one StringLookup.StringTable key to RunInvManageFunction, and five buttons
 * instead open a context menu of further items. On Load, the form passes the parent's main menu
 * strip, its own key list and actionIdLst to MenuCollection.MenuFunctionCollector.Collect.
 * InitializeFuncStatus then enables buttons and shows menu items according to which keys
 * actionIdLst holds at that point. The lists must exist before Load fires, and the status pass
 * must follow the collect step, because the status pass reads only actionIdLst.
 */
using System;
using System.Collections.Generic;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Framework.MainForm
{
    public partial class InvManagNavForm : BaseNavForm
    {
        /// <summary>
        /// Keys that InitializeFuncStatus tests with Contains. It starts empty and goes to the
        /// collector on Load, so at status time it holds whatever that call leaves in it.
        /// List&lt;string&gt;.Contains compares strings exactly, so a key must match character for
        /// character; repeated entries change nothing.
        /// </summary>
        private List<string> actionIdLst;
        /// <summary>
        /// Keys this page can run, handed to the collector with the main menu strip. Every key that
        /// a handler in this class passes to RunInvManageFunction appears here. A new button or
        /// item therefore needs its key added both here and in InitializeFuncStatus.
        /// </summary>
        private List<string> menuNameLst;

        public InvManagNavForm()
        {
            actionIdLst = new List<string>();
            // The functions of this page's buttons and drop-down items, looked for in the main menu.
            menuNameLst = new List<string> { StringLookup.StringTable.GetString(7674), StringLookup.StringTable.GetString(7724), StringLookup.StringTable.GetString(7782), StringLookup.StringTable.GetString(7830), StringLookup.StringTable.GetString(6628), StringLookup.StringTable.GetString(6674), StringLookup.StringTable.GetString(6720), StringLookup.StringTable.GetString(7884), StringLookup.StringTable.GetString(7930), StringLookup.StringTable.GetString(7976), StringLookup.StringTable.GetString(8022), StringLookup.StringTable.GetString(8070), StringLookup.StringTable.GetString(8118), StringLookup.StringTable.GetString(8170), StringLookup.StringTable.GetString(8316), StringLookup.StringTable.GetString(8222), StringLookup.StringTable.GetString(8362), StringLookup.StringTable.GetString(8268), StringLookup.StringTable.GetString(8420), StringLookup.StringTable.GetString(6806), StringLookup.StringTable.GetString(8458), StringLookup.StringTable.GetString(8504), StringLookup.StringTable.GetString(6848), StringLookup.StringTable.GetString(8550), StringLookup.StringTable.GetString(8748), StringLookup.StringTable.GetString(8674), StringLookup.StringTable.GetString(8606), StringLookup.StringTable.GetString(8820), StringLookup.StringTable.GetString(8888), StringLookup.StringTable.GetString(8950), StringLookup.StringTable.GetString(9020), StringLookup.StringTable.GetString(9224), StringLookup.StringTable.GetString(9156), StringLookup.StringTable.GetString(9090) };
            // Called after both lists are built, because this call wires InvManagNavForm_Load,
            // which reads them. When StringTable flag 160 is set, the designer code returns before
            // creating any control or hooking Load, so the status code below never runs in that
            // case.
            InitializeComponent();
        }

        /// <summary>
        /// The form must be shown as an MDI child: MdiParent is dereferenced directly, so a null
        /// parent throws NullReferenceException here. Collect runs first because
        /// InitializeFuncStatus takes every decision from actionIdLst alone.
        /// </summary>
        private void InvManagNavForm_Load(object sender, EventArgs e)
        {
            MenuCollection.MenuFunctionCollector.Collect(this.MdiParent.MainMenuStrip, menuNameLst, actionIdLst);
            InitializeFuncStatus();
        }

        /// <summary>
        /// 初始化发票管理功能导航页面各功能按钮状态。
        /// </summary>
        private void InitializeFuncStatus()
        {
            // If StringTable flag 156 is false, nothing is changed. The designer sets neither
            // Enabled nor Visible, so every button then stays enabled and every menu item stays
            // visible.
            if (StringLookup.StringTable.GetFlag(156))
            {
                // Single-function buttons are enabled only when their exact key was collected. In
                // each of these seven lines, the key tested is the same one the button's click
                // handler runs.
                this.btnHandlerBill.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(7674));
                this.btnInvInfo.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(7724));
                this.btnRedInv.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(7782));
                this.btnFaPiaoYanJiu.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(7830));
                this.btnCopyInv.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(6628));
                this.btnByhInfo.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(6674));
                this.btnByInv.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(6720));

                // btnMailInvoice opens cmQueryMenu instead of running a function. It is enabled
                // when any of the eleven keys behind that menu's items is present. The same OR
                // pattern covers the other four drop-down buttons, so an enabled drop-down button
                // always has at least one visible item to show.
                this.btnMailInvoice.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(7884)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(7930)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(7976)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8022)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8070)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8118)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8170)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8316)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8222)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8362)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8268));

                // btnInvDataReport opens cmInvGetMenu, and these five keys are exactly the keys of
                // that menu's items.
                this.btnInvDataReport.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8420)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(6806)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8458)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8504)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(6848));

                // btnInvInfoMenu opens cmInvInfoMenu; its four items run these keys, listed here
                // in a different order, which the OR makes irrelevant.
                this.btnInvInfoMenu.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8550)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8748)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8674)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8606));

                // Example: if only the key at 8888 was collected, this line yields true and
                // cmInvRedInvoiceMenu shows miInvCopyInfoNumberMatch alone. btnInvCopy below
                // yields false, since none of its five keys is present.
                this.btnInvRedInvoice.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8820)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(8888));

                // btnInvCopy opens cmInvCopyMenu, whose five Table items run these keys.
                this.btnInvCopy.Enabled = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8950)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(9020)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(9224)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(9156)) ||
                      this.actionIdLst.Contains(StringLookup.StringTable.GetString(9090));

                // Each menu item is shown only if the key its own click handler runs was
                // collected. Hidden items stay in their menus, so changing a handler's key means
                // changing its line here too.
                this.miQueryHandlerInv.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(7884));
                this.miMailInvoice.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(7930));
                this.miInvGetAuto.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(7976));
                this.miInvGetWhole.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8022));
                this.miInvGetColumn.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8070));
                this.miInvGetBatch.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8118));
                this.miInvGetCorrect.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8170));
                this.miInvDataReport.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8222));
                this.miFaPiaoYanJiu.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8316));
                this.miByInv.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8362));
                this.miQueryMore.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8268));

                // Visibility of cmInvGetMenu's items, matching the five keys OR-ed for
                // btnInvDataReport.
                this.miInvInfoUploadAll.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8420));
                this.miInvInfoPartialUpload.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(6806));
                this.miInvInfoMasterSync.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8458));
                this.miInvInfoRevisionImport.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8504));
                this.miInvInfoSaleAgainstValidationRules.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(6848));

                // Pairs are matched per item, not by list order: the export item uses 8606 and the
                // last item uses 8748, as their handlers do.
                this.miInvRedInvoiceImport.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8550));
                this.miInvRedInvoiceEcport.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8606));
                this.miInvRedInvoiceBatchQuery.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8674));
                this.miInvRedInvoiceMore.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8748));

                // The two items of cmInvRedInvoiceMenu, matching the two keys OR-ed for
                // btnInvRedInvoice.
                this.miInvCopyInfoCollect.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8820));
                this.miInvCopyInfoNumberMatch.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8888));

                // TableExportSPC tests 9090 and TableExportRV tests 9156, matching their handlers,
                // although the OR for btnInvCopy lists these keys in another order.
                this.TableInView.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(8950));
                this.TableExportSPB.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(9020));
                this.TableExportSPC.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(9090));
                this.TableExportRV.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(9156));
                this.TableExportMore.Visible = this.actionIdLst.Contains(StringLookup.StringTable.GetString(9224));
            }
        }

        /// <summary>
        /// Every function-running handler passes its key through this method to
        /// ToolUtil.RunFuction. The method itself checks nothing against actionIdLst; it relies on
        /// the Enabled and Visible states set by InitializeFuncStatus.
        /// </summary>
        private void RunInvManageFunction(string sFunctionId)
        {
            ToolUtil.RunFuction(sFunctionId);
        }

        /// <summary>
        /// Opens cmQueryMenu at point (0,0) in the clicked button's coordinates, its top-left
        /// corner, dropping below and to the left of it. The cast assumes the handler is attached
        /// only to a Button; any other sender type would throw InvalidCastException.
        /// </summary>
        private void btnMailInvoice_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button btn = (System.Windows.Forms.Button)sender;
            this.cmQueryMenu.Show(btn, new System.Drawing.Point(0, 0), System.Windows.Forms.ToolStripDropDownDirection.BelowLeft);
        }

        /// <summary>
        /// Runs the same key that InitializeFuncStatus tests to enable this button.
        /// </summary>
        private void btnHandlerBill_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(7674));
        }

        private void btnByInv_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(6720));
        }

        /// <summary>
        /// Opens cmInvGetMenu rather than running a function itself, placed the same way as in
        /// btnMailInvoice_Click.
        /// </summary>
        private void btnInvDataReport_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button btn = (System.Windows.Forms.Button)sender;
            this.cmInvGetMenu.Show(btn, new System.Drawing.Point(0, 0), System.Windows.Forms.ToolStripDropDownDirection.BelowLeft);
        }

        private void btnFaPiaoYanJiu_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(7830));
        }

        private void btnByhInfo_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(6674));
        }

        private void btnRedInv_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(7782));
        }

        private void btnCopyInv_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(6628));
        }

        private void btnInvInfo_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(7724));
        }

        /// <summary>
        /// Opens cmInvInfoMenu, whose items run the four keys tested for this button's Enabled
        /// state.
        /// </summary>
        private void btnInvInfoMenu_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button btn = (System.Windows.Forms.Button)sender;
            this.cmInvInfoMenu.Show(btn, new System.Drawing.Point(0, 0), System.Windows.Forms.ToolStripDropDownDirection.BelowLeft);
        }

        /// <summary>
        /// Opens cmInvRedInvoiceMenu, which holds the two miInvCopyInfo items.
        /// </summary>
        private void btnInvRedInvoice_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button btn = (System.Windows.Forms.Button)sender;
            this.cmInvRedInvoiceMenu.Show(btn, new System.Drawing.Point(0, 0), System.Windows.Forms.ToolStripDropDownDirection.BelowLeft);
        }

        /// <summary>
        /// Opens cmInvCopyMenu, the menu holding the five Table items.
        /// </summary>
        private void btnInvCopy_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button btn = (System.Windows.Forms.Button)sender;
            this.cmInvCopyMenu.Show(btn, new System.Drawing.Point(0, 0), System.Windows.Forms.ToolStripDropDownDirection.BelowLeft);
        }

        /// <summary>
        /// Items of cmQueryMenu each run one key, the same key InitializeFuncStatus tests for that
        /// item's visibility.
        /// </summary>
        private void miQueryHandlerInv_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(7884));
        }

        private void miMailInvoice_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(7930));
        }

        private void miInvDataReport_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8222));
        }

        private void miByInv_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8362));
        }

        private void miFaPiaoYanJiu_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8316));
        }

        /// <summary>
        /// Handler names in this group read miGetInv while the items they serve read miInvGet. The
        /// designer wires miInvGetWhole to this method, so trace by key rather than by name.
        /// </summary>
        private void miGetInvWhole_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8022));
        }

        private void miGetInvColumn_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8070));
        }

        private void miGetInvBatch_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8118));
        }

        /// <summary>
        /// Wired to miInvGetAuto. Its key, 7976, is also one of the keys that enable
        /// btnMailInvoice.
        /// </summary>
        private void miGetInvAuto_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(7976));
        }

        private void miGetInvCorrect_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8170));
        }

        /// <summary>
        /// Last item of cmQueryMenu. Its Name and Text come from the string table, not from
        /// literals.
        /// </summary>
        private void miQueryMore_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8268));
        }

        /// <summary>
        /// Items of cmInvGetMenu, opened by btnInvDataReport_Click, follow.
        /// </summary>
        private void miInvInfoUploadAll_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8420));
        }

        private void miInvInfoPartialUpload_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(6806));
        }

        private void miInvInfoMasterSync_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8458));
        }

        private void miInvInfoRevisionImport_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8504));
        }

        private void miInvInfoSaleAgainstValidationRules_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(6848));
        }

        /// <summary>
        /// Items of cmInvInfoMenu, opened by btnInvInfoMenu_Click, follow.
        /// </summary>
        private void miInvRedInvoiceImport_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8550));
        }

        private void miInvRedInvoiceEcport_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8606));
        }

        private void miInvRedInvoiceBatchQuery_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8674));
        }

        /// <summary>
        /// Like miQueryMore, this item takes its Name and Text from the string table.
        /// </summary>
        private void miInvRedInvoiceMore_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8748));
        }

        /// <summary>
        /// Items of cmInvRedInvoiceMenu, opened by btnInvRedInvoice_Click. The Text of this item
        /// comes from the same string-table entry as TableExportSPB's.
        /// </summary>
        private void miInvCopyInfoCollect_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8820));
        }

        private void miInvCopyInfoNumberMatch_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8888));
        }

        /// <summary>
        /// Items of cmInvCopyMenu, opened by btnInvCopy_Click, follow.
        /// </summary>
        private void TableInView_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(8950));
        }

        private void TableExportSPB_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(9020));
        }

        private void TableExportSPC_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(9090));
        }

        private void TableExportRV_Click(object sender, EventArgs e)
        {
            this.RunInvManageFunction(StringLookup.StringTable.GetString(9156));
        }

        private void TableExportMore_Click(object sender, EventArgs e)
        {
            // Last item of cmInvCopyMenu. Its key, 9224, is tested both for this item's visibility
            // and in the OR that enables btnInvCopy.
            this.RunInvManageFunction(StringLookup.StringTable.GetString(9224));
        }
    }
}
