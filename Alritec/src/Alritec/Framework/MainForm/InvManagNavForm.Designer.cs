using System.ComponentModel;
using System.Windows.Forms;
using Alritec.Framework.MainForm.Properties;

namespace Alritec.Framework.MainForm
{
    public partial class InvManagNavForm
    {
        private void InitializeComponent()
        {
            if (StringLookup.StringTable.GetFlag(160)) { return; }
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InvManagNavForm));
            this.btnInvDataReport = new System.Windows.Forms.Button();
            this.btnMailInvoice = new System.Windows.Forms.Button();
            this.btnByInv = new System.Windows.Forms.Button();
            this.btnFaPiaoYanJiu = new System.Windows.Forms.Button();
            this.btnByhInfo = new System.Windows.Forms.Button();
            this.btnRedInv = new System.Windows.Forms.Button();
            this.btnCopyInv = new System.Windows.Forms.Button();
            this.btnInvInfo = new System.Windows.Forms.Button();
            this.btnHandlerBill = new System.Windows.Forms.Button();
            this.cmQueryMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miQueryHandlerInv = new System.Windows.Forms.ToolStripMenuItem();
            this.miMailInvoice = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvDataReport = new System.Windows.Forms.ToolStripMenuItem();
            this.miByInv = new System.Windows.Forms.ToolStripMenuItem();
            this.miFaPiaoYanJiu = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvGetAuto = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvGetWhole = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvGetColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvGetBatch = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvGetCorrect = new System.Windows.Forms.ToolStripMenuItem();
            this.miQueryMore = new System.Windows.Forms.ToolStripMenuItem();
            this.cmInvGetMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miInvInfoUploadAll = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvInfoPartialUpload = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvInfoMasterSync = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvInfoRevisionImport = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvInfoSaleAgainstValidationRules = new System.Windows.Forms.ToolStripMenuItem();
            this.btnInvInfoMenu = new System.Windows.Forms.Button();
            this.btnInvRedInvoice = new System.Windows.Forms.Button();
            this.btnInvCopy = new System.Windows.Forms.Button();
            this.cmInvInfoMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miInvRedInvoiceImport = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvRedInvoiceEcport = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvRedInvoiceBatchQuery = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvRedInvoiceMore = new System.Windows.Forms.ToolStripMenuItem();
            this.cmInvRedInvoiceMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miInvCopyInfoCollect = new System.Windows.Forms.ToolStripMenuItem();
            this.miInvCopyInfoNumberMatch = new System.Windows.Forms.ToolStripMenuItem();
            this.cmInvCopyMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.TableInView = new System.Windows.Forms.ToolStripMenuItem();
            this.TableExportSPB = new System.Windows.Forms.ToolStripMenuItem();
            this.TableExportSPC = new System.Windows.Forms.ToolStripMenuItem();
            this.TableExportRV = new System.Windows.Forms.ToolStripMenuItem();
            this.TableExportMore = new System.Windows.Forms.ToolStripMenuItem();
            this.NavPanle.SuspendLayout();
            this.cmQueryMenu.SuspendLayout();
            this.cmInvGetMenu.SuspendLayout();
            this.cmInvInfoMenu.SuspendLayout();
            this.cmInvRedInvoiceMenu.SuspendLayout();
            this.cmInvCopyMenu.SuspendLayout();
            this.SuspendLayout();
            //
            // NavPanle
            // 	
            this.NavPanle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.NavPanle.BackgroundImage = global::Alritec.Framework.MainForm.Properties.Resources.导航条背景;
            this.NavPanle.Controls.Add(this.btnInvCopy);
            this.NavPanle.Controls.Add(this.btnInvRedInvoice);
            this.NavPanle.Controls.Add(this.btnInvInfoMenu);
            this.NavPanle.Controls.Add(this.btnInvDataReport);
            this.NavPanle.Controls.Add(this.btnMailInvoice);
            this.NavPanle.Controls.Add(this.btnByInv);
            this.NavPanle.Controls.Add(this.btnFaPiaoYanJiu);
            this.NavPanle.Controls.Add(this.btnByhInfo);
            this.NavPanle.Controls.Add(this.btnRedInv);
            this.NavPanle.Controls.Add(this.btnCopyInv);
            this.NavPanle.Controls.Add(this.btnInvInfo);
            this.NavPanle.Controls.Add(this.btnHandlerBill);
            // 
            // btnInvDataReport
            // 
            this.btnInvDataReport.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票数据上报;
            this.btnInvDataReport.Location = new System.Drawing.Point(679, 336);
            this.btnInvDataReport.Name = "btnInvDataReport";
            this.btnInvDataReport.Size = new System.Drawing.Size(65, 75);
            this.btnInvDataReport.TabIndex = 9;
            this.btnInvDataReport.UseVisualStyleBackColor = true;
            this.btnInvDataReport.Click += new System.EventHandler(this.btnInvDataReport_Click);
            // 
            // btnMailInvoice
            // 
            this.btnMailInvoice.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票邮寄;
            this.btnMailInvoice.Location = new System.Drawing.Point(396, 239);
            this.btnMailInvoice.Name = "btnMailInvoice";
            this.btnMailInvoice.Size = new System.Drawing.Size(65, 75);
            this.btnMailInvoice.TabIndex = 12;
            this.btnMailInvoice.UseVisualStyleBackColor = true;
            this.btnMailInvoice.Click += new System.EventHandler(this.btnMailInvoice_Click);
            // 
            // btnByInv
            // 
            this.btnByInv.Image = global::Alritec.Framework.MainForm.Properties.Resources.字轨发票;
            this.btnByInv.Location = new System.Drawing.Point(679, 139);
            this.btnByInv.Name = "btnByInv";
            this.btnByInv.Size = new System.Drawing.Size(65, 75);
            this.btnByInv.TabIndex = 11;
            this.btnByInv.UseVisualStyleBackColor = true;
            this.btnByInv.Click += new System.EventHandler(this.btnByInv_Click);
            // 
            // btnFaPiaoYanJiu
            // 
            this.btnFaPiaoYanJiu.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票验旧;
            this.btnFaPiaoYanJiu.Location = new System.Drawing.Point(217, 426);
            this.btnFaPiaoYanJiu.Name = "btnFaPiaoYanJiu";
            this.btnFaPiaoYanJiu.Size = new System.Drawing.Size(65, 75);
            this.btnFaPiaoYanJiu.TabIndex = 13;
            this.btnFaPiaoYanJiu.UseVisualStyleBackColor = true;
            this.btnFaPiaoYanJiu.Click += new System.EventHandler(this.btnFaPiaoYanJiu_Click);
            // 
            // btnByhInfo
            // 
            this.btnByhInfo.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票作废;
            this.btnByhInfo.Location = new System.Drawing.Point(545, 336);
            this.btnByhInfo.Name = "btnByhInfo";
            this.btnByhInfo.Size = new System.Drawing.Size(65, 75);
            this.btnByhInfo.TabIndex = 10;
            this.btnByhInfo.UseVisualStyleBackColor = true;
            this.btnByhInfo.Click += new System.EventHandler(this.btnByhInfo_Click);
            // 
            // btnRedInv
            // 
            this.btnRedInv.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票红冲报表;
            this.btnRedInv.Location = new System.Drawing.Point(217, 308);
            this.btnRedInv.Name = "btnRedInv";
            this.btnRedInv.Size = new System.Drawing.Size(65, 75);
            this.btnRedInv.TabIndex = 14;
            this.btnRedInv.UseVisualStyleBackColor = true;
            this.btnRedInv.Click += new System.EventHandler(this.btnRedInv_Click);
            // 
            // btnCopyInv
            // 
            this.btnCopyInv.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票抄报;
            this.btnCopyInv.Location = new System.Drawing.Point(545, 139);
            this.btnCopyInv.Name = "btnCopyInv";
            this.btnCopyInv.Size = new System.Drawing.Size(65, 75);
            this.btnCopyInv.TabIndex = 7;
            this.btnCopyInv.UseVisualStyleBackColor = true;
            this.btnCopyInv.Click += new System.EventHandler(this.btnCopyInv_Click);
            // 
            // btnInvInfo
            // 
            this.btnInvInfo.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票信息;
            this.btnInvInfo.Location = new System.Drawing.Point(217, 188);
            this.btnInvInfo.Name = "btnInvInfo";
            this.btnInvInfo.Size = new System.Drawing.Size(65, 75);
            this.btnInvInfo.TabIndex = 6;
            this.btnInvInfo.UseVisualStyleBackColor = true;
            this.btnInvInfo.Click += new System.EventHandler(this.btnInvInfo_Click);
            // 
            // btnHandlerBill
            // 
            this.btnHandlerBill.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票录入;
            this.btnHandlerBill.Location = new System.Drawing.Point(50, 308);
            this.btnHandlerBill.Name = "btnHandlerBill";
            this.btnHandlerBill.Size = new System.Drawing.Size(65, 75);
            this.btnHandlerBill.TabIndex = 8;
            this.btnHandlerBill.UseVisualStyleBackColor = true;
            this.btnHandlerBill.Click += new System.EventHandler(this.btnHandlerBill_Click);
            // 
            // cmQueryMenu
            // 
            this.cmQueryMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miQueryHandlerInv,
            this.miMailInvoice,
            this.miInvDataReport,
            this.miByInv,
            this.miFaPiaoYanJiu,
            this.miInvGetAuto,
            this.miInvGetWhole,
            this.miInvGetColumn,
            this.miInvGetBatch,
            this.miInvGetCorrect,
            this.miQueryMore});
            this.cmQueryMenu.Name = StringLookup.StringTable.GetString(7100);
            this.cmQueryMenu.Size = new System.Drawing.Size(245, 246);
            // 
            // miQueryHandlerInv
            //
            this.miQueryHandlerInv.Name = "miQueryHandlerInv";
            this.miQueryHandlerInv.Size = new System.Drawing.Size(244, 22);
            this.miQueryHandlerInv.Text = "发票录入";
            this.miQueryHandlerInv.Click += new System.EventHandler(this.miQueryHandlerInv_Click);
            // 
            // miMailInvoice
            //
            this.miMailInvoice.Name = "miMailInvoice";
            this.miMailInvoice.Size = new System.Drawing.Size(244, 22);
            this.miMailInvoice.Text = "发票邮寄";
            this.miMailInvoice.Click += new System.EventHandler(this.miMailInvoice_Click);
            // 
            // miInvDataReport
            // 
            this.miInvDataReport.Name = "miInvDataReport";
            this.miInvDataReport.Size = new System.Drawing.Size(244, 22);
            this.miInvDataReport.Text = "发票数据上报";
            this.miInvDataReport.Click += new System.EventHandler(this.miInvDataReport_Click);
            // 
            // miByInv
            // 
            this.miByInv.Name = "miByInv";
            this.miByInv.Size = new System.Drawing.Size(244, 22);
            this.miByInv.Text = "字轨发票";
            this.miByInv.Click += new System.EventHandler(this.miByInv_Click);
            // 
            // miFaPiaoYanJiu
            // 
            this.miFaPiaoYanJiu.Name = "miFaPiaoYanJiu";
            this.miFaPiaoYanJiu.Size = new System.Drawing.Size(244, 22);
            this.miFaPiaoYanJiu.Text = "发票验旧";
            this.miFaPiaoYanJiu.Click += new System.EventHandler(this.miFaPiaoYanJiu_Click);
            // 
            // miInvGetAuto
            //
            this.miInvGetAuto.Name = "miInvGetAuto";
            this.miInvGetAuto.Size = new System.Drawing.Size(244, 22);
            this.miInvGetAuto.Text = "发票领取";
            this.miInvGetAuto.Click += new System.EventHandler(this.miGetInvAuto_Click);
            // 
            // miInvGetWhole
            // 
            this.miInvGetWhole.Name = "miInvGetWhole";
            this.miInvGetWhole.Size = new System.Drawing.Size(244, 22);
            this.miInvGetWhole.Text = "发票整卷领取";
            this.miInvGetWhole.Click += new System.EventHandler(this.miGetInvWhole_Click);
            // 
            // miInvGetColumn
            // 
            this.miInvGetColumn.Name = "miInvGetColumn";
            this.miInvGetColumn.Size = new System.Drawing.Size(244, 22);
            this.miInvGetColumn.Text = "发票整列领取";
            this.miInvGetColumn.Click += new System.EventHandler(this.miGetInvColumn_Click);
            // 
            // miInvGetBatch
            // 
            this.miInvGetBatch.Name = "miInvGetBatch";
            this.miInvGetBatch.Size = new System.Drawing.Size(244, 22);
            this.miInvGetBatch.Text = "发票批量领取";
            this.miInvGetBatch.Click += new System.EventHandler(this.miGetInvBatch_Click);
            //
            // miInvGetCorrect
            // 
            this.miInvGetCorrect.Name = "miInvGetCorrect";
            this.miInvGetCorrect.Size = new System.Drawing.Size(244, 22);
            this.miInvGetCorrect.Text = "盘上发票校正";
            this.miInvGetCorrect.Click += new System.EventHandler(this.miGetInvCorrect_Click);
            //
            // miQueryMore
            // 
            this.miQueryMore.Name = StringLookup.StringTable.GetString(9830);
            this.miQueryMore.Size = new System.Drawing.Size(244, 22);
            this.miQueryMore.Text = StringLookup.StringTable.GetString(9860);
            this.miQueryMore.Click += new System.EventHandler(this.miQueryMore_Click);
            // 
            // cmInvGetMenu
            // 
            this.cmInvGetMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miInvInfoUploadAll,
            this.miInvInfoPartialUpload,
            this.miInvInfoMasterSync,
            this.miInvInfoRevisionImport,
            this.miInvInfoSaleAgainstValidationRules});
            this.cmInvGetMenu.Name = StringLookup.StringTable.GetString(7402);
            this.cmInvGetMenu.Size = new System.Drawing.Size(329, 114);
            // 
            // miInvInfoUploadAll
            // 
            this.miInvInfoUploadAll.Name = "miInvInfoUploadAll";
            this.miInvInfoUploadAll.Size = new System.Drawing.Size(328, 22);
            this.miInvInfoUploadAll.Text = "发票信息整包上传";
            this.miInvInfoUploadAll.Click += new System.EventHandler(this.miInvInfoUploadAll_Click);
            // 
            // miInvInfoPartialUpload
            // 
            this.miInvInfoPartialUpload.Name = "miInvInfoPartialUpload";
            this.miInvInfoPartialUpload.Size = new System.Drawing.Size(328, 22);
            this.miInvInfoPartialUpload.Text = "发票信息部分上传";
            this.miInvInfoPartialUpload.Click += new System.EventHandler(this.miInvInfoPartialUpload_Click);
            // 
            // miInvInfoMasterSync
            // 
            this.miInvInfoMasterSync.Name = "miInvInfoMasterSync";
            this.miInvInfoMasterSync.Size = new System.Drawing.Size(328, 22);
            this.miInvInfoMasterSync.Text = "客户信息与税控设备数据主从同步";
            this.miInvInfoMasterSync.Click += new System.EventHandler(this.miInvInfoMasterSync_Click);
            // 
            // miInvInfoRevisionImport
            // 
            this.miInvInfoRevisionImport.Name = "miInvInfoRevisionImport";
            this.miInvInfoRevisionImport.Size = new System.Drawing.Size(328, 22);
            this.miInvInfoRevisionImport.Text = "客户信息与修正写入新金税卡";
            this.miInvInfoRevisionImport.Click += new System.EventHandler(this.miInvInfoRevisionImport_Click);
            // 
            // miInvInfoSaleAgainstValidationRules
            // 
            this.miInvInfoSaleAgainstValidationRules.Name = "miInvInfoSaleAgainstValidationRules";
            this.miInvInfoSaleAgainstValidationRules.Size = new System.Drawing.Size(328, 22);
            this.miInvInfoSaleAgainstValidationRules.Text = "按校验规则写入销方信息";
            this.miInvInfoSaleAgainstValidationRules.Click += new System.EventHandler(this.miInvInfoSaleAgainstValidationRules_Click);
            // 
            // btnInvInfoMenu
            // 
            this.btnInvInfoMenu.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票获取;
            this.btnInvInfoMenu.Location = new System.Drawing.Point(50, 50);
            this.btnInvInfoMenu.Name = StringLookup.StringTable.GetString(10040);
            this.btnInvInfoMenu.Size = new System.Drawing.Size(65, 75);
            this.btnInvInfoMenu.TabIndex = 15;
            this.btnInvInfoMenu.UseVisualStyleBackColor = true;
            this.btnInvInfoMenu.Click += new System.EventHandler(this.btnInvInfoMenu_Click);
            // 
            // btnInvRedInvoice
            // 
            this.btnInvRedInvoice.Image = global::Alritec.Framework.MainForm.Properties.Resources.红字发票;
            this.btnInvRedInvoice.Location = new System.Drawing.Point(139, 50);
            this.btnInvRedInvoice.Name = StringLookup.StringTable.GetString(10058);
            this.btnInvRedInvoice.Size = new System.Drawing.Size(65, 75);
            this.btnInvRedInvoice.TabIndex = 16;
            this.btnInvRedInvoice.UseVisualStyleBackColor = true;
            this.btnInvRedInvoice.Click += new System.EventHandler(this.btnInvRedInvoice_Click);
            // 
            // btnInvCopy
            // 
            this.btnInvCopy.Image = global::Alritec.Framework.MainForm.Properties.Resources.发票汇总;
            this.btnInvCopy.Location = new System.Drawing.Point(227, 50);
            this.btnInvCopy.Name = StringLookup.StringTable.GetString(10076);
            this.btnInvCopy.Size = new System.Drawing.Size(65, 75);
            this.btnInvCopy.TabIndex = 17;
            this.btnInvCopy.UseVisualStyleBackColor = true;
            this.btnInvCopy.Click += new System.EventHandler(this.btnInvCopy_Click);
            // 
            // cmInvInfoMenu
            // 
            this.cmInvInfoMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miInvRedInvoiceImport,
            this.miInvRedInvoiceEcport,
            this.miInvRedInvoiceBatchQuery,
            this.miInvRedInvoiceMore});
            this.cmInvInfoMenu.Name = StringLookup.StringTable.GetString(10094);
            this.cmInvInfoMenu.Size = new System.Drawing.Size(149, 92);
            // 
            // miInvRedInvoiceImport
            // 
            this.miInvRedInvoiceImport.Name = "miInvRedInvoiceImport";
            this.miInvRedInvoiceImport.Size = new System.Drawing.Size(148, 22);
            this.miInvRedInvoiceImport.Text = "红票数据导入";
            this.miInvRedInvoiceImport.Click += new System.EventHandler(this.miInvRedInvoiceImport_Click);
            // 
            // miInvRedInvoiceEcport
            // 
            this.miInvRedInvoiceEcport.Name = "miInvRedInvoiceEcport";
            this.miInvRedInvoiceEcport.Size = new System.Drawing.Size(148, 22);
            this.miInvRedInvoiceEcport.Text = "红票数据导出";
            this.miInvRedInvoiceEcport.Click += new System.EventHandler(this.miInvRedInvoiceEcport_Click);
            // 
            // miInvRedInvoiceBatchQuery
            // 
            this.miInvRedInvoiceBatchQuery.Name = "miInvRedInvoiceBatchQuery";
            this.miInvRedInvoiceBatchQuery.Size = new System.Drawing.Size(148, 22);
            this.miInvRedInvoiceBatchQuery.Text = "红冲批量查询";
            this.miInvRedInvoiceBatchQuery.Click += new System.EventHandler(this.miInvRedInvoiceBatchQuery_Click);
            // 
            // miInvRedInvoiceMore
            // 
            this.miInvRedInvoiceMore.Name = StringLookup.StringTable.GetString(10216);
            this.miInvRedInvoiceMore.Size = new System.Drawing.Size(148, 22);
            this.miInvRedInvoiceMore.Text = StringLookup.StringTable.GetString(10236);
            this.miInvRedInvoiceMore.Click += new System.EventHandler(this.miInvRedInvoiceMore_Click);
            // 
            // cmInvRedInvoiceMenu
            // 
            this.cmInvRedInvoiceMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miInvCopyInfoCollect,
            this.miInvCopyInfoNumberMatch});
            this.cmInvRedInvoiceMenu.Name = StringLookup.StringTable.GetString(10248);
            this.cmInvRedInvoiceMenu.Size = new System.Drawing.Size(149, 48);
            // 
            // miInvCopyInfoCollect
            // 
            this.miInvCopyInfoCollect.Name = "miInvCopyInfoCollect";
            this.miInvCopyInfoCollect.Size = new System.Drawing.Size(148, 22);
            this.miInvCopyInfoCollect.Text = StringLookup.StringTable.GetString(10286);
            this.miInvCopyInfoCollect.Click += new System.EventHandler(this.miInvCopyInfoCollect_Click);
            // 
            // miInvCopyInfoNumberMatch
            // 
            this.miInvCopyInfoNumberMatch.Name = "miInvCopyInfoNumberMatch";
            this.miInvCopyInfoNumberMatch.Size = new System.Drawing.Size(148, 22);
            this.miInvCopyInfoNumberMatch.Text = "发票号码核对";
            this.miInvCopyInfoNumberMatch.Click += new System.EventHandler(this.miInvCopyInfoNumberMatch_Click);
            // 
            // cmInvCopyMenu
            // 
            this.cmInvCopyMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TableInView,
            this.TableExportSPB,
            this.TableExportSPC,
            this.TableExportRV,
            this.TableExportMore});
            this.cmInvCopyMenu.Name = StringLookup.StringTable.GetString(10338);
            this.cmInvCopyMenu.Size = new System.Drawing.Size(149, 114);
            // 
            // TableInView
            // 
            this.TableInView.Name = "TableInView";
            this.TableInView.Size = new System.Drawing.Size(148, 22);
            this.TableInView.Text = "发票抄报";
            this.TableInView.Click += new System.EventHandler(this.TableInView_Click);
            // 
            // TableExportSPB
            // 
            this.TableExportSPB.Name = "TableExportSPB";
            this.TableExportSPB.Size = new System.Drawing.Size(148, 22);
            this.TableExportSPB.Text = StringLookup.StringTable.GetString(10286);
            this.TableExportSPB.Click += new System.EventHandler(this.TableExportSPB_Click);
            // 
            // TableExportSPC
            // 
            this.TableExportSPC.Name = "TableExportSPC";
            this.TableExportSPC.Size = new System.Drawing.Size(148, 22);
            this.TableExportSPC.Text = "购方抵税抄报与Excel文件交互";
            this.TableExportSPC.Click += new System.EventHandler(this.TableExportSPC_Click);
            // 
            // TableExportRV
            // 
            this.TableExportRV.Name = "TableExportRV";
            this.TableExportRV.Size = new System.Drawing.Size(148, 22);
            this.TableExportRV.Text = "销方抄报与Excel文件交互";
            this.TableExportRV.Click += new System.EventHandler(this.TableExportRV_Click);
            // 
            // TableExportMore
            // 
            this.TableExportMore.Name = StringLookup.StringTable.GetString(10512);
            this.TableExportMore.Size = new System.Drawing.Size(148, 22);
            this.TableExportMore.Text = StringLookup.StringTable.GetString(10546);
            this.TableExportMore.Click += new System.EventHandler(this.TableExportMore_Click);
            // 
            // InvManagNavForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 530);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringLookup.StringTable.GetString(1274))));
            this.Name = StringLookup.StringTable.GetString(10562);
            this.Text = StringLookup.StringTable.GetString(7662);
            this.Load += new System.EventHandler(this.InvManagNavForm_Load);
            this.Controls.SetChildIndex(this.NavPanle, 0);
            this.NavPanle.ResumeLayout(false);
            this.cmQueryMenu.ResumeLayout(false);
            this.cmInvGetMenu.ResumeLayout(false);
            this.cmInvInfoMenu.ResumeLayout(false);
            this.cmInvRedInvoiceMenu.ResumeLayout(false);
            this.cmInvCopyMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Button btnInvDataReport;
        private System.Windows.Forms.Button btnMailInvoice;
        private System.Windows.Forms.Button btnByInv;
        private System.Windows.Forms.Button btnFaPiaoYanJiu;
        private System.Windows.Forms.Button btnByhInfo;
        private System.Windows.Forms.Button btnRedInv;
        private System.Windows.Forms.Button btnCopyInv;
        private System.Windows.Forms.Button btnInvInfo;
        private System.Windows.Forms.Button btnHandlerBill;
        private System.Windows.Forms.ContextMenuStrip cmQueryMenu;
        private System.Windows.Forms.ToolStripMenuItem miQueryHandlerInv;
        private System.Windows.Forms.ToolStripMenuItem miMailInvoice;
        private System.Windows.Forms.ToolStripMenuItem miInvGetAuto;
        private System.Windows.Forms.ToolStripMenuItem miInvGetWhole;
        private System.Windows.Forms.ToolStripMenuItem miInvGetColumn;
        private System.Windows.Forms.ToolStripMenuItem miInvGetBatch;
        private System.Windows.Forms.ToolStripMenuItem miInvGetCorrect;
        private System.Windows.Forms.ContextMenuStrip cmInvGetMenu;
        private System.Windows.Forms.ToolStripMenuItem miInvInfoUploadAll;
        private System.Windows.Forms.ToolStripMenuItem miInvInfoPartialUpload;
        private System.Windows.Forms.ToolStripMenuItem miInvInfoMasterSync;
        private System.Windows.Forms.ToolStripMenuItem miInvInfoRevisionImport;
        private System.Windows.Forms.ToolStripMenuItem miInvDataReport;
        private System.Windows.Forms.ToolStripMenuItem miFaPiaoYanJiu;
        private System.Windows.Forms.ToolStripMenuItem miByInv;
        private System.Windows.Forms.ToolStripMenuItem miQueryMore;
        private System.Windows.Forms.ToolStripMenuItem miInvInfoSaleAgainstValidationRules;
        private System.Windows.Forms.Button btnInvCopy;
        private System.Windows.Forms.Button btnInvRedInvoice;
        private System.Windows.Forms.Button btnInvInfoMenu;
        private System.Windows.Forms.ContextMenuStrip cmInvInfoMenu;
        private System.Windows.Forms.ToolStripMenuItem miInvRedInvoiceImport;
        private System.Windows.Forms.ToolStripMenuItem miInvRedInvoiceEcport;
        private System.Windows.Forms.ToolStripMenuItem miInvRedInvoiceBatchQuery;
        private System.Windows.Forms.ToolStripMenuItem miInvRedInvoiceMore;
        private System.Windows.Forms.ContextMenuStrip cmInvRedInvoiceMenu;
        private System.Windows.Forms.ToolStripMenuItem miInvCopyInfoCollect;
        private System.Windows.Forms.ToolStripMenuItem miInvCopyInfoNumberMatch;
        private System.Windows.Forms.ContextMenuStrip cmInvCopyMenu;
        private System.Windows.Forms.ToolStripMenuItem TableInView;
        private System.Windows.Forms.ToolStripMenuItem TableExportSPB;
        private System.Windows.Forms.ToolStripMenuItem TableExportSPC;
        private System.Windows.Forms.ToolStripMenuItem TableExportRV;
        private System.Windows.Forms.ToolStripMenuItem TableExportMore;
        private System.ComponentModel.IContainer components;
    }
}
