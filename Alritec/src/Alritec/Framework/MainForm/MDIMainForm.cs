/*
 * Builds and drives the application's MDI main window. The constructor lays out the designer
 * toolbar, then LoadFormMain restores the saved window bounds, loads the menu from MenuConfig.xml,
 * adds a test menu, and hides service buttons according to tax-card and configuration values.
 * Navigation pages are keyed by function IDs such as "InvManag". Toolbar clicks and
 * MDIMainForm_Shown pass an ID to isValidFormName, which builds the page, shows it through
 * NavFormShow, updates the menu with UpateButtonEnable and stores the ID as
 * FirstNavFormFunctionID; doEnable then disables the button for that page. _toolButtonListExcept
 * lists every managed ID, while _toolButtonList holds those actually present in the loaded menu,
 * and the remaining handlers open helper windows, URLs or tools and persist settings through
 * PropertyUtil.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json.Linq;
using Alritec.Framework.Plugin.Core.Util;
using System.Runtime.InteropServices;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Menu;
using log4net;
using Alritec.Framework.MainForm.Properties;
using DeviceNotification;

namespace Alritec.Framework.MainForm
{
    /// <summary>
    /// MDI窗口容器主窗体
    /// </summary>
    public class MDIMainForm : FormMain
    {
        /// <summary>
        /// Shared log4net logger for the class; within this form only RemoteService_Click writes to
        /// it.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(MDIMainForm).FullName);

        /// <summary>
        /// 主菜单
        /// </summary>
        private MenuStrip menuStrip;
        /// <summary>
        /// 按钮集合
        /// </summary>
        private List<string> _toolButtonList;
        /// <summary>
        /// 按钮集合
        /// </summary>
        private List<string> _toolButtonListExcept;
        /// <summary>
        /// 当前显示的媒体导航页.
        /// </summary>
        private BaseNavForm _currentNavForm;
        /// <summary>
        /// 是否创建桌面快捷方式
        /// </summary>
        private bool isLockMDILocationAndIsSize = true;

        /// <summary>
        ///    软件更新类
        /// </summary>
        private CheckUpdate m_CheckUpdateForm;
        /// <summary>
        /// 检查升级
        /// </summary>
        public ToolStripMenuItem CheckUpdate_Tool;

        /// <summary>
        /// Designer-held controls, created in InitializeComponent; LoadFormMain and the TSB helpers
        /// change their Visible and Enabled state afterwards.
        /// </summary>
        private IContainer components;
        private ToolStrip mainToolStrip;
        private ToolStripButton exitButton;
        private ToolStripButton systemSettingButton;
        private ToolStripButton invManagButton;
        private ToolStripButton taxReportButton;
        private ToolStripButton systemModifyButton;
        private ToolStripButton textIFaceButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton remoteServiceButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripLabel spacerLabel;
        private ToolStripButton helpButton;
        private ToolStripButton transCallButton;
        private ToolStripButton securityExitButton;
        private ToolStripButton iSignButton;
        private ToolStripButton serviceEvaluationButton;
        private ToolStripButton serviceIconButton;
        private ToolStripButton onlineServiceButton;
        private ContextMenuStrip rightMenuStrip;
        private ToolStripMenuItem cancelTrayMenuItem;

        /// <summary>
        /// Win32 call that locks the interactive Windows session; the 安全退出 button uses it and
        /// ignores the returned value.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LockWorkStation")]// 安全退出
        public static extern bool LockWorkStation();



        /// <summary>
        /// MDI窗体构造方法
        /// </summary>
        public MDIMainForm()
        {
            this.isLockMDILocationAndIsSize = true;
            m_CheckUpdateForm = new CheckUpdate();

            // InitializeComponent must run before LoadFormMain, which reads and hides designer
            // buttons such as transCallButton and serviceEvaluationButton; reversing the order
            // would dereference null fields.
            InitializeComponent();
            // Load registers for device notifications and tints the MDI client; Shown picks and
            // opens the first navigation page, which depends on the menu that LoadFormMain builds.
            this.Load += new EventHandler(MDIMainForm_Load);
            this.Shown += new EventHandler(this.MDIMainForm_Shown);


            // 给FormMain.mainControl（用于汇总插件广播消息）赋值
            FormMain.mainControl = this;
            // 要使主界面能有窗口边框（即能最大化等），必须设置如下：
            Alritec.Framework.Plugin.Core.Controls.DockForm._showStyle = Alritec.Framework.Plugin.Core.Controls.FormStyle.FormController_JustMenu;

            // Both lists must exist before LoadFormMain fills them.
            _toolButtonList = new List<string>();
            _toolButtonListExcept = new List<string>();
            m_CheckUpdateForm = new CheckUpdate();

            LoadFormMain();
        }

        private void MDIMainForm_Load(object sender, EventArgs e)
        {
            // Registers the window handle for device interface notifications, so it needs a
            // created handle, which the Load event provides.
            DeviceNotifier.oRegisterDeviceInterface(this.Handle);
            // Each control is cast to MdiClient; any other control throws InvalidCastException,
            // which the empty catch swallows, so only the MDI client area takes the form's
            // BackColor.
            foreach (Control control in this.Controls)
            {
                try
                {
                    MdiClient client = (MdiClient)control;
                    client.BackColor = this.BackColor;
                }
                catch { }
            }

        }

        private void LoadFormMain()
        {

            // Shows a splash message during setup; the parameterless MsgWait call near the end of
            // this method pairs with it.
            Alritec.Framework.Plugin.Core.FormSplashHelper.MsgWait("正在初始化界面");


            this.WindowState = FormWindowState.Maximized;
            // 最大化

            Rectangle rectangle = PropertyUtil.GetRectangle("MainFormRectange", new Rectangle(10, 10, this.Width, this.Height));
            // Saved positions under 100 pixels snap to 0: a stored X of 50 becomes 0, while 120
            // stays. The default rectangle starts at (10,10), so with no saved value both
            // coordinates become 0.
            rectangle.X = rectangle.X < 100 ? 0 : rectangle.X;
            rectangle.Y = rectangle.Y < 100 ? 0 : rectangle.Y;
            this.StartPosition = FormStartPosition.Manual;
            // With StartPosition Manual, the restored bounds are used instead of the system's
            // default placement.
            this.Bounds = rectangle;
            // The closing handler writes Bounds back under the same MainFormRectange key read
            // above, closing the round trip.
            this.FormClosing += new FormClosingEventHandler(this.MDIMainForm_FormClosing);
            this.menuStrip = new MenuStrip();
            this.menuStrip.Font = new System.Drawing.Font(Convert.ToString("Tahoma"), 10F);
            // Top-level menu items come from MenuConfig.xml; the MenuLabel items among them carry
            // the FunctionIDs matched below.
            MenuLoader.Load(this.menuStrip.Items, this, "MenuConfig.xml");

            // A fixed test menu appended after the configured ones; each entry reuses a handler
            // that the toolbar or other items also use.
            ToolStripMenuItem Item = new ToolStripMenuItem();
            Item.Name = "menuItem_Test";
            Item.Text = "集成测试";

            ToolStripMenuItem subItem = new ToolStripMenuItem();
            subItem.Name = "menuItem_TestRegTax";
            subItem.Text = "注册签章";
            subItem.Click += new EventHandler(this.RemoteService_Click);
            Item.DropDownItems.Add(subItem);

            subItem = new ToolStripMenuItem();
            subItem.Name = "menuItem_TestAddTax";
            subItem.Text = "增税集成测试";
            subItem.Click += new EventHandler(this.LocalTaxSite_Click);
            Item.DropDownItems.Add(subItem);

            subItem = new ToolStripMenuItem();
            subItem.Name = "menuItem_Test";
            subItem.Text = "集成测试";
            subItem.Click += new EventHandler(this.ShowHelp_Click);
            Item.DropDownItems.Add(subItem);

            subItem = new ToolStripMenuItem();
            subItem.Name = "menuItem_TestBusTax";
            subItem.Text = "客运集成测试";
            subItem.Click += new EventHandler(this.tsmitem_checkVer_Click);
            Item.DropDownItems.Add(subItem);

            // 添加检查升级菜单项
            CheckUpdate_Tool = new ToolStripMenuItem();
            CheckUpdate_Tool.Name = "CheckUpdate_Tool";
            CheckUpdate_Tool.Text = "升级辅助工具";
            CheckUpdate_Tool.Click += new EventHandler(this.UpDateTool_Click);
            Item.DropDownItems.Add(CheckUpdate_Tool);

            subItem = new ToolStripMenuItem();
            subItem.Name = "menuItem_ISign";
            subItem.Text = "全税控TSS接口库测试";
            subItem.Click += new EventHandler(ShowAboutForm);
            Item.DropDownItems.Add(subItem);

            this.menuStrip.Items.Add(Item);

            // Always true at this point, because the test menu was just added.
            if (this.menuStrip.Items.Count > 0)
            {
                // 使用MenuStrip替代MainMenu
                this.Controls.Add(this.menuStrip);
                this.MainMenuStrip = menuStrip;
            }
            this.Controls.Add(this.statusStrip1);
            // Every function ID whose menu and toolbar visibility this form manages;
            // UpateButtonEnable only ever hides items whose ID is in this list.
            _toolButtonListExcept.Add("SystemSetting");
            _toolButtonListExcept.Add("TaxCenter");
            _toolButtonListExcept.Add("InvManag");
            _toolButtonListExcept.Add("InvQuery");
            _toolButtonListExcept.Add("ISign");
            _toolButtonListExcept.Add("SearchStamp");
            _toolButtonListExcept.Add("TaxReport");
            _toolButtonListExcept.Add("AntiCheatCenter");
            _toolButtonListExcept.Add("EMail");
            _toolButtonListExcept.Add("SystemModify");
            _toolButtonListExcept.Add("TextIFace");

            // Clears every top-level icon and records, in menu order, each MenuLabel whose
            // FunctionID is managed. The first recorded ID is the fallback start page in
            // MDIMainForm_Shown. The test menu is a plain ToolStripMenuItem and is never recorded.
            foreach (ToolStripItem toolStripMenuItem in this.menuStrip.Items)
            {
                toolStripMenuItem.Image = null;
                MenuLabel menuLabel = toolStripMenuItem as MenuLabel;
                if (menuLabel != null && this._toolButtonListExcept.Contains(menuLabel.FunctionID))
                {
                    this._toolButtonList.Add(menuLabel.FunctionID);
                }
            }

            FormSplashHelper.MsgWait();

            // The data-dump button is hidden and disabled here regardless of configuration.
            transCallButton.Visible = false;
            transCallButton.Enabled = false;

            // 当该公司为税务机关时隐藏服务评价按钮
            if ((this.TaxCardInstance.TaxCode.Length == 15
            && this.TaxCardInstance.TaxCode.Substring(8, 2).ToUpper().Equals("8F"))
            || this.TaxCardInstance.QYLX.ISTDQY)
            {
                // The test needs exactly 15 characters and compares the two characters at index 8
                // and 9 case-insensitively, so "8f" there matches as well; either that or ISTDQY
                // hides the evaluation button.
                serviceEvaluationButton.Enabled = false;
                serviceEvaluationButton.Visible = false;
            }


            // Ordinal string comparison, so only an exact "0" hides the service items; null or any
            // other value takes the else branch.
            if (string.Equals(TaxCardInstance.SoftVersion, "0")) // "0"时，不显示服务相关菜单项和按钮。
            {
                CheckUpdate_Tool.Enabled = false;
                CheckUpdate_Tool.Visible = false;
                serviceEvaluationButton.Enabled = false;
                serviceEvaluationButton.Visible = false;
                remoteServiceButton.Enabled = false;
                remoteServiceButton.Visible = false;
                onlineServiceButton.Visible = false;
                serviceIconButton.Visible = false;
            }
            else
            {
                // 根据配置设置服务按钮的是否显示。
                char chOS = ToolUtil.getCharInString(PropertyUtil.GetValue("MACHINETYPE"), 0);
                // Only the first character of each setting matters. The online-service and icon
                // buttons show only when MACHINETYPE starts with '0' and WINDOWSOS also starts
                // with '0'; any other first character of either hides them.
                // 取消托盘ToolStripMenuItem_Click writes '1' into WINDOWSOS, which hides them on later
                // starts.
                char winOS = ToolUtil.getCharInString(PropertyUtil.GetValue("WINDOWSOS"), 0);
                if (chOS != '0')
                {
                    onlineServiceButton.Visible = false;
                    serviceIconButton.Visible = false;
                }
                else
                {
                    if (winOS == '0')
                    {
                        onlineServiceButton.Visible = true;
                        serviceIconButton.Visible = true;
                    }
                    else
                    {
                        onlineServiceButton.Visible = false;
                        serviceIconButton.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 打开升级版本下载地址。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmitem_checkVer_Click(object sender, EventArgs e)
        {
            // Opens the configured ClientDownloadUrl with the shell's default handler; the second
            // argument is the default value handed to PropertyUtil.
            System.Diagnostics.Process.Start(PropertyUtil.GetValue("ClientDownloadUrl", "http://127.0.0.1:8888/attachment/client_3.0.0_20131106.rar"));

        }

        /// <summary>
        /// 显示指定的导航页
        /// </summary>
        /// <param name="navform"></param>
        /// <returns></returns>
        private bool isValidFormName(string navform)
        {
            // Maps a function ID to a new navigation form. IDs outside the six handled here, such
            // as "TaxCenter" or "EMail", leave _currentNavForm null, and the method returns false
            // without touching menus or settings.
            bool result = false;
            _currentNavForm = null;
            if (navform == "SystemSetting")
            {
                _currentNavForm = new SystemSettingNavForm();
            }
            else if (navform == "InvManag")
            {
                _currentNavForm = new InvManagNavForm();
            }
            else if (navform == "TaxReport")
            {
                _currentNavForm = new TaxReportNavForm();
            }
            else if (navform == "SystemModify")
            {
                _currentNavForm = new SysModifyNavForm();
            }
            else if (navform == "TextIFace")
            {
                _currentNavForm = new TextIFaceNavForm();
            }
            else if (navform == "ISign")
            {
                _currentNavForm = new MainMenuForm();
            }
            else
            {
                _currentNavForm = null;
            }

            // NavFormShow can refuse; the new form is then dropped, and neither the menus nor the
            // stored ID change.
            if ((_currentNavForm != null) && (NavFormShow(_currentNavForm)))
            {
                UpateButtonEnable(navform);
                // Persisted so that MDIMainForm_Shown reopens this page on the next start.
                PropertyUtil.SetValue("FirstNavFormFunctionID", navform);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 显示导航页.
        /// </summary>
        /// <param name="form_0"></param>
        /// <returns></returns>
        public bool NavFormShow(Form form_0)
        {
            bool val = false;
            bool flag = true;

            // DockForm children are closed first; MdiChildren returns a new array, so closing
            // forms inside the loop does not disturb the iteration.
            if (this.MdiChildren != null)
            {
                foreach (Form form in this.MdiChildren)
                {
                    if (form is DockForm)//关闭子窗体
                    {
                        form.Close();
                    }
                }
            }

            // A DockForm still present here means its Close was cancelled, for example by a
            // FormClosing handler; the new page is then not shown and false is returned.
            if (this.MdiChildren != null)
            {
                foreach (Form form in this.MdiChildren)
                {
                    if (form is DockForm)
                    {
                        flag = false;
                        break;
                    }
                }
            }

            if (flag)
            {
                // Only after every DockForm is gone are the remaining children, including the
                // previous navigation page, closed.
                if (this.MdiChildren != null)
                {
                    foreach (Form form in this.MdiChildren)
                    {
                        form.Close();
                    }
                }
                // The page is shown as a borderless MDI child with no caption buttons.
                form_0.MdiParent = this;
                form_0.ControlBox = false;
                form_0.MaximizeBox = false;
                form_0.MinimizeBox = false;
                form_0.FormBorderStyle = FormBorderStyle.None;
                form_0.Show();
                val = true;
            }
            return val;
        }

        /// <summary>
        /// 更新菜单的可见性
        /// </summary>
        /// <param name="navFormName"></param>
        private void UpateButtonEnable(string navFormName)
        {
            // Walks the top-level menu. Non-MenuLabel items, such as the test menu, are skipped,
            // and labels whose ID is not in _toolButtonListExcept are never hidden.
            foreach (object obj in this.menuStrip.Items)
            {
                ToolStripItem item = (ToolStripItem)obj;
                MenuLabel label = item as MenuLabel;
                if (label == null)
                {
                    continue;
                }

                // Example: for "InvManag" the InvManag, InvQuery and SearchStamp menus show,
                // SearchStamp1 under InvManag and StampQuery under SearchStamp show, StampSetting
                // hides, and every other managed menu hides. UpateMenu acts only on the label
                // matching its second argument, so the three calls change nothing on the other
                // labels.
                if (("InvManag") == navFormName)
                {
                    if ((label.FunctionID == "InvManag")
                        || (label.FunctionID == "InvQuery")
                        || (label.FunctionID == "SearchStamp"))
                    {
                        item.Visible = true;
                        UpateMenu(label, "InvManag", "SearchStamp1", true);
                        UpateMenu(label, "SearchStamp", "StampQuery", true);
                        UpateMenu(label, "SearchStamp", "StampSetting", false);
                    }
                    else if (_toolButtonListExcept.Contains(label.FunctionID))
                    {
                        item.Visible = false;
                    }
                }
                else if (("TaxReport") == navFormName)
                {
                    if ((label.FunctionID == "TaxReport")
                        || (label.FunctionID == "AntiCheatCenter")
                        || (label.FunctionID == "EMail"))
                    {
                        item.Visible = true;
                    }
                    else if (_toolButtonListExcept.Contains(label.FunctionID))
                    {
                        item.Visible = false;
                    }
                }
                else if (("SystemSetting") == navFormName)
                {
                    if ((label.FunctionID == "SystemSetting")
                        || (label.FunctionID == "TaxCenter"))
                    {
                        item.Visible = true;
                    }
                    else if (_toolButtonListExcept.Contains(label.FunctionID))
                    {
                        item.Visible = false;
                    }
                }
                else if (("ISign") == navFormName)
                {
                    // ISign shows the same three menus plus ISign but flips the submenu entries:
                    // SearchStamp1 and StampQuery hide, and StampSetting shows.
                    if ((label.FunctionID == "InvManag")
                        || (label.FunctionID == "InvQuery")
                        || (label.FunctionID == "ISign")
                        || (label.FunctionID == "SearchStamp"))
                    {
                        item.Visible = true;
                        UpateMenu(label, "InvManag", "SearchStamp1", false);
                        UpateMenu(label, "SearchStamp", "StampQuery", false);
                        UpateMenu(label, "SearchStamp", "StampSetting", true);
                    }
                    else if (_toolButtonListExcept.Contains(label.FunctionID))
                    {
                        item.Visible = false;
                    }
                }
                else
                {
                    // Remaining IDs, such as SystemModify and TextIFace, show only the menu with
                    // the same ID and hide the other managed ones.
                    if (_toolButtonListExcept.Contains(label.FunctionID))
                    {
                        if (label.FunctionID == navFormName)
                        {
                            item.Visible = true;
                        }
                        else
                        {
                            item.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新Menu的可见性
        /// </summary>
        /// <param name="label"></param>
        /// <param name="menuFunctionID">菜单</param>
        /// <param name="itemFunctionID">子菜单item</param>
        /// <param name="isshow">是否显示子菜单item</param>
        private static void UpateMenu(MenuLabel label, string menuFunctionID, string itemFunctionID, bool isshow)
        {
            // Children are matched by their exact runtime type name, so subclasses of MenuLabel or
            // MenuCommand are not touched. The cast below throws unless the label is a
            // ToolStripDropDownItem.
            if (label.FunctionID == menuFunctionID)
            {
                foreach (object toolitem in ((ToolStripDropDownItem)label).DropDownItems)
                {
                    string item = toolitem.GetType().ToString();
                    if (item == "Alritec.Framework.Plugin.Core.Menu.MenuLabel")
                    {
                        if ((toolitem as MenuLabel).FunctionID == itemFunctionID)
                        {
                            (toolitem as MenuLabel).Visible = isshow;
                        }
                    }
                    else if (item == "Alritec.Framework.Plugin.Core.Menu.MenuCommand")
                    {
                        if ((toolitem as MenuCommand).FunctionID == itemFunctionID)
                        {
                            (toolitem as MenuCommand).Visible = isshow;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据窗体 返回功能ID
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        private string Form2Ch2(Form form)
        {
            // Inverse of the mapping in isValidFormName; any other form yields an empty string.
            string result = string.Empty;

            if (form is SystemSettingNavForm)
            {
                result = "SystemSetting";
            }
            else if (form is InvManagNavForm)
            {
                result = "InvManag";
            }
            else if (form is TaxReportNavForm)
            {
                result = "TaxReport";
            }
            else if (form is SysModifyNavForm)
            {
                result = "SystemModify";
            }
            else if (form is TextIFaceNavForm)
            {
                result = "TextIFace";
            }
            else if (form is MainMenuForm)
            {
                result = "ISign";
            }

            return result;
        }

        /// <summary>
        /// 设置工具栏按钮是否显示
        /// </summary>
        /// <param name="fuctionID"></param>
        /// <param name="visible"></param>
        private void TSBSetEnabled(string fuctionID, bool visible)
        {
            // Despite the name, this sets Visible. Several function IDs share one button, so the
            // last call for a shared button wins: showing InvQuery makes invManagButton visible
            // even if InvManag is absent from the menu.
            switch (fuctionID)
            {
                case "SystemSetting":
                case "TaxCenter":
                    systemSettingButton.Visible = visible;
                    break;
                case "InvManag":
                case "InvQuery":
                case "SearchStamp":
                    invManagButton.Visible = visible;
                    break;
                case "TaxReport":
                case "AntiCheatCenter":
                case "EMail":
                    taxReportButton.Visible = visible;
                    break;
                case "SystemModify":
                    systemModifyButton.Visible = visible;
                    break;
                case "TextIFace":
                    textIFaceButton.Visible = visible;
                    break;
                // The ISign case ignores the visible argument and uses IsCopyReported instead, so
                // the hide pass in MDIMainForm_Shown still shows iSignButton when the card state
                // allows it.
                case "ISign":
                    iSignButton.Visible = IsCopyReported();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 判断是否开票
        /// </summary>
        /// <returns></returns>
        private bool IsCopyReported()
        {
            // Creates a new tax card and reads its clock before inspecting SQInfo; the result is
            // true only when CPYBZ is exactly "N" or "R".
            TaxCard card = TaxCardFactory.CreateTaxCard();
            card.GetCardClock();

            return card.SQInfo.CPYBZ == "N" || card.SQInfo.CPYBZ == "R";
        }

        /// <summary>
        ///设置按钮状态,当前导航页对应的按钮不能点击
        /// </summary>
        /// <param name="fuctionID"></param>
        private void doEnable(string fuctionID)
        {
            // Re-enables all six navigation buttons, then disables the one for the current page so
            // it cannot be clicked again; an unknown ID leaves all six enabled.
            systemSettingButton.Enabled = true;
            invManagButton.Enabled = true;
            taxReportButton.Enabled = true;
            systemModifyButton.Enabled = true;
            textIFaceButton.Enabled = true;
            iSignButton.Enabled = true;
            switch (fuctionID)
            {
                case "SystemSetting":
                    systemSettingButton.Enabled = false;
                    break;
                case "InvManag":
                    invManagButton.Enabled = false;
                    break;
                case "TaxReport":
                    taxReportButton.Enabled = false;
                    break;
                case "SystemModify":
                    systemModifyButton.Enabled = false;
                    break;
                case "TextIFace":
                    textIFaceButton.Enabled = false;
                    break;
                case "ISign":
                    iSignButton.Enabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 窗体显示时打开首页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MDIMainForm_Shown(object sender, EventArgs e)
        {
            #region 一、设置按钮的状态
            // Without this hide pass, buttons for managed menus missing from MenuConfig.xml would
            // keep their designer default of visible; the next pass shows only those whose menu
            // was loaded.
            foreach (string _toolButtonName in _toolButtonListExcept)
            {
                TSBSetEnabled(_toolButtonName, false);

            }
            #endregion
            // With no managed menus loaded, no page opens and the navigation buttons stay enabled.
            if (_toolButtonList.Count > 0)
            {
                foreach (string _toolButtonName in _toolButtonList)
                {
                    TSBSetEnabled(_toolButtonName, true);
                }

                // The page stored by isValidFormName wins; an empty setting falls back to the
                // first loaded menu ID.
                string functionID = PropertyUtil.GetValue("FirstNavFormFunctionID");
                if (string.IsNullOrEmpty(functionID))
                {

                    functionID = _toolButtonList[0];
                }
                // A stored ISign page is replaced by the first loaded ID when IsCopyReported is
                // false. The fallback is not checked again, so if the first ID is itself ISign it
                // is still attempted.
                if (functionID == "ISign" && !IsCopyReported())
                {

                    functionID = _toolButtonList[0];
                }
                // An ID with no navigation form, such as "TaxCenter", opens nothing and leaves the
                // buttons as they are.
                if (isValidFormName(functionID))
                {
                    doEnable(functionID);
                }
            }

            // The toolbar background image is reloaded after the first page is shown.
            mainToolStrip.BackgroundImage = Resources.MainToolStripBackground();
        }

        /// <summary>
        /// All six button handlers share one pattern: open the page, and disable its button only if
        /// the page was actually shown.
        /// </summary>
        private void systemSettingButton_Click(object sender, EventArgs e)
        {
            if (isValidFormName("SystemSetting"))
            {
                doEnable("SystemSetting");
            }
        }

        private void invManagButton_Click(object sender, EventArgs e)
        {
            if (isValidFormName("InvManag"))
            {
                doEnable("InvManag");
            }
        }

        private void iSignButton_Click(object sender, EventArgs e)
        {
            if (isValidFormName("ISign"))
            {
                doEnable("ISign");
            }
        }

        private void taxReportButton_Click(object sender, EventArgs e)
        {
            if (isValidFormName("TaxReport"))
            {
                doEnable("TaxReport");
            }
        }

        private void systemModifyButton_Click(object sender, EventArgs e)
        {
            if (isValidFormName("SystemModify"))
            {
                doEnable("SystemModify");
            }

        }

        private void textIFaceButton_Click(object sender, EventArgs e)
        {
            if (isValidFormName("TextIFace"))
            {
                doEnable("TextIFace");
            }
        }

        /// <summary>
        /// 远程服务登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoteService_Click(object sender, EventArgs e)
        {
            try
            {
                // Trailing slashes are trimmed, so a configured value ending in '/' still yields
                // exactly one slash before the api paths appended below.
                string remoteServiceUrl = PropertyUtil.GetValue("RemoteServiceUrl", "http://127.0.0.1:8090").TrimEnd('/');
                string tokenUrl = remoteServiceUrl + "/api/token";
                // First call: posts fixed application credentials and expects JSON carrying token,
                // user_id and user_name.
                byte[] tokenRequest = Encoding.UTF8.GetBytes("{\"appId\":\"YOUR_APP_ID\",\"appSecret\":\"YOUR_APP_SECRET\"}");
                // PostData returns the exception message instead of throwing, so a network error
                // surfaces on the next line as a JSON parse exception, handled by the catch below.
                string tokenResponse = PostData(tokenUrl, tokenRequest, "", "");
                JObject token = JObject.Parse(tokenResponse);
                string serviceUrl = remoteServiceUrl + "/api/session";

                JObject auth = new JObject();
                // A missing key makes the JObject indexer return null, and the ToString call then
                // throws, which also ends in the catch block.
                auth.Add("userId", token["user_id"].ToString());
                auth.Add("userName", token["user_name"].ToString());

                JObject body = new JObject();
                body.Add("type", "client");

                JObject client = new JObject();
                string regionCode = this.TaxCardInstance.RegionCode;
                // Codes longer than two characters whose prefix is "21" are sent with prefix "22";
                // for example "210100" becomes "220100". Other codes, including null or short
                // ones, pass through unchanged.
                if (regionCode != null && regionCode.Length > 2)
                {
                    string prefix = regionCode.Substring(0, 2);
                    if (prefix == "21")
                    {
                        prefix = "22";
                    }
                    regionCode = prefix + regionCode.Substring(2);
                }
                client.Add("taxCode", this.TaxCardInstance.TaxCode);
                client.Add("machine", this.TaxCardInstance.Machine.ToString());
                client.Add("regionCode", regionCode);
                client.Add("clientType", "client");
                client.Add("version", Alritec.Framework.Plugin.Core.Util.ProductName.innerVersion);
                body.Add("client", client);

                JObject request = new JObject();
                request.Add("auth", auth);
                request.Add("body", body);
                // The timestamp comes from the tax card clock, converted to UTC and formatted in
                // ISO 8601 style with a literal Z.
                request.Add("timestamp", this.TaxCardInstance.TaxClock.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"));

                byte[] requestData = Encoding.UTF8.GetBytes(request.ToString());
                // Second call: posts the session request, with the token sent in a "token" header.
                string response = PostData(serviceUrl, requestData, "token", token["token"].ToString());
                JObject result = JObject.Parse(response);
                // The status is compared case-insensitively; any value other than success ends the
                // method without a message.
                if (result["status"].ToString().ToLower() == "success")
                {
                    // On success the default browser opens the session page, with user id, name
                    // and token in the query string.
                    string url = string.Format(remoteServiceUrl + "/session?user={0}&name={1}&token={2}",
                        token["user_id"].ToString(), token["user_name"].ToString(), token["token"].ToString());
                    System.Diagnostics.Process.Start(url);
                }
            }
            catch (Exception ex)
            {
                // Every failure in the sequence shows the same generic message; only the exception
                // message is logged.
                MessageBoxHelper.Show("远程服务连接失败，请稍后再试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                logger.Error("远程服务异常:" + ex.Message);
            }
        }

        /// <summary>
        /// 打开当地税务网站
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalTaxSite_Click(object sender, EventArgs e)
        {
            // Asks first; choosing Cancel does nothing.
            if (MessageBoxHelper.Show("是否打开当地税务网站？", "增税集成测试", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // The site table is Config\TaxSite.ini under InstallPath, section TaxSite, keyed
                // by a region code prefix.
                string iniPath = Path.Combine(PropertyUtil.GetValue("InstallPath"), "Config\\TaxSite.ini");
                // Looks up the first four characters of RegionCode, then falls back to the first
                // two: for "320100" the keys tried are "3201" and then "32". RegionCode needs at
                // least four characters, because these Substring calls run before the try block.
                string url = IniFileUtil.ReadIniData("TaxSite", this.TaxCardInstance.RegionCode.Substring(0, 4), string.Empty, iniPath);
                try
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                    else
                    {
                        url = IniFileUtil.ReadIniData("TaxSite", this.TaxCardInstance.RegionCode.Substring(0, 2), string.Empty, iniPath);
                        if (!string.IsNullOrEmpty(url))
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                        else
                        {
                            MessageBoxHelper.Show("未找到当地税务网站地址。");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures when launching the URL are shown with the raw exception message.
                    MessageBoxHelper.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// 显示帮助文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowHelp_Click(object sender, EventArgs e)
        {
            // The help file is Help\help.chm under InstallPath; if the file is missing, the click
            // does nothing.
            string helpPath = Path.Combine(PropertyUtil.GetValue("InstallPath"), "Help\\help.chm");
            if (File.Exists(helpPath))
            {
                Help.ShowHelp(new Control(), helpPath);
            }
        }

        private void exitButton_Click(object sender, EventArgs e)
        {
            // The button text is set by SetTSBStates: "税务处理" closes the DockForm pages, any other
            // text asks before closing the main window.
            if (exitButton.Text.Trim() == "税务处理")
            {
                if (MdiChildren != null)
                {
                    foreach (Form form in this.MdiChildren)
                    {
                        if (form is DockForm)//关闭子窗体
                        {
                            form.Close();
                        }
                    }
                }
            }
            else
            {
                // Confirming closes the main form, which runs MDIMainForm_FormClosing and saves
                // the window bounds.
                if (MessageBoxHelper.Show("确认退出企业端？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    this.Close();
                }
            }
        }

        private void ShowAboutForm(object sender, EventArgs e)
        {
            // A new modal about box is created on each click.
            AboutUSForm aboutForm = new AboutUSForm();
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// 在指定系统以外启用双缓冲合成
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // GetOperateName can be called up to seven times here, once per comparison. On the
                // listed system names the base parameters are returned unchanged. On any other
                // name WS_EX_COMPOSITED is added, which makes Windows paint the form and its
                // children bottom to top with double buffering.
                if ((Alritec.Framework.Plugin.Core.Util.CheckSystemUtil.GetOperateName() == "Windows Vista")
                    || (Alritec.Framework.Plugin.Core.Util.CheckSystemUtil.GetOperateName() == "Windows 7")
                    || (Alritec.Framework.Plugin.Core.Util.CheckSystemUtil.GetOperateName() == "Windows 8")
                    || (Alritec.Framework.Plugin.Core.Util.CheckSystemUtil.GetOperateName() == "Windows 8.1")
                    || (Alritec.Framework.Plugin.Core.Util.CheckSystemUtil.GetOperateName() == "Windows 10")
                    || (Alritec.Framework.Plugin.Core.Util.CheckSystemUtil.GetOperateName() == "Windows News Versions")
                    || (Alritec.Framework.Plugin.Core.Util.CheckSystemUtil.GetOperateName() == "Windows Server")
                    )
                {
                    return base.CreateParams;
                }
                else
                {
                    CreateParams cp = base.CreateParams;
                    cp.ExStyle |= 0x02000000; // WS_EX_COMPOSITED   
                    return cp;
                }
            }
        }

        private void TransCallBtn_Click(object sender, EventArgs e)
        {
            // 金税盘数据转储小工具
            Alritec.Framework.Plugin.Core.Util.ToolUtil.RunFuction("TransCallout");
        }

        private void SecurityExitBtn_Click(object sender, EventArgs e)
        {
            // Locks the Windows session without closing the application; the result is not
            // checked.
            LockWorkStation();
        }

        /// <summary>
        /// 设置TSB状态
        /// </summary>
        /// <param name="object_0"></param>
        public override void SetTSBStates(object object_0)
        {
            // The exit button reads 税务处理 while any DockForm child other than object_0 exists, and
            // 系统管理 otherwise. object_0 is left out of the check, so passing the only open DockForm
            // yields 系统管理; exitButton_Click branches on this text.
            string text = "系统管理";
            if (this.MdiChildren != null)
            {
                foreach (Form form in this.MdiChildren)
                {
                    if ((form is DockForm) && (object_0 != form))
                    {
                        text = "税务处理";
                        break;
                    }
                }
            }
            this.exitButton.Text = text;
        }

        /// <summary>
        /// 设置TSB文本
        /// </summary>
        /// <param name="string_1"></param>
        public virtual void SetTSBText(string string_1)
        {
            // Overwrites the same text that exitButton_Click tests, so passing 税务处理 switches its
            // click from exiting to closing DockForms.
            this.exitButton.Text = string_1;
        }

        private void UpDateTool_Click(object sender, EventArgs e)
        {
            // Shows the CheckUpdate instance held in m_CheckUpdateForm modally; the same instance
            // is reused on every click.
            m_CheckUpdateForm.ShowDialog();
        }

        #region 服务评价

        private void ServiceEvaluation_Click(object sender, EventArgs e)
        {
            // Force-ends every iexplore.exe process before the evaluation window opens.
            Alritec.Framework.Plugin.Core.Util.ProLog.ExecuteCmd("taskkill /F /IM iexplore.exe");

            // Quarter key: the four-digit year followed by a two-digit quarter. Month 5 gives (5 -
            // 1) / 3 + 1 = 2, so the suffix is "02", and month 12 gives "04".
            string quarter = this.TaxCardInstance.TaxClock.Year.ToString()
                + ((this.TaxCardInstance.TaxClock.Month - 1) / 3 + 1).ToString("00");
            try
            {
                // Three or more recorded services for this quarter key stop here; any exception
                // from the count lookup is ignored, and the evaluation opens anyway.
                if (UpdateServerUtil.getServicesCount(quarter) >= 3)
                {
                    MessageBoxHelper.Show("您今天的服务咨询次数已经超过４次，请您明天再进行咨询", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }
            catch
            { }

            // An undisposed earlier tip is closed first; otherwise a new ServiceEvaluationTip is
            // created. Invoke called from the UI thread runs the delegate synchronously.
            if ((null != @set) && !@set.IsDisposed)
            {
                this.Invoke(new EventHandler(CloseServiceEvaluationTip));
            }
            else
            {
                @set = new ServiceEvaluationTip();
            }
            // OpenMainForm is then called on @set in both cases.
            this.Invoke(new EventHandler(OpenServiceEvaluationTip));
        }

        private void CloseServiceEvaluationTip(object sender, EventArgs e)
        {
            @set.Close();
        }

        private void OpenServiceEvaluationTip(object sender, EventArgs e)
        {
            @set.OpenMainForm();
        }

        #endregion

        #region 在线客服

        private void onlineServiceButton_Click(object sender, EventArgs e)
        {
            // request is declared outside the try block so that both paths can abort it.
            System.Net.HttpWebRequest request = null;
            try
            {
                string url = PropertyUtil.GetValue("OnlineServiceUrl", "http://127.0.0.1/CSTOONLINE/index.asp");
                request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(url));
                request.Method = "GET";

                // The probe must answer within 2000 ms; a timeout, a name-resolution failure or an
                // HTTP error status throws, and the error form is shown instead.
                request.Timeout = 2000; //2秒超时
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                response.Close();

                if (request != null)
                    request.Abort();

                // The browser form gets the same URL the probe just reached and runs modally,
                // centred on this window.
                webBrowersGS frmWebBrowser_GS = new webBrowersGS(new Uri(url));
                frmWebBrowser_GS.StartPosition = FormStartPosition.CenterParent;
                frmWebBrowser_GS.ShowDialog();

            }
            catch (Exception)
            {
                //如果服务器返回超时
                webGSErrorForm frmWebBrowser_GS = new webGSErrorForm();
                frmWebBrowser_GS.StartPosition = FormStartPosition.CenterParent;
                frmWebBrowser_GS.ShowDialog();

                if (request != null)
                    request.Abort();
            }
        }

        private void onlineServiceButton_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the right button opens the context menu, at the screen cursor position; left
            // clicks go through the Click handler.
            if (e.Button == MouseButtons.Right)
            {
                rightMenuStrip.Show(System.Windows.Forms.Control.MousePosition);
            }
        }
        #endregion

        /// <summary>
        /// 显示桌面下快捷方式
        /// </summary>
        private void CreateShortcut()
        {
            // Runs only while isLockMDILocationAndIsSize is true; the constructor sets it to true.
            if (isLockMDILocationAndIsSize)
            {
                try
                {
                    string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
                    // Writes an Internet Shortcut (.url) file to the desktop, overwriting any file
                    // of the same name, with the URL, icon and hot key fields below.
                    using (StreamWriter sw = new StreamWriter(path + @"\税控开票软件.url"))
                    {
                        sw.WriteLine("[InternetShortcut]");
                        sw.WriteLine("URL=Client.exe");
                        sw.WriteLine("IconIndex=0");
                        sw.WriteLine("IconFile=debug/64/Res/Devware/Icons/zerentai.ico");
                        sw.WriteLine("HotKey=0");
                        sw.Flush();
                    }
                    // ShortcutFlag is set to "N" and saved only after the file was written; any
                    // exception skips this silently.
                    PropertyUtil.SetValue("ShortcutFlag", "N", true);
                }
                catch
                {
                }
            }
        }

        private void 取消托盘ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks for confirmation, then hides the online-service and icon buttons at once.
            if (MessageBox.Show("您确认要取消托盘图标压缩吗？", "110101", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
            {
                onlineServiceButton.Visible = false;
                serviceIconButton.Visible = false;
                string windowsOS;
                // When WINDOWSOS is blank, MACHINETYPE serves as the base string. Either way its
                // first character is set to '1' and the result is stored as WINDOWSOS, so the next
                // LoadFormMain keeps these buttons hidden.
                if (string.IsNullOrWhiteSpace(PropertyUtil.GetValue("WINDOWSOS")))
                {
                    windowsOS = ToolUtil.changeCharInString(PropertyUtil.GetValue("MACHINETYPE"), 0, '1');
                }
                else
                {
                    windowsOS = ToolUtil.changeCharInString(PropertyUtil.GetValue("WINDOWSOS"), 0, '1');
                }
                PropertyUtil.SetValue("WINDOWSOS", windowsOS, true);
            }
        }

        /// <summary>
        /// 以POST方式提交数据并返回应答内容，出错时返回异常信息
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <param name="headerName"></param>
        /// <param name="headerValue"></param>
        /// <returns></returns>
        private static string PostData(string url, byte[] data, string headerName = "", string headerValue = "")
        {
            System.Net.HttpWebRequest request = null;
            System.Net.HttpWebResponse response = null;
            string result;
            try
            {
                request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(url));
                // An empty headerName sends no extra header; the token request is made this way.
                if (!string.IsNullOrEmpty(headerName))
                {
                    request.Headers.Add(headerName, headerValue);
                }
                request.Method = "POST";
                // 3000 ms timeout and no keep-alive; Content-Length is set from the buffer before
                // the body is written.
                request.Timeout = 3000;
                request.ContentLength = data.Length;
                request.KeepAlive = false;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(data, 0, data.Length);
                requestStream.Flush();
                requestStream.Close();
                // GetResponse throws for HTTP error statuses as well, so only successful responses
                // return their body.
                response = (System.Net.HttpWebResponse)request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                result = reader.ReadToEnd();
                reader.Close();
                response.Close();
            }
            catch (Exception ex)
            {
                if (request != null)
                {
                    request.Abort();
                }
                if (response != null)
                {
                    response.Close();
                }
                // On any error the exception message is returned as if it were the response body,
                // so callers cannot tell the two apart by type.
                result = ex.Message;
            }
            return result;
        }

        private void MDIMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stores the current bounds under the key that LoadFormMain reads at the next start,
            // then saves.
            PropertyUtil.SetRectangle("MainFormRectange", this.Bounds);
            // FormMain's closing handler, attached first, has already saved the settings.
            PropertyUtil.Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. The toolbar item order sets the on-screen order, the
        /// 300-pixel spacerLabel separates the navigation buttons from the service buttons, and the
        /// 32x32 image scaling sizes the button images. Each Click handler in this file is wired
        /// here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MDIMainForm));
            this.mainToolStrip = new System.Windows.Forms.ToolStrip();
            this.systemSettingButton = new System.Windows.Forms.ToolStripButton();
            this.invManagButton = new System.Windows.Forms.ToolStripButton();
            this.iSignButton = new System.Windows.Forms.ToolStripButton();
            this.taxReportButton = new System.Windows.Forms.ToolStripButton();
            this.systemModifyButton = new System.Windows.Forms.ToolStripButton();
            this.textIFaceButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.spacerLabel = new System.Windows.Forms.ToolStripLabel();
            this.onlineServiceButton = new System.Windows.Forms.ToolStripButton();
            this.serviceIconButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.transCallButton = new System.Windows.Forms.ToolStripButton();
            this.remoteServiceButton = new System.Windows.Forms.ToolStripButton();
            this.serviceEvaluationButton = new System.Windows.Forms.ToolStripButton();
            this.helpButton = new System.Windows.Forms.ToolStripButton();
            this.securityExitButton = new System.Windows.Forms.ToolStripButton();
            this.exitButton = new System.Windows.Forms.ToolStripButton();
            this.rightMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cancelTrayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainToolStrip.SuspendLayout();
            this.rightMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainToolStrip
            // 
            this.mainToolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.mainToolStrip.BackgroundImage = Resources.MainToolStripBackground();
            this.mainToolStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.mainToolStrip.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.mainToolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.systemSettingButton,
            this.invManagButton,
            this.iSignButton,
            this.taxReportButton,
            this.systemModifyButton,
            this.textIFaceButton,
            this.toolStripSeparator1,
            this.spacerLabel,
            this.onlineServiceButton,
            this.serviceIconButton,
            this.toolStripSeparator2,
            this.transCallButton,
            this.remoteServiceButton,
            this.serviceEvaluationButton,
            this.helpButton,
            this.securityExitButton,
            this.exitButton});
            this.mainToolStrip.Location = new System.Drawing.Point(0, 0);
            this.mainToolStrip.Name = "mainToolStrip";
            this.mainToolStrip.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.mainToolStrip.Size = new System.Drawing.Size(1362, 56);
            this.mainToolStrip.TabIndex = 1;
            // 
            // systemSettingButton
            // 
            this.systemSettingButton.Image = Resources.SystemSettingButtonImage();
            this.systemSettingButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.systemSettingButton.Name = "systemSettingButton";
            this.systemSettingButton.Size = new System.Drawing.Size(68, 53);
            this.systemSettingButton.Text = "系统设置";
            this.systemSettingButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.systemSettingButton.Click += new System.EventHandler(this.systemSettingButton_Click);
            // 
            // invManagButton
            // 
            this.invManagButton.Image = Resources.InvManagButtonImage();
            this.invManagButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.invManagButton.Name = "invManagButton";
            this.invManagButton.Size = new System.Drawing.Size(68, 53);
            this.invManagButton.Text = "发票管理";
            this.invManagButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.invManagButton.Click += new System.EventHandler(this.invManagButton_Click);
            // 
            // iSignButton
            // 
            this.iSignButton.Image = Resources.ISignButtonImage();
            this.iSignButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.iSignButton.Name = "iSignButton";
            this.iSignButton.Size = new System.Drawing.Size(82, 53);
            this.iSignButton.Text = "签章管理";
            this.iSignButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.iSignButton.Click += new System.EventHandler(this.iSignButton_Click);
            // 
            // taxReportButton
            // 
            this.taxReportButton.Image = Resources.TaxReportButtonImage();
            this.taxReportButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.taxReportButton.Name = "taxReportButton";
            this.taxReportButton.Size = new System.Drawing.Size(68, 53);
            this.taxReportButton.Text = "报税处理";
            this.taxReportButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.taxReportButton.Click += new System.EventHandler(this.taxReportButton_Click);
            // 
            // systemModifyButton
            // 
            this.systemModifyButton.Image = Resources.SystemModifyButtonImage();
            this.systemModifyButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.systemModifyButton.Name = "systemModifyButton";
            this.systemModifyButton.Size = new System.Drawing.Size(68, 53);
            this.systemModifyButton.Text = "系统维护";
            this.systemModifyButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.systemModifyButton.Click += new System.EventHandler(this.systemModifyButton_Click);
            // 
            // textIFaceButton
            // 
            this.textIFaceButton.Image = Resources.TextIFaceButtonImage();
            this.textIFaceButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.textIFaceButton.Name = "textIFaceButton";
            this.textIFaceButton.Size = new System.Drawing.Size(68, 53);
            this.textIFaceButton.Text = "文本接口";
            this.textIFaceButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.textIFaceButton.Click += new System.EventHandler(this.textIFaceButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 56);
            // 
            // spacerLabel
            // 
            this.spacerLabel.ActiveLinkColor = System.Drawing.SystemColors.Control;
            this.spacerLabel.AutoSize = false;
            this.spacerLabel.BackColor = System.Drawing.Color.Transparent;
            this.spacerLabel.Name = "spacerLabel";
            this.spacerLabel.Size = new System.Drawing.Size(300, 51);
            // 
            // onlineServiceButton
            // 
            this.onlineServiceButton.Image = Resources.OnlineServiceButtonImage();
            this.onlineServiceButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.onlineServiceButton.Name = "onlineServiceButton";
            this.onlineServiceButton.Size = new System.Drawing.Size(68, 53);
            this.onlineServiceButton.Text = "在线客服";
            this.onlineServiceButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.onlineServiceButton.Click += new System.EventHandler(this.onlineServiceButton_Click);
            this.onlineServiceButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.onlineServiceButton_MouseDown);
            // 
            // serviceIconButton
            // 
            this.serviceIconButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.serviceIconButton.Enabled = false;
            this.serviceIconButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.serviceIconButton.Name = "serviceIconButton";
            this.serviceIconButton.Size = new System.Drawing.Size(23, 53);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 56);
            // 
            // transCallButton
            // 
            this.transCallButton.Image = Resources.TransCallButtonImage();
            this.transCallButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.transCallButton.Name = "transCallButton";
            this.transCallButton.Size = new System.Drawing.Size(56, 53);
            this.transCallButton.Text = "数据转储";
            this.transCallButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.transCallButton.Click += new System.EventHandler(this.TransCallBtn_Click);
            // 
            // remoteServiceButton
            // 
            this.remoteServiceButton.Image = Resources.RemoteServiceButtonImage();
            this.remoteServiceButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.remoteServiceButton.Name = "remoteServiceButton";
            this.remoteServiceButton.Size = new System.Drawing.Size(68, 53);
            this.remoteServiceButton.Text = "注册签章";
            this.remoteServiceButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.remoteServiceButton.ToolTipText = "远程服务";
            this.remoteServiceButton.Click += new System.EventHandler(this.RemoteService_Click);
            // 
            // serviceEvaluationButton
            // 
            this.serviceEvaluationButton.Image = Resources.ServiceEvaluationButtonImage();
            this.serviceEvaluationButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.serviceEvaluationButton.Name = "serviceEvaluationButton";
            this.serviceEvaluationButton.Size = new System.Drawing.Size(68, 53);
            this.serviceEvaluationButton.Text = "服务评价";
            this.serviceEvaluationButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.serviceEvaluationButton.Click += new System.EventHandler(this.ServiceEvaluation_Click);
            // 
            // helpButton
            // 
            this.helpButton.Image = Resources.HelpButtonImage();
            this.helpButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(56, 53);
            this.helpButton.Text = "帮助";
            this.helpButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.helpButton.Click += new System.EventHandler(this.ShowHelp_Click);
            // 
            // securityExitButton
            // 
            this.securityExitButton.Image = Resources.SecurityExitButtonImage();
            this.securityExitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.securityExitButton.Name = "securityExitButton";
            this.securityExitButton.Size = new System.Drawing.Size(56, 53);
            this.securityExitButton.Text = "安全退出";
            this.securityExitButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.securityExitButton.Click += new System.EventHandler(this.SecurityExitBtn_Click);
            // 
            // exitButton
            // 
            this.exitButton.Image = Resources.ExitButtonImage();
            this.exitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(56, 53);
            this.exitButton.Text = "系统管理";
            this.exitButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // rightMenuStrip
            // 
            this.rightMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cancelTrayMenuItem});
            this.rightMenuStrip.Name = "rightMenuStrip";
            this.rightMenuStrip.Size = new System.Drawing.Size(181, 48);
            // 
            // cancelTrayMenuItem
            // 
            this.cancelTrayMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(226)))), ((int)(((byte)(237)))));
            this.cancelTrayMenuItem.Image = Resources.CancelTrayMenuItemImage();
            this.cancelTrayMenuItem.Name = "cancelTrayMenuItem";
            this.cancelTrayMenuItem.Size = new System.Drawing.Size(180, 22);
            this.cancelTrayMenuItem.Text = "系统管理";
            this.cancelTrayMenuItem.Click += new System.EventHandler(this.取消托盘ToolStripMenuItem_Click);
            // 
            // MDIMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(1362, 546);
            this.Controls.Add(this.mainToolStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MDIMainForm";
            this.TabText = "开票软件";
            this.Text = "开票软件";
            this.Controls.SetChildIndex(this.mainToolStrip, 0);
            this.mainToolStrip.ResumeLayout(false);
            this.mainToolStrip.PerformLayout();
            this.rightMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
