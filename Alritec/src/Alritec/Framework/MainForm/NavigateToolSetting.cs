/*
 * Lets the user choose which leaf entries of a navigation menu tree appear in a toolbar, and in
 * what order. On load, it reads the Name attribute of every ToolItem element in an XML file,
 * flattens the menu tree into its leaves, and splits them between listView1 (shown) and listView2
 * (available). Buttons copy items between the two lists or swap neighbours in listView1, and each
 * edit marks the dialog modified. Saving, through btnOK or a confirmed prompt on close, hands the
 * live listView1 item collection to the SaveChange delegate. The XML file itself is only read
 * here.
 */
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Alritec.Framework.MainForm
{
    /// <summary>
    /// List items carry only Name, ImageKey and text copied from the menu nodes, and Name is the
    /// only key linking an item back to a leaf and to the XML file.
    /// </summary>
    public class NavigateToolSetting : SkinForm
    {
        /// <summary>
        /// Set by every list edit and cleared by SaveSettings; FormClosing checks it to decide
        /// whether to ask about saving.
        /// </summary>
        private bool _isModified = false;
        private string _xmlFilePath;
        /// <summary>
        /// Synthetic root created in the constructor so the caller's collection can be walked by
        /// CollectLeafNodes like any node's children; it is assigned only there, so the null check
        /// in Load always passes.
        /// </summary>
        private NavigateMenuNode _pRoot;
        /// <summary>
        /// Leaves in depth-first tree order, rebuilt on each Load; their order decides the order of
        /// items placed into both lists.
        /// </summary>
        private List<NavigateMenuNode> _m_lstAllChildMenuNode;
        /// <summary>
        /// Public delegate field rather than an event, so any holder can replace it; it receives
        /// the dialog as sender and listView1's items in display order.
        /// </summary>
        public NavigateToolSaveHander SaveChange;
        private IContainer components;
        private ListView listView1;
        private AlritecBTN btnUp;
        private AlritecBTN btnDown;
        private AlritecBTN btnLeft;
        private AlritecBTN btnRight;
        private ListView listView2;
        private AlritecBTN btnOK;
        private AlritecGRP grpListAll;
        private AlritecGRP grpListSelect;
        private AlritecGRP alritecDRP1;
        private AlritecBTN btnExchangeSingle;
        private AlritecBTN btnExchangeMutil;

        /// <summary>
        /// Keeps a reference to the caller's node collection instead of copying it. Load and
        /// FormClosing are wired after InitializeComponent, so the controls they touch already
        /// exist.
        /// </summary>
        public NavigateToolSetting(NavigateMenuNodeCollection nodes, string xmlFilePath)
        {
            this._pRoot = new NavigateMenuNode();
            this._pRoot.Node = nodes;
            this._xmlFilePath = xmlFilePath;
            this._m_lstAllChildMenuNode = new List<NavigateMenuNode>();
            this.InitializeComponent();
            this.Load += new EventHandler(this.NavigateToolSetting_Load);
            this.FormClosing += new FormClosingEventHandler(this.NavigateToolSetting_FormClosing);
        }

        /// <summary>
        /// InitializeComponent never creates a container, so components stays null and only the
        /// base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three columns: grpListAll holding listView2 docked left, the button group
        /// alritecDRP1 docked left beside it, and grpListSelect holding listView1 filling the rest.
        /// Controls are added in reverse docking order because WinForms docks the last-added
        /// control first, so the Fill group only gets the space left over.
        /// </summary>
        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.btnUp = new AlritecBTN();
            this.btnDown = new AlritecBTN();
            this.btnLeft = new AlritecBTN();
            this.btnRight = new AlritecBTN();
            this.listView2 = new ListView();
            this.btnOK = new AlritecBTN();
            this.grpListAll = new AlritecGRP();
            this.grpListSelect = new AlritecGRP();
            this.alritecDRP1 = new AlritecGRP();
            this.btnExchangeSingle = new AlritecBTN();
            this.btnExchangeMutil = new AlritecBTN();
            this.grpListAll.SuspendLayout();
            this.grpListSelect.SuspendLayout();
            this.alritecDRP1.SuspendLayout();
            base.SuspendLayout();
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.HeaderStyle = ColumnHeaderStyle.None;
            this.listView1.Location = new Point(3, 17);
            this.listView1.Name = "listView1";
            this.listView1.ShowItemToolTips = true;
            this.listView1.Size = new Size(0xc5, 0x189);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Tile;
            this.listView1.SelectedIndexChanged += new EventHandler(this.listView1_SelectedIndexChanged);
            this.btnUp.Location = new Point(6, 0x10c);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new Size(40, 20);
            this.btnUp.TabIndex = 1;
            this.btnUp.Text = "上移";
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new EventHandler(this.btnUp_Click);
            this.btnDown.Location = new Point(6, 0xf2);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new Size(40, 20);
            this.btnDown.TabIndex = 2;
            this.btnDown.Text = "下移";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new EventHandler(this.btnDown_Click);
            this.btnLeft.Location = new Point(6, 0x126);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new Size(40, 20);
            this.btnLeft.TabIndex = 3;
            this.btnLeft.Text = "删除";
            this.btnLeft.UseVisualStyleBackColor = true;
            this.btnLeft.Click += new EventHandler(this.btnLeft_Click);
            this.btnRight.Location = new Point(6, 320);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new Size(40, 20);
            this.btnRight.TabIndex = 4;
            this.btnRight.Text = "添加";
            this.btnRight.UseVisualStyleBackColor = true;
            this.btnRight.Click += new EventHandler(this.btnRight_Click);
            this.listView2.Dock = DockStyle.Fill;
            this.listView2.HeaderStyle = ColumnHeaderStyle.None;
            this.listView2.Location = new Point(3, 17);
            this.listView2.Name = "listView2";
            this.listView2.ShowItemToolTips = true;
            this.listView2.Size = new Size(0xb6, 0x189);
            this.listView2.TabIndex = 5;
            this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = View.Tile;
            this.listView2.SelectedIndexChanged += new EventHandler(this.listView2_SelectedIndexChanged);
            this.btnOK.Location = new Point(3, 0x15a);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(0x2d, 0x17);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.grpListAll.Controls.Add(this.listView2);
            this.grpListAll.Dock = DockStyle.Left;
            this.grpListAll.Location = new Point(0, 0);
            this.grpListAll.Name = "grpListAll";
            this.grpListAll.Size = new Size(0xbc, 0x19d);
            this.grpListAll.TabIndex = 7;
            this.grpListAll.TabStop = false;
            this.grpListAll.Text = "可添加项";
            this.grpListSelect.Controls.Add(this.listView1);
            this.grpListSelect.Dock = DockStyle.Fill;
            this.grpListSelect.Location = new Point(0xf4, 0);
            this.grpListSelect.Name = "grpListSelect";
            this.grpListSelect.Size = new Size(0xcb, 0x19d);
            this.grpListSelect.TabIndex = 8;
            this.grpListSelect.TabStop = false;
            this.grpListSelect.Text = "已添加项";
            this.alritecDRP1.Controls.Add(this.btnExchangeSingle);
            this.alritecDRP1.Controls.Add(this.btnExchangeMutil);
            this.alritecDRP1.Controls.Add(this.btnDown);
            this.alritecDRP1.Controls.Add(this.btnUp);
            this.alritecDRP1.Controls.Add(this.btnLeft);
            this.alritecDRP1.Controls.Add(this.btnOK);
            this.alritecDRP1.Controls.Add(this.btnRight);
            this.alritecDRP1.Dock = DockStyle.Left;
            this.alritecDRP1.Location = new Point(0xbc, 0);
            this.alritecDRP1.Name = "alritecDRP1";
            this.alritecDRP1.Size = new Size(0x38, 0x19d);
            this.alritecDRP1.TabIndex = 9;
            this.alritecDRP1.TabStop = false;
            this.btnExchangeSingle.Location = new Point(15, 0x2f);
            this.btnExchangeSingle.Name = "btnExchangeSingle";
            this.btnExchangeSingle.Size = new Size(0x19, 30);
            this.btnExchangeSingle.TabIndex = 8;
            this.btnExchangeSingle.Text = "<";
            this.btnExchangeSingle.UseVisualStyleBackColor = true;
            this.btnExchangeSingle.Click += new EventHandler(this.btnExchangeSingle_Click);
            this.btnExchangeMutil.Location = new Point(15, 0x54);
            this.btnExchangeMutil.Name = "btnExchangeMutil";
            this.btnExchangeMutil.Size = new Size(0x19, 30);
            this.btnExchangeMutil.TabIndex = 7;
            this.btnExchangeMutil.Text = ">";
            this.btnExchangeMutil.UseVisualStyleBackColor = true;
            this.btnExchangeMutil.Click += new EventHandler(this.btnExchangeMutil_Click);
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x1bf, 0x19d);
            base.Controls.Add(this.grpListSelect);
            base.Controls.Add(this.alritecDRP1);
            base.Controls.Add(this.grpListAll);
            base.Location = new Point(0, 0);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "NavigateToolSetting";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "选择显示项";
            this.grpListAll.ResumeLayout(false);
            this.grpListSelect.ResumeLayout(false);
            this.alritecDRP1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private bool IsModified()
        {
            return this._isModified;
        }

        /// <summary>
        /// Keeps btnOK enabled only while there is something to save; SaveSettings passes false,
        /// disabling OK until the next edit.
        /// </summary>
        private void SetModified(bool modified)
        {
            this._isModified = modified;
            bool flag = !modified;
            if (!flag)
            {
                this.btnOK.Enabled = true;
            }
            else
            {
                this.btnOK.Enabled = false;
            }
        }

        /// <summary>
        /// Does nothing when no handler is assigned, yet SaveSettings still clears the modified
        /// flag afterwards, so the dialog then counts the edits as saved.
        /// </summary>
        private void OnSaveChange(object sender, ListView.ListViewItemCollection items)
        {
            bool flag = this.SaveChange != null;
            if (flag)
            {
                this.SaveChange.Invoke(sender, items);
            }
        }

        /// <summary>
        /// Only a Yes answer saves; No, or an unmodified dialog, lets the form close without
        /// calling SaveChange, and closing is never cancelled here.
        /// </summary>
        private void NavigateToolSetting_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool flag = this.IsModified() && MessageBoxHelper.Show("显示项已修改，是否保存？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
            if (flag)
            {
                this.SaveSettings();
            }
        }

        private void NavigateToolSetting_Load(object sender, EventArgs e)
        {
            // Clearing first makes Load repeatable: CollectLeafNodes appends to the shared list,
            // so a second load would otherwise list every leaf twice.
            this._m_lstAllChildMenuNode.Clear();
            this.listView2.Items.Clear();
            this.listView1.Items.Clear();
            bool flag2 = this._pRoot != null;
            if (flag2)
            {
                List<string> list = new List<string>();
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xmlDocument.XmlResolver = null;
                // Throws if the file is missing or malformed; both lists have already been
                // cleared, so they stay empty.
                xmlDocument.Load(this._xmlFilePath);
                flag2 = xmlDocument != null && xmlDocument.HasChildNodes;
                if (flag2)
                {
                    // The XPath matches ToolItem elements at any depth, so nesting in the file
                    // does not matter; a repeated name just appears twice in the lookup list.
                    XmlNodeList xmlNodeList = xmlDocument.SelectNodes("//ToolItem");
                    flag2 = (xmlNodeList != null && xmlNodeList.Count > 0);
                    if (flag2)
                    {
                        foreach (object obj in xmlNodeList)
                        {
                            XmlNode xmlNode = (XmlNode)obj;
                            XmlAttributeCollection attributes = xmlNode.Attributes;
                            // Every ToolItem element must carry a Name attribute. Without it the
                            // indexer returns null and reading Value throws.
                            string item = attributes["Name"].Value;
                            list.Add(item);
                        }
                    }
                    else
                    {
                        // Reached only when the document parsed but has no ToolItem element; the
                        // leaves are never listed, because the split below does not run.
                        throw new Exception("工具栏必须有至少一个工具");
                    }
                }
                // Example: a tree A(A1, A2), B with ToolItem names B and A2 puts A2 then B into
                // listView1 and A1 into listView2.
                this.CollectLeafNodes(this._pRoot.Node);
                foreach (NavigateMenuNode navigateMenuNode in this._m_lstAllChildMenuNode)
                {
                    ListViewItem listViewItem = new ListViewItem();
                    listViewItem.Name = navigateMenuNode.Name;
                    listViewItem.ImageKey = navigateMenuNode.ImageKey;
                    listViewItem.Text = navigateMenuNode.SimpleText;
                    listViewItem.ToolTipText = navigateMenuNode.SimpleText;
                    // A tool is shown when its Name equals some Name in the file. listView1
                    // therefore follows the menu tree order, not the order of the Tool elements.
                    // Keys that match no leaf are ignored.
                    flag2 = list.Contains(navigateMenuNode.Name);
                    if (flag2)
                    {
                        this.listView1.Items.Add(listViewItem);
                    }
                    else
                    {
                        this.listView2.Items.Add(listViewItem);
                    }
                }
            }
        }

        /// <summary>
        /// Selecting in the available list enables the two buttons that move items from listView2
        /// into listView1 and disables the two that move the other way; the swap buttons are left
        /// as they were.
        /// </summary>
        private void listView2_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.btnDown.Enabled = true;
            this.btnUp.Enabled = true;
            this.btnRight.Enabled = false;
            this.btnLeft.Enabled = false;
        }

        /// <summary>
        /// Depth-first walk: a node with children contributes only its descendants, while a node
        /// whose Node is null or empty is appended itself, so group nodes never reach either list.
        /// Sibling order is preserved.
        /// </summary>
        private void CollectLeafNodes(NavigateMenuNodeCollection nodes)
        {
            foreach (object obj in nodes)
            {
                NavigateMenuNode navigateMenuNode = (NavigateMenuNode)obj;
                bool flag = navigateMenuNode.Node != null && navigateMenuNode.Node.Count > 0;
                if (flag)
                {
                    this.CollectLeafNodes(navigateMenuNode.Node);
                }
                else
                {
                    this._m_lstAllChildMenuNode.Add(navigateMenuNode);
                }
            }
        }

        /// <summary>
        /// The swap buttons are enabled here only for a single selection with a neighbour in that
        /// direction; for example, selecting index 0 of 4 items enables &gt; but does not itself
        /// enable &lt;. The click handlers recheck the bounds.
        /// </summary>
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.btnRight.Enabled = true;
            this.btnLeft.Enabled = true;
            this.btnDown.Enabled = false;
            this.btnUp.Enabled = false;
            bool flag = this.listView1.SelectedIndices.Count == 1;
            if (flag)
            {
                bool flag2 = this.listView1.SelectedIndices[0] > 0;
                if (flag2)
                {
                    this.btnExchangeSingle.Enabled = true;
                }
                flag2 = (this.listView1.SelectedIndices[0] < this.listView1.Items.Count - 1);
                if (flag2)
                {
                    this.btnExchangeMutil.Enabled = true;
                }
            }
            else
            {
                this.btnExchangeSingle.Enabled = false;
                this.btnExchangeMutil.Enabled = false;
            }
        }

        /// <summary>
        /// Copies each selected listView2 entry into a new item appended at the end of listView1
        /// and removes the original, so the tree order from Load is not restored.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            bool flag = this.listView2.SelectedItems.Count > 0;
            if (flag)
            {
                foreach (object obj in this.listView2.SelectedItems)
                {
                    ListViewItem listViewItem = (ListViewItem)obj;
                    ListViewItem listViewItem2 = new ListViewItem();
                    listViewItem2.Name = listViewItem.Name;
                    listViewItem2.ImageKey = listViewItem.ImageKey;
                    listViewItem2.Text = listViewItem.Text;
                    listViewItem2.ToolTipText = listViewItem.ToolTipText;
                    this.listView1.Items.Add(listViewItem2);
                    this.listView2.Items.Remove(listViewItem);
                }
                this.SetModified(true);
            }
        }

        /// <summary>
        /// Unlike btnUp_Click, this walks listView2.Items rather than the selection; the selection
        /// only gates the action, and each visited item is copied into listView1 and removed from
        /// listView2.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            bool flag = this.listView2.SelectedItems.Count > 0;
            if (flag)
            {
                foreach (object obj in this.listView2.Items)
                {
                    ListViewItem listViewItem = (ListViewItem)obj;
                    ListViewItem listViewItem2 = new ListViewItem();
                    listViewItem2.Name = listViewItem.Name;
                    listViewItem2.ImageKey = listViewItem.ImageKey;
                    listViewItem2.Text = listViewItem.Text;
                    listViewItem2.ToolTipText = listViewItem.ToolTipText;
                    this.listView1.Items.Add(listViewItem2);
                    this.listView2.Items.Remove(listViewItem);
                }
                this.SetModified(true);
            }
        }

        /// <summary>
        /// Reverse of btnUp_Click: selected listView1 entries are recreated at the end of listView2
        /// and removed from listView1.
        /// </summary>
        private void btnLeft_Click(object sender, EventArgs e)
        {
            bool flag = this.listView1.SelectedItems.Count > 0;
            if (flag)
            {
                foreach (object obj in this.listView1.SelectedItems)
                {
                    ListViewItem listViewItem = (ListViewItem)obj;
                    ListViewItem listViewItem2 = new ListViewItem();
                    listViewItem2.Name = listViewItem.Name;
                    listViewItem2.ImageKey = listViewItem.ImageKey;
                    listViewItem2.Text = listViewItem.Text;
                    listViewItem2.ToolTipText = listViewItem.ToolTipText;
                    this.listView2.Items.Add(listViewItem2);
                    this.listView1.Items.Remove(listViewItem);
                }
                this.SetModified(true);
            }
        }

        /// <summary>
        /// Gated by a selection in listView1 but walks all of listView1.Items, mirroring
        /// btnDown_Click in the other direction.
        /// </summary>
        private void btnRight_Click(object sender, EventArgs e)
        {
            bool flag = this.listView1.SelectedItems.Count > 0;
            if (flag)
            {
                foreach (object obj in this.listView1.Items)
                {
                    ListViewItem listViewItem = (ListViewItem)obj;
                    ListViewItem listViewItem2 = new ListViewItem();
                    listViewItem2.Name = listViewItem.Name;
                    listViewItem2.ImageKey = listViewItem.ImageKey;
                    listViewItem2.Text = listViewItem.Text;
                    listViewItem2.ToolTipText = listViewItem.ToolTipText;
                    this.listView2.Items.Add(listViewItem2);
                    this.listView1.Items.Remove(listViewItem);
                }
                this.SetModified(true);
            }
        }

        /// <summary>
        /// Moves the first selected item up one place by swapping all four properties with its
        /// predecessor instead of moving ListViewItem objects. Example: selected index 3 exchanges
        /// contents with index 2, then the selection moves to 2; at index 0 nothing changes.
        /// </summary>
        private void btnExchangeSingle_Click(object sender, EventArgs e)
        {
            bool flag = this.listView1.SelectedItems.Count == 0;
            if (!flag)
            {
                int index = this.listView1.SelectedItems[0].Index;
                int num = index - 1;
                flag = (num < 0);
                if (!flag)
                {
                    string name = this.listView1.SelectedItems[0].Name;
                    string imageKey = this.listView1.SelectedItems[0].ImageKey;
                    string text = this.listView1.SelectedItems[0].Text;
                    string toolTipText = this.listView1.SelectedItems[0].ToolTipText;
                    string name2 = this.listView1.Items[num].Name;
                    string imageKey2 = this.listView1.Items[num].ImageKey;
                    string text2 = this.listView1.Items[num].Text;
                    string toolTipText2 = this.listView1.Items[num].ToolTipText;
                    this.listView1.Items[index].Name = name2;
                    this.listView1.Items[index].ImageKey = imageKey2;
                    this.listView1.Items[index].Text = text2;
                    this.listView1.Items[index].ToolTipText = toolTipText2;
                    this.listView1.Items[num].Name = name;
                    this.listView1.Items[num].ImageKey = imageKey;
                    this.listView1.Items[num].Text = text;
                    this.listView1.Items[num].ToolTipText = toolTipText;
                    // Focus comes first so the new selection shows highlighted; changing Selected
                    // raises listView1_SelectedIndexChanged, which recomputes the swap buttons for
                    // the new position.
                    this.listView1.Focus();
                    this.listView1.Items[index].Selected = false;
                    this.listView1.Items[num].Selected = true;
                    this.SetModified(true);
                }
            }
        }

        /// <summary>
        /// Mirror of btnExchangeSingle_Click toward the end: selected index 2 of 5 swaps with 3,
        /// while the last index fails the bound check and nothing changes.
        /// </summary>
        private void btnExchangeMutil_Click(object sender, EventArgs e)
        {
            bool flag = this.listView1.SelectedItems.Count == 0;
            if (!flag)
            {
                int index = this.listView1.SelectedItems[0].Index;
                int num = index + 1;
                flag = (num <= this.listView1.Items.Count - 1);
                if (flag)
                {
                    string name = this.listView1.SelectedItems[0].Name;
                    string imageKey = this.listView1.SelectedItems[0].ImageKey;
                    string text = this.listView1.SelectedItems[0].Text;
                    string toolTipText = this.listView1.SelectedItems[0].ToolTipText;
                    string name2 = this.listView1.Items[num].Name;
                    string imageKey2 = this.listView1.Items[num].ImageKey;
                    string text2 = this.listView1.Items[num].Text;
                    string toolTipText2 = this.listView1.Items[num].ToolTipText;
                    this.listView1.Items[index].Name = name2;
                    this.listView1.Items[index].ImageKey = imageKey2;
                    this.listView1.Items[index].Text = text2;
                    this.listView1.Items[index].ToolTipText = toolTipText2;
                    this.listView1.Items[num].Name = name;
                    this.listView1.Items[num].ImageKey = imageKey;
                    this.listView1.Items[num].Text = text;
                    this.listView1.Items[num].ToolTipText = toolTipText;
                    this.listView1.Focus();
                    this.listView1.Items[index].Selected = false;
                    this.listView1.Items[num].Selected = true;
                    this.SetModified(true);
                }
            }
        }

        /// <summary>
        /// Saves without closing the form; because the flag is then cleared, a later close does not
        /// prompt again.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.SaveSettings();
        }

        /// <summary>
        /// Passes the live collection, not a snapshot, so a handler that keeps the reference sees
        /// later edits to listView1.
        /// </summary>
        private void SaveSettings()
        {
            this.OnSaveChange(this, this.listView1.Items);
            this.SetModified(false);
        }
    }
}
