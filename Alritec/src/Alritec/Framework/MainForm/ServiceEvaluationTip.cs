/*
 * Shows a small borderless, always-on-top reminder form in the bottom-right corner of the screen
 * and also reports stored service-evaluation records to a server. On load, the month of
 * TaxCardInstance.TaxClock picks the frame colour, blink speed and notice text, and a timer then
 * flashes the frame between that colour and light blue. Clicking the evaluation label opens
 * ServiceEvaluationMain on a background thread and closes the tip. isShown and sendToAqjr read
 * records through UpdateServerUtil, pass each one whose isShown value is not "0" to
 * SendEvaluation, and mark a record as shown only when the server answers with status "0".
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;
using Alritec.Framework.MainForm.Properties;
using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Https;
using Alritec.Framework.Plugin.Core.Util;


namespace Alritec.Framework.MainForm
{
    public class ServiceEvaluationTip : BaseForm
    {
        private AlritecLBL tipLabel;
        private AlritecLBL noticeLabel;
        private AlritecLBL noLabel;
        private AlritecLBL beginTestLabel;
        private System.Windows.Forms.Timer blinkTimer;
        private Label bottomBorderLabel;
        private Label leftBorderLabel;
        private Label rightBorderLabel;
        private AlritecLBL closeLabel;
        private AlritecLBL titleLabel;
        private AlritecPNL titlePanel;
        private IContainer components = null;
        /// <summary>
        /// Counts blink ticks: it starts at 0, then cycles 1, 2, 1, 2, so odd values show light
        /// blue and even values show the theme colour.
        /// </summary>
        private int blinkCount;
        /// <summary>
        /// Set in the constructor and replaced in Load according to the month within the quarter.
        /// </summary>
        private Color themeColor;
        private int blinkInterval;
        private ILog logger;
        /// <summary>
        /// Kept so a later OpenMainForm call on this tip reuses a live window instead of creating
        /// another.
        /// </summary>
        private ServiceEvaluationMain evaluationMain;
        private Font underlineFont;
        private Font regularFont;

        public ServiceEvaluationTip()
        {
            themeColor = Color.Green;
            blinkInterval = 5000;
            logger = LogUtil.GetLogger<ServiceEvaluationTip>();
            underlineFont = new Font("宋体", 11f, FontStyle.Underline, GraphicsUnit.Point, 3);
            regularFont = new Font("宋体", 11f, FontStyle.Regular, GraphicsUnit.Point, 3);

            // The defaults are assigned before InitializeComponent, so they hold until the Load
            // handler changes them.
            InitializeComponent();
        }
        private void BeginTestLabel_MouseEnter(object sender, EventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void BeginTestLabel_MouseLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
        }

        private void CloseLabel_Click(object sender, EventArgs e)
        {
            // ShowDialog blocks until the time-selection dialog closes, and only then does the tip
            // close itself.
            new ServiceSelectShownTime(this).ShowDialog();
            Close();
        }

        private void BeginTestLabel_Click(object sender, EventArgs e)
        {
            // The main window runs on its own low-priority background thread, so this click
            // handler returns and the tip can close right away.
            Thread thread = new Thread(new ThreadStart(OpenMainForm));
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.Lowest;
            thread.Start();
            Close();
        }
        public void OpenMainForm()
        {
            // If the window is hidden it is reopened modally. Activate runs only after ShowDialog
            // returns, or at once when the window is already visible.
            if (evaluationMain != null && !evaluationMain.IsDisposed)
            {
                if (!evaluationMain.Visible)
                {
                    evaluationMain.ShowDialog();
                }
                evaluationMain.Activate();
            }
            else
            {
                evaluationMain = new ServiceEvaluationMain();
                evaluationMain.ShowDialog();
            }
        }

        private void ServiceEvaluationTip_Load(object sender, EventArgs e)
        {
            // Month % 3 gives 1 for the first month of a quarter, 2 for the second and 0 for the
            // third. For example, month 5 gives 2, so the frame is Goldenrod and blinks every 2000
            // ms.
            if (TaxCardInstance.TaxClock.Month % 3 == 1)
            {
                themeColor = Color.LimeGreen;
                blinkInterval = 5000;
                noticeLabel.Text = "1.可在您方便的时间点击按钮\n\"满意度测评\",对单位服务质量\n提出意见建议";
            }
            else
            {
                if (TaxCardInstance.TaxClock.Month % 3 == 2)
                {
                    themeColor = Color.Goldenrod;
                    blinkInterval = 2000;
                    noticeLabel.Text = "1.请注意查看最后提醒时间\n  确保完成抽查\n2.可在您方便的时间点击按\n  钮\"满意度测评\",对单位\n  服务质量提出意见建议";
                }
                else
                {
                    if (TaxCardInstance.TaxClock.Month % 3 == 0)
                    {
                        themeColor = Color.Red;
                        blinkInterval = 1000;
                        noticeLabel.Text = "1.您的发票抽查完成率偏低\n2.请点击按钮\"开始抽查\",提\n  高抽查完成率";
                    }
                }
            }
            titlePanel.BackColor = (rightBorderLabel.BackColor = (leftBorderLabel.BackColor = (bottomBorderLabel.BackColor = themeColor)));
            // Puts the 250x164 form flush against the bottom-right corner of the primary screen's
            // working area, above the taskbar.
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - Width, Screen.PrimaryScreen.WorkingArea.Height - Height);
            blinkTimer.Interval = blinkInterval;
            blinkTimer.Start();
            // Plays a 1000 ms show animation on the form's window handle, using the flag value
            // given.
            AnimateWindow(Handle, 1000, 393224);
        }

        private void BlinkTimer_Tick(object sender, EventArgs e)
        {
            if (blinkCount % 2 == 0)
            {
                titlePanel.BackColor = (rightBorderLabel.BackColor = (leftBorderLabel.BackColor = (bottomBorderLabel.BackColor = themeColor)));
            }
            else
            {
                titlePanel.BackColor = (rightBorderLabel.BackColor = (leftBorderLabel.BackColor = (bottomBorderLabel.BackColor = Color.LightSkyBlue)));
            }
            // Maps 0 to 1, 1 to 2 and 2 to 1, so the count stays small no matter how long the
            // timer runs.
            blinkCount = blinkCount % 2 + 1;
        }

        public bool isShown()
        {
            bool result;
            try
            {
                // The period is the year followed by the quarter number. Month 8, for example,
                // gives (8-1)/3+1 = 3.
                string period = TaxCardInstance.TaxClock.Year.ToString() + ((TaxCardInstance.TaxClock.Month - 1) / 3 + 1).ToString("0");
                Dictionary<string, string> service = UpdateServerUtil.getService(period);
                if (service != null && service.Count > 0)
                {
                    // A missing "isShown" key throws, and the catch below then returns true.
                    if (!"0".Equals(service["isShown"]))
                    {
                        ServiceEvaluationTip.SendEvaluation(service);
                    }
                    // Returns false whenever this quarter already has a record, true when there is
                    // none, and true when the lookup fails.
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("查询测评服务器出错：" + ex.Message);
                result = true;
            }
            return result;
        }

        private static void SendEvaluation(Dictionary<string, string> Dic)
        {
            string sEXml = ToolUtil.getSEXml(Dic["invoice"], Dic["taxpayName"], int.Parse(Dic["type"]), Dic["shown_time"], Dic["isShown"], Dic["msg_id"], Dic["create_time"]);
            string value = string.Empty;
            // A non-zero send result, or a reply that cannot be parsed, becomes status "3"
            // carrying the raw reply, so the record is left unchanged.
            string[] array = (HttpsSender.SendMsg(PropertyUtil.GetValue("ServiceEvaluationCheckUrl", "http://127.0.0.1/yhpj/getyzm.do?isNew=renew"), sEXml, out value) != 0) ? new string[]
			{
				"3",
				value
			} : ToolUtil.analasysInfoFromServer(value);
            if (array == null)
            {
                array = new string[]
				{
					"3",
					value
				};
            }
            if ("0".Equals(array[0]))
            {
                if (string.IsNullOrWhiteSpace(array[1]))
                {
                    // A blank server message is replaced with a default text before it is stored.
                    array[1] = "已展示";
                }
                // Marks the record with state 1 together with the server's message.
                UpdateServerUtil.updateService(Dic["id"], 1, array[1]);
            }
        }

        public void sendToAqjr()
        {
            List<Dictionary<string, string>> serviceList = new List<Dictionary<string, string>>();
            // Records are read with argument 0, and any entry that is null or empty is skipped.
            // Exceptions from SendEvaluation are not caught here.
            serviceList = UpdateServerUtil.getServiceList(0);
            if (serviceList != null && serviceList.Count >= 1)
            {
                foreach (Dictionary<string, string> current in serviceList)
                {
                    if (current != null && current.Count > 0 && !"0".Equals(current["isShown"]))
                    {
                        ServiceEvaluationTip.SendEvaluation(current);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// titlePanel is added last, so it docks first and spans the full width. The side borders
        /// then fill the space below it, and the bottom border fits between them, from x 7 to 240.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ServiceEvaluationTip));
            titlePanel = new AlritecPNL();
            titleLabel = new AlritecLBL();
            closeLabel = new AlritecLBL();
            rightBorderLabel = new Label();
            leftBorderLabel = new Label();
            bottomBorderLabel = new Label();
            beginTestLabel = new AlritecLBL();
            blinkTimer = new System.Windows.Forms.Timer(components);
            noLabel = new AlritecLBL();
            noticeLabel = new AlritecLBL();
            tipLabel = new AlritecLBL();
            titlePanel.SuspendLayout();
            SuspendLayout();
            titlePanel.BackColor = Color.LightSkyBlue;
            titlePanel.Controls.Add(titleLabel);
            titlePanel.Controls.Add(closeLabel);
            titlePanel.Dock = DockStyle.Top;
            titlePanel.Location = new Point(0, 0);
            titlePanel.Name = "AlritecPNL1";
            titlePanel.Size = new Size(250, 29);
            titlePanel.TabIndex = 2;
            titleLabel.AutoSize = true;
            titleLabel.Font = new Font("微软雅黑", 12.75f, FontStyle.Regular, GraphicsUnit.Point, 134);
            titleLabel.Image = (Image)resources.GetObject("alritecLBL1.Image");
            titleLabel.ImageAlign = ContentAlignment.MiddleLeft;
            titleLabel.Location = new Point(3, 4);
            titleLabel.Name = "electron_LBL";
            titleLabel.Size = new Size(170, 17);
            titleLabel.TabIndex = 1;
            titleLabel.Text = "用户满意度测评提醒";
            titleLabel.TextAlign = ContentAlignment.MiddleRight;
            closeLabel.AutoSize = true;
            closeLabel.Font = new Font("微软雅黑", 15.75f , FontStyle.Bold, GraphicsUnit.Point, 134);
            closeLabel.Image = Resources.CloseImage;
            closeLabel.Location = new Point(218, 4);
            closeLabel.Name = "closeFormImg_LBL";
            closeLabel.Size = new Size(22, 21);
            closeLabel.TabIndex = 0;
            closeLabel.Text = "x";
            closeLabel.Click += CloseLabel_Click;
            rightBorderLabel.BackColor = Color.LightSkyBlue;
            rightBorderLabel.Dock = DockStyle.Right;
            rightBorderLabel.Location = new Point(240, 29);
            rightBorderLabel.Name = "label2";
            rightBorderLabel.Size = new Size(10, 135);
            rightBorderLabel.TabIndex = 7;
            leftBorderLabel.BackColor = Color.LightSkyBlue;
            leftBorderLabel.Dock = DockStyle.Left;
            leftBorderLabel.Location = new Point(0, 29);
            leftBorderLabel.Name = "label3";
            leftBorderLabel.Size = new Size(7, 135);
            leftBorderLabel.TabIndex = 8;
            bottomBorderLabel.BackColor = Color.LightSkyBlue;
            bottomBorderLabel.Dock = DockStyle.Bottom;
            bottomBorderLabel.Location = new Point(7, 154);
            bottomBorderLabel.Name = "label1";
            bottomBorderLabel.Size = new Size(233, 10);
            bottomBorderLabel.TabIndex = 9;
            beginTestLabel.AutoSize = true;
            beginTestLabel.Font = new Font("宋体", 11.0f, FontStyle.Regular, GraphicsUnit.Point, 3);
            beginTestLabel.ForeColor = Color.Blue;
            beginTestLabel.Location = new Point(102, 126);
            beginTestLabel.Margin = new Padding(0);
            beginTestLabel.Name = "Lbl_BeginTest";
            beginTestLabel.Size = new Size(83, 20);
            beginTestLabel.TabIndex = 11;
            beginTestLabel.Text = "满意度测评";
            beginTestLabel.Click += BeginTestLabel_Click;
            beginTestLabel.MouseEnter += BeginTestLabel_MouseEnter;
            beginTestLabel.MouseLeave += BeginTestLabel_MouseLeave;
            blinkTimer.Tick += BlinkTimer_Tick;
            noLabel.AutoSize = true;
            noLabel.Font = new Font("宋体", 11f, FontStyle.Regular, GraphicsUnit.Point, 3);
            noLabel.ForeColor = SystemColors.ControlText;
            noLabel.Location = new Point(18, 126);
            noLabel.Margin = new Padding(0);
            noLabel.Name = "Lbl_No";
            noLabel.Size = new Size(84, 20);
            noLabel.TabIndex = 12;
            noLabel.Text = "暂不处理";
            noticeLabel.AutoSize = true;
            noticeLabel.Font = new Font("宋体", 11f, FontStyle.Regular, GraphicsUnit.Point, 3);
            noticeLabel.ForeColor = SystemColors.ControlText;
            noticeLabel.Location = new Point(18, 42);
            noticeLabel.Margin = new Padding(0);
            noticeLabel.Name = "Lbl_Notice";
            noticeLabel.Size = new Size(212, 80);
            noticeLabel.TabIndex = 10;
            noticeLabel.Text = "1.可在您方便的时间点击按钮\n\"满意度测评\",对单位服务质量\n提出意见建议";
            tipLabel.AutoSize = true;
            tipLabel.Font = new Font("宋体", 11f, FontStyle.Bold);
            tipLabel.Location = new Point(18, 43);
            tipLabel.Name = "Lbl_Tip";
            tipLabel.Size = new Size(73, 19);
            tipLabel.TabIndex = 14;
            tipLabel.Text = "温馨提示";
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(250, 164);
            ControlBox = false;
            Controls.Add(tipLabel);
            Controls.Add(noticeLabel);
            Controls.Add(noLabel);
            Controls.Add(beginTestLabel);
            Controls.Add(bottomBorderLabel);
            Controls.Add(leftBorderLabel);
            Controls.Add(rightBorderLabel);
            Controls.Add(titlePanel);
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ServiceEvaluationTip";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.Manual;
            Text = "测评提醒";
            TopMost = true;
            Load += ServiceEvaluationTip_Load;
            titlePanel.ResumeLayout(false);
            titlePanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        /// <summary>
        /// Binds to the user32 AnimateWindow function, which the Load handler calls.
        /// </summary>
        [DllImport("user32", EntryPoint = "AnimateWindow")]
        public static extern bool AnimateWindow(IntPtr hWnd, int time, int flags);

    }
}
