/*
 * Shows a checkable tree of toolbar entries filled by TreeLoader, and keeps the check state of its
 * leaves in ToolBarConfig.xml in the folder given by the AppPath property. On construction the
 * tree is built, then leaves are checked when their Name or Text matches a value attribute of a
 * Root/Item element. Saving replaces the Root element's content with one Item per checked leaf,
 * then raises SaveChange so a listener can refresh its menus. Loading does nothing when the file
 * is missing; saving also skips an empty tree or a file without a Root element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Framework.Plugin.Core;


namespace Alritec.Framework.MainForm
{
    public class ButtonManager : SkinForm
    {
        #region Field

        #region 成员变量

        private IContainer components;

        #endregion

        #region 控件声明

        private LastTree btnTree;
        private AlritecBTN btnSave;
        private AlritecBTN btnCancel;


        #endregion

        #endregion

        #region Events

        /// <summary>
        /// 当设置发生变化的时候,用来通知菜单窗口,菜单窗口进行菜单状态刷新
        /// </summary>
        public event EventHandler SaveChange;

        #endregion

        #region Ctrl

        /// <summary>
        /// 构造
        /// </summary>
        public ButtonManager()
        {
            this.InitializeComponent();
            // Must run after InitializeComponent, because btnTree is created there.
            TreeLoad();
        }

        #endregion

        #region Methed

        #region 公共方法

        /// <summary>
        /// 父窗口调用加载菜单.
        /// 窗口加载调用
        /// </summary>
        public void TreeLoad()
        {
            // Clearing first makes repeated calls rebuild the tree instead of appending
            // duplicates; check states are then restored from the file rather than kept.
            this.btnTree.Nodes.Clear();
            TreeLoader.Load(this.btnTree, this, "toolbar", false);
            // Has to follow TreeLoader.Load, since check states are applied to the nodes that call
            // just created.
            this.loadToolBarConfig();
        }

        #endregion

        #region 事件响应

        /// <summary>
        /// 保存按钮点击事件
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // The event is raised even when no file was written, and it passes null instead of an
            // EventArgs instance.
            this.saveToolBarConfig();
            if (this.SaveChange != null)
            {
                this.SaveChange(this, null);
            }
        }

        /// <summary>
        /// 关闭按钮点击事件
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing writes nothing, so check changes made since the last save are dropped.
            this.Close();
        }

        #endregion

        #region 工具栏相关方法

        #region 加载工具栏设置

        /// <summary>
        /// 根据工具栏配置文件给工具栏中的节点设置选中状态
        /// </summary>
        private void loadToolBarConfig()
        {
            // With AppPath unset, the empty default makes Path.Combine return the bare file name,
            // resolved against the current directory.
            string sAppPath = PropertyUtil.GetValue("AppPath", "");
            string sFile = Path.Combine(sAppPath, "ToolBarConfig.xml");

            if (File.Exists(sFile))
            {
                XmlDocument dom = new XmlDocument();
                dom.Load(sFile);
                XmlNodeList list = dom.SelectNodes("Root/Item");

                // Used as a set of stored values, with key and value the same; the ContainsKey
                // check keeps duplicate Items from making Add throw.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                foreach (XmlNode itemNode in list)
                {
                    XmlElement element = itemNode as XmlElement;
                    if (element != null)
                    {
                        string key = element.GetAttribute("value");
                        if (!dict.ContainsKey(key))
                        {
                            dict.Add(key, key);
                        }
                    }
                }
                // Check states are only ever set to true here, so a node absent from the file
                // keeps the state TreeLoader gave it.
                foreach (TreeNode node in this.btnTree.Nodes)
                {
                    this.loadToolBarConfigImp(node, dict);
                }
            }
        }

        /// <summary>
        /// 给工具栏中的节点设置选中状态
        /// </summary>
        /// <param name="node"> 要设置的节点 </param>
        /// <param name="dict"> 配置文件中保存的工具栏设置 </param>
        private void loadToolBarConfigImp(TreeNode node, Dictionary<string, string> dict)
        {
            // A leaf is checked when its Name or Text appears in the stored values. Parents are never
            // checked here; only their subtrees are searched.
            if ((dict.ContainsKey(node.Name) || dict.ContainsKey(node.Text)) && node.Nodes.Count == 0)
            {
                node.Checked = true;
            }
            else
            {
                foreach (TreeNode child in node.Nodes)
                {
                    this.loadToolBarConfigImp(child, dict);
                }
            }
        }

        #endregion

        #region 更新工具栏设置到文件

        /// <summary>
        /// 保存工具栏设置到配置文件中
        /// </summary>
        private void saveToolBarConfig()
        {
            if (this.btnTree.Nodes.Count > 0)
            {
                string sAppPath = PropertyUtil.GetValue("AppPath", "");
                string sFile = Path.Combine(sAppPath, "ToolBarConfig.xml");

                if (File.Exists(sFile))
                {
                    XmlDocument dom = new XmlDocument();
                    dom.Load(sFile);
                    XmlNode rootNode = dom.SelectSingleNode("Root");
                    if (rootNode != null)
                    {
                        // RemoveAll clears the Root element's attributes as well as its children
                        // before every checked leaf is written again.
                        rootNode.RemoveAll();
                        foreach (TreeNode node in this.btnTree.Nodes)
                        {
                            this.saveToolBarConfig(node, rootNode as XmlElement, dom);
                        }
                        // The file is only rewritten when it already exists; a missing file is
                        // never created.
                        dom.Save(sFile);
                    }
                }
            }
        }

        /// <summary>
        /// 将选中的叶子节点写入工具栏配置
        /// </summary>
        /// <param name="node"> 要保存的节点 </param>
        /// <param name="root"> 配置文件的根节点 </param>
        /// <param name="dom"> 配置文件文档 </param>
        private void saveToolBarConfig(TreeNode node, XmlElement root, XmlDocument dom)
        {
            // A checked parent writes no Item of its own; its children are visited instead. For
            // example, a checked parent with children A (checked) and B (unchecked) yields a
            // single Item for A.
            if (node.Checked && node.Nodes.Count == 0)
            {
                XmlElement element = dom.CreateElement("Item");
                element.SetAttribute("name", node.Text);
                // Both attributes take the node's Text, so a leaf saved here is found again on
                // load through its Text, even though loading also accepts a match on Name.
                element.SetAttribute("value", node.Text);
                element.SetAttribute("image", node.ImageKey);
                // Every checked leaf needs a non-null Tag; otherwise ToString throws and the save
                // stops before the file is written.
                element.SetAttribute("class", node.Tag.ToString());
                root.AppendChild(element);
            }
            else
            {
                foreach (TreeNode child in node.Nodes)
                {
                    this.saveToolBarConfig(child, root, dom);
                }
            }
        }

        #endregion

        #endregion

        #region 私有方法

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"> 为 true 时释放资源 </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 窗体初始化加载
        /// </summary>
        private void InitializeComponent()
        {
            this.btnTree = new LastTree();
            this.btnSave = new AlritecBTN();
            this.btnCancel = new AlritecBTN();
            base.SuspendLayout();
            this.btnTree.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right) | AnchorStyles.Top;
            this.btnTree.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            this.btnTree.Location = new Point(0, 0);
            this.btnTree.Name = "btnTree";
            this.btnTree.Size = new Size(0x193, 0x106);
            this.btnTree.TabIndex = 0;
            this.btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSave.Location = new Point(0xdf, 270);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(0x4b, 0x17);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Location = new Point(0x13a, 270);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(0x4b, 0x17);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnClose_Click);
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x191, 0x131);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.btnSave);
            base.Controls.Add(this.btnTree);
            base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            base.Location = new Point(0, 0);
            base.Name = "ButtonManager";
            base.ShowInTaskbar = true;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "工具栏管理";
            base.TopMost = true;
            base.ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
