using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Util;
using DeviceNotification;
namespace Alritec.Framework.MainForm
{
    public class NormalMainForm : FormMain
    {
        private ContextMenuStrip contextMenu;
        private NavigateToolScrip scrpiper_navigate;
        private NavigatePage navigatePage;
        private IContainer components = null;
        private TabControlEx tabControl;

        public NormalMainForm()
        {
            InitializeComponent();
            Load += new EventHandler(Density_Form_Load);
            LoadMainFormMenu();
            FormMain.mainControl = tabControl;
            DockForm._showStyle = FormStyle.White;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void WndProc(ref Message message)
        {
            base.WndProc(ref message);
        }

        private void Density_Form_Load(object sender, EventArgs e)
        {
            DeviceNotifier.oRegisterDeviceInterface(Handle);
        }

        private void LoadMainFormMenu()
        {
            FormSplashHelper.MsgWait("加载主菜单...");
            WindowState = FormWindowState.Maximized;
            Rectangle rc = PropertyUtil.GetRectangle("MainFormBounds", new Rectangle(10, 10, Width, Height));

            rc.X = (rc.X < 100) ? 0 : (rc.X);
            rc.Y = (rc.Y < 100) ? 0 : rc.Y;
            StartPosition = FormStartPosition.Manual;
            Bounds = rc;
            this.FormClosing += new FormClosingEventHandler(NormalMainForm_FormClosing);
            //侧边导航栏
            navigatePage = new NavigatePage();
            navigatePage.Dock = DockStyle.Left;
            Controls.Add(navigatePage);
            TreeLoader.Load(navigatePage, tabControl, "navigation", false);
            //主菜单工具栏
            scrpiper_navigate = new NavigateToolScrip();
            scrpiper_navigate.Dock = DockStyle.Top;
            Controls.Add(scrpiper_navigate);
            scrpiper_navigate.Load(GetToolSettingPath("ScriptEnabled"), navigatePage.Nodes);
            scrpiper_navigate.ItemAdd += T_NavigateTool_ItemAdd;
            contextMenu = new ContextMenuStrip();
            MenuLoader.Load(contextMenu.Items, tabControl, "KvcExtend_main");
            bool flag = contextMenu.Items.Count <= 0;
            if (!flag)
            {
                base._menu = contextMenu;
            }
            this.Controls.Add(this.statusStrip1);
            FormSplashHelper.MsgWait();
        }

        private string GetToolSettingPath(string enabled)
        {
            string value = PropertyUtil.GetValue("appPath").ToString();
            value = Path.Combine(value, "HomePage");
            PropertyUtil.GetValue("Command_Item");
            string value3 = PropertyUtil.GetValue("UserName");
            PropertyUtil.GetValue("DefaultDir");
            string value4;
            string text = Path.Combine(value, value3 + ".xml");
            bool flag2 = File.Exists(text);
            if (flag2)
            {
                value4 = value3 + ".xml";
            }
            else
            {
                value4 = "Default.xml";
            }
            bool flag3 = enabled == "ToolSettingEnabled";
            if (flag3)
            {
                value4 = value3 + ".xml";
            }
            return Path.Combine(value, value4);
        }

        private void T_NavigateTool_ItemAdd(object sender, EventArgs e)
        {
            NavigateToolSetting navigateToolSetting = new NavigateToolSetting(navigatePage.Nodes, this.GetToolSettingPath("ScriptEnabled"));
            navigateToolSetting.SaveChange += new NavigateToolSaveHander(this.SaveToolChange);
            navigateToolSetting.ShowDialog();
        }

        private void SaveToolChange(object sender, ListView.ListViewItemCollection items)
        {
            bool flag = items != null && items.Count > 0;
            if (flag)
            {
                string fileName = this.GetToolSettingPath("ToolSettingEnabled");
                XmlDocument xmlDocument = new XmlDocument();
                XmlElement xmlElement = xmlDocument.CreateElement("Root");
                XmlElement xmlElement2 = xmlDocument.CreateElement("ToolItems");
                foreach (ListViewItem listViewItem in items)
                {
                    ListViewItem listViewItem2 = listViewItem;
                    XmlElement xmlElement3 = xmlDocument.CreateElement("ToolItem");
                    xmlElement3.SetAttribute("Text", listViewItem2.Text);
                    xmlElement3.SetAttribute("ToolTipText", listViewItem2.ToolTipText);
                    xmlElement3.SetAttribute("IconFileName", listViewItem2.ImageKey + ".ico");
                    xmlElement3.SetAttribute("Name", listViewItem2.Name);
                    xmlElement2.AppendChild(xmlElement3);
                }
                xmlElement.AppendChild(xmlElement2);
                xmlDocument.AppendChild(xmlElement);
                xmlDocument.Save(fileName);
                this.scrpiper_navigate.Load(fileName, this.navigatePage.Nodes);
            }
        }

        protected override void Dispose(bool disposing)
        {
            bool flag = disposing && this.components != null;
            if (flag)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager ComponentResourceManager = new ComponentResourceManager(typeof(NormalMainForm));
            this.tabControl = new TabControlEx();
            this.SuspendLayout();
            this.tabControl.ColorActivateA = Color.FromArgb(213, 232, 245);
            this.tabControl.ColorActivateB = Color.FromArgb(174, 196, 212);
            this.tabControl.ColorDefaultA = Color.FromArgb(250, 250, 250);
            this.tabControl.ColorDefaultB = Color.FromArgb(224, 224, 224);
            this.tabControl.ColorLine = Color.FromArgb(157, 162, 168);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Location = new Point(0, 0);
            this.tabControl.Name = "xTabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new Size(784, 541);
            this.tabControl.TabIndex = 5;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(784, 541);
            base.Controls.Add(this.tabControl);
            base.Icon = (Icon)ComponentResourceManager.GetObject("$this.Icon");
            base.Name = "NormalMainForm";
            this.TabText = "MainForm";
            this.Text = "MainForm";
            base.Controls.SetChildIndex(this.tabControl, 0);
            base.ResumeLayout(false);
        }

        private void NormalMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            PropertyUtil.SetRectangle("MainFormBounds", this.Bounds);
        }
    }

}
