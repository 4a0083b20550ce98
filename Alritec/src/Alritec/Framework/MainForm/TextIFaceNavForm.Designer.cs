using System.Windows.Forms;

namespace Alritec.Framework.MainForm
{
    public class TextIFaceNavForm : BaseNavForm
    {
        #region Fields declerations

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button centerButton;

        private System.Windows.Forms.Button topRightButton;

        private System.Windows.Forms.Button topLeftButton;

        private System.Windows.Forms.Button bottomLeftButton;

        private System.Windows.Forms.Button topMiddleButton;

        private System.Windows.Forms.Button bottomMiddleButton;

        private System.Windows.Forms.Button middleRightButton;

        private System.Windows.Forms.Button bottomRightButton;

        private System.Windows.Forms.ContextMenuStrip topLeftMenu;
        private System.Windows.Forms.ToolStripMenuItem topLeftMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem topLeftMenuItem2;

        private System.Windows.Forms.ContextMenuStrip topMiddleMenu;
        private System.Windows.Forms.ToolStripMenuItem topMiddleMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem topMiddleMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem topMiddleMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem topMiddleMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem topMiddleMenuItem5;

        private System.Windows.Forms.ContextMenuStrip centerMenu;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem11;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem centerMenuItem6;

        private System.Collections.Generic.List<string> availableFunctions;
        private System.Collections.Generic.List<string> collectedMenuItems;

        #endregion

        #region Methods definition

        public TextIFaceNavForm()
        {
            availableFunctions = new System.Collections.Generic.List<string>();
            // The functions of this page's buttons and drop-down items, looked for in the main menu.
            collectedMenuItems = new System.Collections.Generic.List<string> { StringLookup.StringTable.GetString(0x5654), StringLookup.StringTable.GetString(0x566C), StringLookup.StringTable.GetString(0x5688), StringLookup.StringTable.GetString(0x569A), StringLookup.StringTable.GetString(0x56AC), StringLookup.StringTable.GetString(0x56BE), StringLookup.StringTable.GetString(0x56D0), StringLookup.StringTable.GetString(0x56E6), StringLookup.StringTable.GetString(0x56FC), StringLookup.StringTable.GetString(0x5712), StringLookup.StringTable.GetString(0x5736), StringLookup.StringTable.GetString(0x5758), StringLookup.StringTable.GetString(0x5784), StringLookup.StringTable.GetString(0x57B0), StringLookup.StringTable.GetString(0x57E2), StringLookup.StringTable.GetString(0x585C), StringLookup.StringTable.GetString(0x587E), StringLookup.StringTable.GetString(0x58AA), StringLookup.StringTable.GetString(0x58D4), StringLookup.StringTable.GetString(0x58FE), StringLookup.StringTable.GetString(0x5816), StringLookup.StringTable.GetString(0x582C), StringLookup.StringTable.GetString(0x5846) };
            InitializeComponent();
        }

        private void OnFormLoad(object e, System.EventArgs m)
        {
            MenuCollection.MenuFunctionCollector.Collect(MdiParent.MainMenuStrip, collectedMenuItems, availableFunctions);
            UpdateFunctionStates();
        }

        private void UpdateFunctionStates()
        {
            topLeftButton.Enabled = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5654))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x566C));
            topMiddleButton.Enabled = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5688))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x569A))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x56AC))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x56BE))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x56D0));
            bottomLeftButton.Enabled = availableFunctions.Contains(StringLookup.StringTable.GetString(0x56E6));
            bottomMiddleButton.Enabled = availableFunctions.Contains(StringLookup.StringTable.GetString(0x56FC));
            centerButton.Enabled = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5712))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x5736))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x5758))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x5784))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x57B0))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x57E2))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x585C))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x587E))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x58AA))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x58D4))
                || availableFunctions.Contains(StringLookup.StringTable.GetString(0x58FE));
            topRightButton.Enabled = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5816));
            middleRightButton.Enabled = availableFunctions.Contains(StringLookup.StringTable.GetString(0x582C));
            bottomRightButton.Enabled = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5846));

            topLeftMenuItem1.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5654));
            topLeftMenuItem2.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x566C));
            topMiddleMenuItem1.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5688));
            topMiddleMenuItem2.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x569A));
            topMiddleMenuItem3.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x56AC));
            topMiddleMenuItem4.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x56BE));
            topMiddleMenuItem5.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x56D0));
            centerMenuItem1.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5712));
            centerMenuItem2.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5736));
            centerMenuItem3.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5758));
            centerMenuItem4.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x5784));
            centerMenuItem5.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x57B0));
            centerMenuItem6.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x57E2));
            centerMenuItem7.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x585C));
            centerMenuItem8.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x587E));
            centerMenuItem9.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x58AA));
            centerMenuItem10.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x58D4));
            centerMenuItem11.Visible = availableFunctions.Contains(StringLookup.StringTable.GetString(0x58FE));
        }

        private void RunFunction(string e)
        {
            Plugin.Core.Util.ToolUtil.RunFuction(e);
        }

        private void TopLeftButton_Click(object e, System.EventArgs m)
        {
            System.Windows.Forms.Button button;
            button = (System.Windows.Forms.Button)e;
            topLeftMenu.Show(button, new System.Drawing.Point(button.Width, 0), System.Windows.Forms.ToolStripDropDownDirection.BelowRight);
        }

        private void BottomLeftButton_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x56E6));
        }

        private void BottomMiddleButton_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x56FC));
        }
       
        private void TopRightButton_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x5816));
        }
       
        private void MiddleRightButton_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x582C));
        }

        private void BottomRightButton_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x5846));
        }

        private void TopLeftMenuItem1_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x5654));
        }

        private void TopLeftMenuItem2_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x566C));
        }

        private void TopMiddleMenuItem1_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x5688));
        }

        private void TopMiddleMenuItem2_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x569A));
        }

        private void TopMiddleMenuItem3_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x56AC));
        }

        private void TopMiddleMenuItem4_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x56BE));
        }

        private void TopMiddleMenuItem5_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x56D0));
        }

        private void CenterMenuItem1_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x5712));
        }

        private void CenterMenuItem2_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x5736));
        }

        private void TopMiddleButton_Click(object e, System.EventArgs m)
        {
            System.Windows.Forms.Button button;
            button = (System.Windows.Forms.Button)e;
            topMiddleMenu.Show(button, new System.Drawing.Point(button.Width, 0), System.Windows.Forms.ToolStripDropDownDirection.BelowRight);
        }

        private void CenterButton_Click(object e, System.EventArgs m)
        {
            System.Windows.Forms.Button button;
            button = (System.Windows.Forms.Button)e;
            centerMenu.Show(button, new System.Drawing.Point(button.Width, 0), System.Windows.Forms.ToolStripDropDownDirection.BelowRight);
        }

        private void CenterMenuItem3_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x5758));
        }

        private void CenterMenuItem4_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x5784));
        }

        private void CenterMenuItem5_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x57B0));
        }

        private void CenterMenuItem6_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x57E2));
        }

        private void CenterMenuItem7_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x585C));
        }

        private void CenterMenuItem8_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x587E));
        }

        private void CenterMenuItem9_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x58AA));
        }

        private void CenterMenuItem10_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x58D4));
        }

        private void CenterMenuItem11_Click(object e, System.EventArgs m)
        {
            RunFunction(StringLookup.StringTable.GetString(0x58FE));
        }
       
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources;
            resources = new System.ComponentModel.ComponentResourceManager(
                typeof(TextIFaceNavForm)
            );

            bottomRightButton = new System.Windows.Forms.Button();
            middleRightButton = new System.Windows.Forms.Button();
            topMiddleButton = new System.Windows.Forms.Button();
            topRightButton = new System.Windows.Forms.Button();
            centerButton = new System.Windows.Forms.Button();
            bottomMiddleButton = new System.Windows.Forms.Button();
            bottomLeftButton = new System.Windows.Forms.Button();
            topLeftButton = new System.Windows.Forms.Button();
            topLeftMenu = new System.Windows.Forms.ContextMenuStrip(components);
            topLeftMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            topLeftMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            topMiddleMenu = new System.Windows.Forms.ContextMenuStrip(components);
            topMiddleMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            topMiddleMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            topMiddleMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            topMiddleMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            topMiddleMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenu = new System.Windows.Forms.ContextMenuStrip(components);
            centerMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem10 = new System.Windows.Forms.ToolStripMenuItem();
            centerMenuItem11 = new System.Windows.Forms.ToolStripMenuItem();
            NavPanle.SuspendLayout();
            topLeftMenu.SuspendLayout();
            topMiddleMenu.SuspendLayout();
            centerMenu.SuspendLayout();
            this.SuspendLayout();

            NavPanle.BackgroundImage = global::Alritec.Framework
                .MainForm.Properties.Resources.NavPanelBackground();
            NavPanle.Controls.Add(bottomRightButton);
            NavPanle.Controls.Add(middleRightButton);
            NavPanle.Controls.Add(topMiddleButton);
            NavPanle.Controls.Add(topRightButton);
            NavPanle.Controls.Add(centerButton);
            NavPanle.Controls.Add(bottomMiddleButton);
            NavPanle.Controls.Add(bottomLeftButton);
            NavPanle.Controls.Add(topLeftButton);

            bottomRightButton.Image = global::Alritec.Framework.MainForm.Properties.Resources.BottomRightImage();
            bottomRightButton.Location = new System.Drawing.Point(0x25E, 0x146);
            bottomRightButton.Name = StringLookup.StringTable.GetString(0x592C);
            bottomRightButton.Size = new System.Drawing.Size(0x41, 0x4B);
            bottomRightButton.TabIndex = 0x17;
            bottomRightButton.UseVisualStyleBackColor = true;
            bottomRightButton.Click += new System.EventHandler(BottomRightButton_Click);

            middleRightButton.Image = global::Alritec.Framework.MainForm.Properties.Resources.MiddleRightImage();
            middleRightButton.Location = new System.Drawing.Point(0x25E, 0xDB);
            middleRightButton.Name = StringLookup.StringTable.GetString(0x593E);
            middleRightButton.Size = new System.Drawing.Size(0x41, 0x4B);
            middleRightButton.TabIndex = 0x16;
            middleRightButton.UseVisualStyleBackColor = true;
            middleRightButton.Click += new System.EventHandler(MiddleRightButton_Click);

            topMiddleButton.Image = global::Alritec.Framework.MainForm.Properties.Resources.TopMiddleImage();
            topMiddleButton.Location = new System.Drawing.Point(0xE5, 0x6D);
            topMiddleButton.Name = StringLookup.StringTable.GetString(0x5950);
            topMiddleButton.Size = new System.Drawing.Size(0x41, 0x4B);
            topMiddleButton.TabIndex = 0x15;
            topMiddleButton.UseVisualStyleBackColor = true;
            topMiddleButton.Click += new System.EventHandler(TopMiddleButton_Click);

            topRightButton.Image = global::Alritec.Framework.MainForm.Properties.Resources.TopRightImage();
            topRightButton.Location = new System.Drawing.Point(0x25E, 0x6D);
            topRightButton.Name = StringLookup.StringTable.GetString(0x1B86);
            topRightButton.Size = new System.Drawing.Size(0x41, 0x4B);
            topRightButton.TabIndex = 0x18;
            topRightButton.UseVisualStyleBackColor = true;
            topRightButton.Click += new System.EventHandler(TopRightButton_Click);

            centerButton.Image = global::Alritec.Framework.MainForm.Properties.Resources.CenterImage();
            centerButton.Location = new System.Drawing.Point(0x1A1, 0xDB);
            centerButton.Name = StringLookup.StringTable.GetString(0x5962);
            centerButton.Size = new System.Drawing.Size(0x41, 0x4B);
            centerButton.TabIndex = 0x13;
            centerButton.UseVisualStyleBackColor = true;
            centerButton.Click += new System.EventHandler(CenterButton_Click);

            bottomMiddleButton.Image = global::Alritec.Framework.MainForm.Properties.Resources.BottomMiddleImage();
            bottomMiddleButton.Location = new System.Drawing.Point(0xE5, 0x146);
            bottomMiddleButton.Name = StringLookup.StringTable.GetString(0x5974);
            bottomMiddleButton.Size = new System.Drawing.Size(0x41, 0x4B);
            bottomMiddleButton.TabIndex = 0x19;
            bottomMiddleButton.UseVisualStyleBackColor = true;
            bottomMiddleButton.Click += new System.EventHandler(BottomMiddleButton_Click);

            bottomLeftButton.Image = global::Alritec.Framework.MainForm.Properties.Resources.BottomLeftImage();
            bottomLeftButton.Location = new System.Drawing.Point(0x4D, 0x146);
            bottomLeftButton.Name = StringLookup.StringTable.GetString(0x5986);
            bottomLeftButton.Size = new System.Drawing.Size(0x41, 0x4B);
            bottomLeftButton.TabIndex = 0x12;
            bottomLeftButton.UseVisualStyleBackColor = true;
            bottomLeftButton.Click += new System.EventHandler(BottomLeftButton_Click);

            topLeftButton.Image = global::Alritec.Framework.MainForm.Properties.Resources.TopLeftImage();
            topLeftButton.Location = new System.Drawing.Point(0x4D, 0x6D);
            topLeftButton.Name = StringLookup.StringTable.GetString(0x5998);
            topLeftButton.Size = new System.Drawing.Size(0x41, 0x4B);
            topLeftButton.TabIndex = 0x14;
            topLeftButton.UseVisualStyleBackColor = true;
            topLeftButton.Click += new System.EventHandler(TopLeftButton_Click);

            topLeftMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                topLeftMenuItem1,
                topLeftMenuItem2
            });
            topLeftMenu.Name = StringLookup.StringTable.GetString(0x59AA);
            topLeftMenu.Size = new System.Drawing.Size(0x82, 0x30);

            topLeftMenuItem1.Name = StringLookup.StringTable.GetString(0x59BC);
            topLeftMenuItem1.Size = new System.Drawing.Size(0x81, 0x16);
            topLeftMenuItem1.Text = StringLookup.StringTable.GetString(0x59CE);
            topLeftMenuItem1.Click += new System.EventHandler(TopLeftMenuItem1_Click);

            topLeftMenuItem2.Name = StringLookup.StringTable.GetString(0x59DA);
            topLeftMenuItem2.Size = new System.Drawing.Size(0x81, 0x16);
            topLeftMenuItem2.Text = StringLookup.StringTable.GetString(0x59F2);
            topLeftMenuItem2.Click += new System.EventHandler(TopLeftMenuItem2_Click);

            topMiddleMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                topMiddleMenuItem1,
                topMiddleMenuItem2,
                topMiddleMenuItem3,
                topMiddleMenuItem4,
                topMiddleMenuItem5
            });
            topMiddleMenu.Name = StringLookup.StringTable.GetString(0x5A04);
            topMiddleMenu.Size = new System.Drawing.Size(0x95, 0x72);

            topMiddleMenuItem1.Name = StringLookup.StringTable.GetString(0x5A16);
            topMiddleMenuItem1.Size = new System.Drawing.Size(0x94, 0x16);
            topMiddleMenuItem1.Text = StringLookup.StringTable.GetString(0x5A28);
            topMiddleMenuItem1.Click += new System.EventHandler(TopMiddleMenuItem1_Click);

            topMiddleMenuItem2.Name = StringLookup.StringTable.GetString(0x5A34);
            topMiddleMenuItem2.Size = new System.Drawing.Size(0x94, 0x16);
            topMiddleMenuItem2.Text = StringLookup.StringTable.GetString(0x5A46);
            topMiddleMenuItem2.Click += new System.EventHandler(TopMiddleMenuItem2_Click);

            topMiddleMenuItem3.Name = StringLookup.StringTable.GetString(0x5A52);
            topMiddleMenuItem3.Size = new System.Drawing.Size(0x94, 0x16);
            topMiddleMenuItem3.Text = StringLookup.StringTable.GetString(0x5A64);
            topMiddleMenuItem3.Click += new System.EventHandler(TopMiddleMenuItem3_Click);

            topMiddleMenuItem4.Name = StringLookup.StringTable.GetString(0x5A70);
            topMiddleMenuItem4.Size = new System.Drawing.Size(0x94, 0x16);
            topMiddleMenuItem4.Text = StringLookup.StringTable.GetString(0x5A82);
            topMiddleMenuItem4.Click += new System.EventHandler(TopMiddleMenuItem4_Click);

            topMiddleMenuItem5.Name = StringLookup.StringTable.GetString(0x5A8E);
            topMiddleMenuItem5.Size = new System.Drawing.Size(0x94, 0x16);
            topMiddleMenuItem5.Text = StringLookup.StringTable.GetString(0x5AA4);
            topMiddleMenuItem5.Click += new System.EventHandler(TopMiddleMenuItem5_Click);

            centerMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                centerMenuItem1,
                centerMenuItem2,
                centerMenuItem3,
                centerMenuItem4,
                centerMenuItem5,
                centerMenuItem6,
                centerMenuItem7,
                centerMenuItem8,
                centerMenuItem9,
                centerMenuItem10,
                centerMenuItem11
            });
            centerMenu.Name = StringLookup.StringTable.GetString(0x5AB4);
            centerMenu.Size = new System.Drawing.Size(0xFD, 0xF6);

            centerMenuItem1.Name = StringLookup.StringTable.GetString(0x5AC6);
            centerMenuItem1.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem1.Text = StringLookup.StringTable.GetString(0x5AD8);
            centerMenuItem1.Click += new System.EventHandler(CenterMenuItem1_Click);

            centerMenuItem2.Name = StringLookup.StringTable.GetString(0x5AEE);
            centerMenuItem2.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem2.Text = StringLookup.StringTable.GetString(0x5B00);
            centerMenuItem2.Click += new System.EventHandler(CenterMenuItem2_Click);

            centerMenuItem3.Name = StringLookup.StringTable.GetString(0x5B16);
            centerMenuItem3.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem3.Text = StringLookup.StringTable.GetString(0x5B2E);
            centerMenuItem3.Click += new System.EventHandler(CenterMenuItem3_Click);

            centerMenuItem4.Name = StringLookup.StringTable.GetString(0x5B44);
            centerMenuItem4.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem4.Text = StringLookup.StringTable.GetString(0x5B5C);
            centerMenuItem4.Click += new System.EventHandler(CenterMenuItem4_Click);

            centerMenuItem5.Name = StringLookup.StringTable.GetString(0x5B6C);
            centerMenuItem5.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem5.Text = StringLookup.StringTable.GetString(0x5B7E);
            centerMenuItem5.Click += new System.EventHandler(CenterMenuItem5_Click);

            centerMenuItem6.Name = StringLookup.StringTable.GetString(0x5B9E);
            centerMenuItem6.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem6.Text = StringLookup.StringTable.GetString(0x5BBA);
            centerMenuItem6.Click += new System.EventHandler(CenterMenuItem6_Click);

            centerMenuItem7.Name = StringLookup.StringTable.GetString(0x5BDA);
            centerMenuItem7.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem7.Text = StringLookup.StringTable.GetString(0x5BEC);
            centerMenuItem7.Click += new System.EventHandler(CenterMenuItem7_Click);

            centerMenuItem8.Name = StringLookup.StringTable.GetString(0x5C06);
            centerMenuItem8.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem8.Text = StringLookup.StringTable.GetString(0x5C22);
            centerMenuItem8.Click += new System.EventHandler(CenterMenuItem8_Click);

            centerMenuItem9.Name = StringLookup.StringTable.GetString(0x5C36);
            centerMenuItem9.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem9.Text = StringLookup.StringTable.GetString(0x5C50);
            centerMenuItem9.Click += new System.EventHandler(CenterMenuItem9_Click);

            centerMenuItem10.Name = StringLookup.StringTable.GetString(0x5C70);
            centerMenuItem10.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem10.Text = StringLookup.StringTable.GetString(0x5C8A);
            centerMenuItem10.Click += new System.EventHandler(CenterMenuItem10_Click);

            centerMenuItem11.Name = StringLookup.StringTable.GetString(0x5CAA);
            centerMenuItem11.Size = new System.Drawing.Size(0xFC, 0x16);
            centerMenuItem11.Text = StringLookup.StringTable.GetString(0x5CC4);
            centerMenuItem11.Click += new System.EventHandler(CenterMenuItem11_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(0x320, 0x212);
            Icon = ((System.Drawing.Icon)(resources.GetObject(
                StringLookup.StringTable.GetString(0x4FA)
            )));
            Name = StringLookup.StringTable.GetString(0x5CE8);
            Text = StringLookup.StringTable.GetString(0x106);
            Load += new System.EventHandler(OnFormLoad);
            Controls.SetChildIndex(NavPanle, 0);
            NavPanle.ResumeLayout(false);
            topLeftMenu.ResumeLayout(false);
            topMiddleMenu.ResumeLayout(false);
            centerMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            bool skipDispose;
            skipDispose = !disposing || components == null;
            if (!skipDispose)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
