/*
 * Runs the main MDI window that holds the status strip, the background invoice workers and the
 * shutdown sequence. On load it sets the title, hooks menu and toolbar status events, checks
 * registration files and starts a low-priority thread that scrolls notices from a local SQLite
 * table across the status strip. On first show it fills the status strip from the tax card, then
 * starts two BackgroundWorkers and several delayed popup threads: one worker polls invoice uploads
 * and the other runs a periodic incremental sync. Each worker sets uploadStopped or syncStopped
 * when it leaves its loop. setFPUpDownThread and FormClosing call CancelAsync and then poll those
 * flags before the final upload, the exit handlers, the cache cleanup and the card close. Static
 * members let other code close, reset or refresh the window, or request an upload, through
 * mainControl, and device window messages trigger tax-card checks.
 */
using Alritec.Framework.MainForm.Wsbg;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Menu;
using Alritec.Framework.Plugin.Core.MessageDlg;
using Alritec.Framework.Plugin.Core.Toolbar;
using Alritec.Framework.Plugin.Core.Util;
using Alritec.Framework.Startup.Login;
using Alritec.Framework.MainForm.UpDown;
using Alritec.Framework.Dao;
using Alritec.FTaxBase;
using App.Logging;
using App.Dialogs;
using TaxDeviceConfig;
using DeviceNotification;


namespace Alritec.Framework.MainForm
{    
	/// <summary>
	/// Static helpers reach the live instance only through mainControl, so they act on whatever
	/// form or child control was stored there.
	/// </summary>
	public class FormMain : DockForm
	{
		public static int num = 0;
        private int reservedValue1;
        private int reservedValue2;
        /// <summary>
        /// Copied once in the constructor from RuntimeSettings.PollIntervalSeconds. The sync loop
        /// waits this many seconds between runs, and later changes to the setting do not reach the
        /// running worker.
        /// </summary>
        private int queryIntervalSeconds;
		/// <summary>
		/// Set to true by UploadWorker_DoWork on every exit path (cancel, exception or the ISTDQY
		/// early return). setFPUpDownThread and FormClosing spin until it is true.
		/// </summary>
		private bool uploadStopped = false;
		/// <summary>
		/// The sync worker's counterpart to uploadStopped. It is only awaited when not in offline
		/// mode, because only then is syncWorker cancelled.
		/// </summary>
		private bool syncStopped = false;
        /// <summary>
        /// Field-initialized here, but FormMain_Shown replaces this instance and xmlUploader before
        /// either worker starts, so the workers use the Shown-time objects.
        /// </summary>
        private InvoiceUpload.InvoiceUploader invoiceUploader = new InvoiceUpload.InvoiceUploader();
        private XmlUpload.XmlUploader xmlUploader = new XmlUpload.XmlUploader();
        private UpDown.ServerUP serverUp = new UpDown.ServerUP();
        private TaxReportTips taxReportTips;
        /// <summary>
        /// Set at the start of FormClosing so that RefreashStatus stops touching the status strip
        /// while shutdown runs.
        /// </summary>
        private static bool isClosing = false;
        /// <summary>
        /// Either this form itself or a child control whose direct Parent is the form. CloseForm
        /// and ResetForm cast by that rule, and RefreashStatus acts only when it is the FormMain
        /// itself.
        /// </summary>
        public static Control mainControl;
        /// <summary>
        /// An upload request flag shared between CallUpload and the upload worker. While it is
        /// true, the worker skips all of its waiting branches on the next pass, and it clears the
        /// flag after uploading.
        /// </summary>
        public static bool bContinuUpload = false;
        /// <summary>
        /// Set by ResetForm before it closes the form, so that FormClosed skips Environment.Exit
        /// and the newly launched process is not the only one left. FormClosed clears it again.
        /// </summary>
        private static bool isResetting = false;
        public static string SSFLBF_BBH = "";
        public static string SSFLBF_QYSJ = "";
        public static string KPRJ_BBH = "";
        public static string KPRJ_QYSJ = "";
        public static bool IsShowWebForm = false;
        public static string upServerTime = string.Empty;
        public static DateTime startGetUpSerTime = new DateTime(1700, 1, 1);

        /// <summary>
        /// Native cdecl export. As GetEncptyData uses it, outputLength carries the buffer capacity
        /// in and is then read as the number of bytes written to output.
        /// </summary>
        [DllImport("encapi.dll", EntryPoint = "EncryptData", CallingConvention = CallingConvention.Cdecl)]
        public static extern int EncryptData(byte[] input, uint inputLength, byte[] output, ref uint outputLength);

        #region 成员变量和委托事件等声明
        /// <summary>
        /// Set during FormClosing. ScrollNotice checks it on every tick and SetThreadStatusText on
        /// every call, so the notice thread stops marshalling onto a closing strip.
        /// </summary>
        private bool stopStatusUpdates;
        /// <summary>
        /// Built up by LoadNotices as a numbered list of notice texts, then passed whole to
        /// ScrollNotice.
        /// </summary>
        private string noticeText = "";
        /// <summary>
        /// Kept after LoadNotices so that a click on the notice label can hand the same rows to the
        /// PubNotice dialog.
        /// </summary>
        private DataTable noticeTable;

        /// <summary>
        /// Created lazily on the evaluation thread and recreated only when it is null or disposed,
        /// so a live instance is never shown twice.
        /// </summary>
        protected ServiceEvaluationTip set = null;

        /// <summary>
        /// Created once on the popup thread and reused on later calls.
        /// </summary>
        private QDLinesTips qdLinesTips = null;   //清单强推弹框

        /// <summary>
        /// Delegate types for the static lifecycle events: FormMain_Load raises
        /// ExecuteAfterLoadEvent, FormMain_Shown raises ExecuteAfterShowEvent and FormClosing
        /// raises ExecuteBeforeExitEvent before clearing resources.
        /// </summary>
        public delegate void ExecuteAfterLoadDelegate();
        public delegate void ExecuteBeforeExitDelegate();
        public delegate void ExecuteAfterShowDelegate();
        public delegate void UpdateUserNameDelegate(string yhmc);
        #region 事件定义
        /// <summary>
        /// 加载完后执行的事件
        /// </summary>
        public static event ExecuteAfterLoadDelegate ExecuteAfterLoadEvent;
        /// <summary>
        /// 加载界面Shown,即执行该事件
        /// </summary>
        public static event ExecuteAfterShowDelegate ExecuteAfterShowEvent;
        /// <summary>
        /// 退出应用程序前执行的事件
        /// </summary>
        public static event ExecuteBeforeExitDelegate ExecuteBeforeExitEvent;
        /// <summary>
        /// 更新用户事件
        /// </summary>
        public static event UpdateUserNameDelegate UpdateUserNameEvent;
        #endregion
        #region UI控件
        /// <summary>
        /// Assigned only by StartTestAssistant when IsShowWebForm is set. The two show handlers
        /// check it for null and disposal first.
        /// </summary>
        private WebBrowerQA webBrowserQA;

        /// <summary>
        /// The designer component container, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel terminalLabel;
        private System.Windows.Forms.ToolStripStatusLabel taxBureauLabel;
        private System.Windows.Forms.ToolStripStatusLabel taxPeriodLabel;
        private System.Windows.Forms.ToolStripStatusLabel staffStateLabel;
        private System.Windows.Forms.ToolStripStatusLabel dateTimeLabel;
        private System.Windows.Forms.ToolStripStatusLabel operatorLabel;
        private System.Windows.Forms.ToolStripStatusLabel threadStateLabel;
        private System.Windows.Forms.ToolStripStatusLabel paperLabel;
        /// <summary>
        /// InitializeComponent enables cancellation on both workers. Without that, the CancelAsync
        /// calls in setFPUpDownThread and FormClosing would throw instead of setting
        /// CancellationPending.
        /// </summary>
        private System.ComponentModel.BackgroundWorker uploadWorker;
        private System.ComponentModel.BackgroundWorker syncWorker;
        private System.Windows.Forms.ToolStripStatusLabel noticeLabel;
        private System.Windows.Forms.ToolStripStatusLabel maxVersionLabel;
        #endregion
        #endregion

        /// <summary>
        /// InitializeComponent must run first, because the worker fields it creates are null until
        /// then and the event subscriptions below would fail.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            queryIntervalSeconds = RuntimeSettings.PollIntervalSeconds;
            // Worker handlers are attached here rather than in InitializeComponent; the
            // RunWorkerCompleted handlers have empty bodies.
            uploadWorker.DoWork += new DoWorkEventHandler(UploadWorker_DoWork);
            uploadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UploadWorker_RunWorkerCompleted);
            syncWorker.DoWork += new DoWorkEventHandler(SyncWorker_DoWork);
            syncWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SyncWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// An EventHandler-shaped wrapper so that the static RefreashStatus can be subscribed to
        /// ordinary events.
        /// </summary>
        private void RefreshStatusHandler(object sender, EventArgs e)
        {
            RefreashStatus();
        }

        #region 接口方法
        /// <summary>
        /// 关闭窗体
        /// </summary>
        public static void CloseForm()
        {
            // Closing the form raises FormClosing, which runs the whole shutdown sequence. Any
            // exception, including one from a null mainControl or a parent that is not a Form, is
            // swallowed.
            Form form;
            try
            {
                if (mainControl is Form)
                {
                    form = (Form)mainControl;
                    form.Close();
                }
                else
                {
                    form = (Form)mainControl.Parent;
                    form.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 上传
        /// </summary>
        public static void CallUpload()
        {
            // Only raises bContinuUpload; the upload worker performs the actual upload on its next
            // pass, within about one second of its sleep loop.
            FileLogger.LogMessage("CallUpload 当前发票上传状态标识:");
            // A flag that is still true means an earlier request has not yet been picked up by the
            // worker, so a second request would add nothing.
            if (bContinuUpload)
            {
                FileLogger.LogMessage("CallUpload 存在正在上传行为，本次上传不执行");
                return;
            }
            try
            {
                bContinuUpload = true;
            }
            catch (Exception ex)
            {
                FileLogger.LogSafe("CallUpload 当前发票上传执行失败:"+ex.ToString());
            }
            FileLogger.LogMessage("CallUpload 当前发票上传成功。");
        }

        /// <summary>
        /// 重置窗体
        /// </summary>
        public static void ResetForm()
        {
            // isResetting is set before Close so that FormClosed does not terminate the process.
            // The normal FormClosing shutdown still runs, and then a fresh executable is started.
            try
            {
                isResetting = true;
                Form form;
                if (mainControl is Form)
                {
                    form = (Form)mainControl;
                    form.Close();
                }
                else
                {
                    form = (Form)mainControl.Parent;
                    form.Close();
                }

                // The executable path is built from the InstallPath property; for example, an
                // InstallPath of C:\App gives C:\App\bin\Main.exe.
                string exePath = Path.Combine(PropertyUtil.GetValue("InstallPath", ""), "bin\\Main.exe");
                // A failure to launch the process is ignored, and the current form is already
                // closing at this point.
                try
                {
                    Process proc = new Process();
                    ProcessStartInfo start = new ProcessStartInfo(exePath);
                    proc.StartInfo = start;
                    proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                    proc.Start();
                }
                catch(Exception)
                {
                    
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 刷新状态栏
        /// </summary>
        public static void RefreashStatus()
        {
            // Returns early once FormClosing has started, so no tax-card reads are made on a
            // window that is shutting down.
            if (isClosing)
            {
                FileLogger.LogMessage("窗体正在关闭，不刷新状态栏信息");
                return;
            }
            FileLogger.LogMessage("刷新状态栏信息");
            // The as-cast yields null when mainControl is a child control rather than the form,
            // and in that case nothing is refreshed.
            FormMain formMain = mainControl as FormMain;
            if (formMain != null)
            {
                formMain.ShowTaxpayerStatus();
                FileLogger.LogMessage("刷新状态栏信息成功");
            }
        }
         #endregion

        #region 私有方法 
        /// <summary>
        /// 设置上传、下载线程状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static bool setFPUpDownThread(bool param)
        {
            // With true, both workers are started and the method returns false if either is
            // already running, since RunWorkerAsync throws then. With false, the workers are
            // cancelled and the calling thread blocks until the stop flags are set.
            FormMain formMain = mainControl as FormMain;
            //启动线程
            if (param)
            {
                try
                {
                    formMain.uploadWorker.RunWorkerAsync();
                    formMain.syncWorker.RunWorkerAsync();
                    return true;
                }
                catch (Exception ex)
                {
                    FileLogger.LogMessage("FormMain.uploadWorker.RunWorkerAsync()  " + ex.Message);
                    return false;
                }
            }
            else//停止线程
            {
                try
                {
                    formMain.uploadWorker.CancelAsync();
                    // In offline mode only the upload worker is cancelled, and the wait below
                    // checks uploadStopped alone.
                    if (!RuntimeSettings.IsOfflineMode)//非离线模式时同时停止增量更新线程
                    {
                        formMain.syncWorker.CancelAsync();
                    }
 
                    // Polls once per second. Each worker notices CancellationPending only after
                    // its current sleep or upload finishes, so the wait can last as long as one
                    // upload or sync run.
                    while (true)
                    {
                        if (RuntimeSettings.IsOfflineMode)//离线模式时只判断上传终止标识
                        {
                            if (formMain.uploadStopped)
                            {
                                break;
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                        else//否则判断上传和增量更新终止标识
                        {
                            if (formMain.uploadStopped && formMain.syncStopped)
                            {
                                break;
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                    }
                    return true;
                }
                catch (Exception e)
                {
                    FileLogger.LogMessage("FormMain.uploadWorker.CancelAsync()  " + e.Message);
                    return false;
                }
            }
        }
        /// <summary>
        /// 更新statusStrip中label的text
        /// </summary>
        /// <param name="value">text</param>
        private void SetThreadStatusText(string value)
        {
            // Once closing has begun, status text updates are dropped so that no call is
            // marshalled onto a disposing strip.
            if (stopStatusUpdates)
            {
                return;
            }
            // The label is changed through statusStrip1.Invoke so that the write happens on the UI
            // thread. An empty text also removes the label's right border separator.
            if (statusStrip1.InvokeRequired)
            {
                statusStrip1.Invoke(new EventHandler(delegate
                {
                    threadStateLabel.Text = value;
                    if ((threadStateLabel.Text.Length) == 0)
                    {
                        threadStateLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.None;
                    }
                    else
                    {
                        threadStateLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
                    }
                }));
            }
        }
        /// <summary>
        /// 空操作
        /// </summary>
        /// <param name="message"></param>
        private void OnSetStatusText(string message)
        {
        }

        /// <summary>
        /// 状态栏显示公共信息
        /// </summary>
        private void ScrollNotice(string messageNew)
        {
            // Runs on the notice thread and does not return until stopStatusUpdates is set, moving
            // a 70-character window along the message every 500 ms.
            if (stopStatusUpdates)
            {
                return;
            }
            if (messageNew == null || "" == messageNew.Trim())
            {
                return;
            }
            EventHandler handler = null;
            StringBuilder msgValue = new StringBuilder();
            // Seventy leading spaces make the message enter from the right edge of the window
            // instead of starting fully visible.
            for (int i = 0; i < 70; i++)
            {
                msgValue.Append(" ");
            }
            string msgRepeat = msgValue.ToString() + messageNew;
            string txt = "";
            int offectIndex = 0;
            int wordNum = 70;
            while (true)
            {
                if (stopStatusUpdates)
                {
                    break;
                }
                // Near the end of the string, the remaining characters are padded to 70. For
                // example, with a total length of 100 and an offset of 40, Substring(40) gives 60
                // characters, which are padded to 70.
                if (msgRepeat.Length <= (offectIndex + wordNum))
                {
                    txt = msgRepeat.Substring(offectIndex);
                    txt = txt.PadRight(wordNum, ' ');
                }
                else
                {
                    txt = msgRepeat.Substring(offectIndex, wordNum);
                }
                // Three extra spaces keep the scrolling text clear of the label's left edge.
                txt = "   " + txt;
                if (statusStrip1.InvokeRequired)
                {
                    statusStrip1.Invoke(handler = delegate
                    {
                        noticeLabel.Text = txt;
                        if ((noticeLabel.Text.Length) == 0)
                        {
                            noticeLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.None;
                        }
                        else
                        {
                            noticeLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
                        }
                    });
                }
                // Advances one character per tick and wraps to 0 at the end. For a 100-character
                // msgRepeat, one full cycle takes 100 ticks, which is about 50 seconds.
                offectIndex = offectIndex + 1;
                if (offectIndex >= msgRepeat.Length)
                {
                    offectIndex = 0;
                }
                System.Threading.Thread.Sleep(500);
            }
        }
        /// <summary>
        /// 获取有效期内的公告信息，显示在状态栏
        /// </summary>
        private void LoadNotices()
        {
            try
            {
                // Selects notices whose kssj to jssj range contains today, or whose dqrq is empty.
                // The yyyy-MM-dd strings compare correctly as text because that format sorts the
                // same way as the dates.
                String sql = " SELECT *"
                                + " FROM rz_fwy_gg_org "
                                + " WHERE ((kssj  <= '" + DateTime.Now.ToString("yyyy-MM-dd") + "' and jssj >= '"
                                + DateTime.Now.ToString("yyyy-MM-dd") + "')" + " OR dqrq  ='')";
                IBaseDAO alritecDao = BaseDAOFactory.GetBaseDAOSQLite();
                noticeTable = alritecDao.querySQLDataTable(sql);
                // With no rows, or a failed query that yields null, the notice label is removed
                // from the strip entirely.
                if (noticeTable != null && noticeTable.Rows.Count >= 1)
                {
                    int i = 1;
                    foreach (DataRow row in noticeTable.Rows)
                    {        
                        // Each row adds an entry such as "1、text。  ", numbered from 1 in row
                        // order.
                        noticeText += i + "、" + row["ggxx"].ToString() + "。  ";
                        i++;
                    }

                    if ((noticeText.Trim() == ""))
                    {
                        statusStrip1.Items.Remove(noticeLabel);
                    }
                    else
                    {
                        // ScrollNotice loops on this same background thread until closing, so this
                        // call does not return during normal running.
                        ScrollNotice(noticeText);
                    }                       
                }
                else
                {
                    statusStrip1.Items.Remove(noticeLabel);
                }
            }
            catch (Exception ex1)
            {
                FileLogger.LogSafe(ex1.ToString());
            }
        }
        /// <summary>
        /// 启动线程加载公告信息
        /// </summary>
        private void StartNoticeThread()
        {
            // Lowest priority and a background thread: the marquee does not compete with the UI,
            // and it does not keep the process alive at exit.
            Thread thread = new Thread(new ThreadStart(LoadNotices));
            thread.Priority = ThreadPriority.Lowest;
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            // Non-AIS builds show the product name with the inner version. AIS builds append the
            // IMAJOR000000 property instead.
            if (TaxCardFactory.CreateTaxCard().SoftVersion != UserType.SOFTSTYLE_AIS)
            {
                Text = Alritec.Framework.Plugin.Core.Util.ProductName.productName + Alritec.Framework.Plugin.Core.Util.ProductName.innerVersionShow;
            }
            else
            {
                Text = Alritec.Framework.Plugin.Core.Util.ProductName.productName + PropertyUtil.GetValue("IMAJOR000000", "");
            }
            
            //加载之前触发的事件
            if (ExecuteAfterLoadEvent != null)
            {
                // Subscribers run before the status-text hooks and the registration check below.
                ExecuteAfterLoadEvent();
            }

            // The shared handler has an empty body, so status text raised by menu and toolbar
            // items is accepted and dropped.
            MenuCommand.SetStatusTextEvent += OnSetStatusText;
            MenuLabel.SetStatusTextEvent += OnSetStatusText;
            MenuCheckBox.SetStatusTextEvent += OnSetStatusText;
            ToolBarCommand.SetStatusTextEvent += OnSetStatusText;
            ToolBarLabel.SetStatusTextEvent += OnSetStatusText;

            // The registration-file window is shown only when Init found at least one registration
            // file.
            CheckRegFileOutDate chkRegFileOutDate = new CheckRegFileOutDate();
            chkRegFileOutDate.Init();
            if (chkRegFileOutDate.iTotalRegFiles > 0)
            {
                chkRegFileOutDate.Show();
            }
            StartNoticeThread();
        }

        /// <summary>
        /// Order matters: subscribers run first, then the status strip is filled, then fresh
        /// uploaders are created and the up/down state is initialized, and only after that do the
        /// workers start.
        /// </summary>
        private void FormMain_Shown(object sender, EventArgs e)
        {
            if (ExecuteAfterShowEvent != null)
            {
                ExecuteAfterShowEvent();
            }
            ShowTaxpayerStatus();
            invoiceUploader = new InvoiceUpload.InvoiceUploader();
            xmlUploader = new XmlUpload.XmlUploader();
            new UpDown.fpUpDownInit().init();

            #region 启动线程
            try
            {
                // For ISTDQY cards no worker or tip thread starts except the list-tips thread. The
                // workers' own ISTDQY checks mark them stopped if they are started elsewhere.
                if (!TaxCardInstance.QYLX.ISTDQY)
                {
                    uploadWorker.RunWorkerAsync();
                    syncWorker.RunWorkerAsync();

                    // AIS builds skip both the tax-report tips and the evaluation popup.
                    if (!string.Equals(TaxCardInstance.SoftVersion, UserType.SOFTSTYLE_AIS))
                    {
                        StartTaxReportTipsThread();
                        // Substring(8, 2) takes the 9th and 10th characters of a 15-character tax
                        // code. When they match NSRZTDM_LJJTNSR, ignoring case, the evaluation
                        // popup is not started.
                        if (!(TaxCardInstance.TaxCode.Length == 15 && TaxCardInstance.TaxCode.Substring(8, 2).ToUpper().Equals(UserType.NSRZTDM_LJJTNSR) || TaxCardInstance.QYLX.ISTDQY))
                        {
                            StartEvaluationThread();
                        }
                    }
                }
                // Any exception while starting threads is swallowed, including the one
                // RunWorkerAsync throws for a worker that is already busy.
                StartQDLinesTipsThread();//清单提示框
            }
            catch (Exception)
            {
            }
            #endregion
        }

        /// <summary>
        /// 测试小助手接入
        /// </summary>
        private void StartTestAssistant()
        {
            // The browser form is created on the calling UI thread, so that the later Invoke calls
            // from the check thread show it on the thread that owns it.
            if (IsShowWebForm)
            {
                webBrowserQA = new WebBrowerQA();
                Thread thread = new Thread(CheckTestAssistant);
                thread.IsBackground = true;
                thread.Priority = ThreadPriority.Lowest;
                thread.Start();
            }
        }
        /// <summary>
        /// 测试小助手接入
        /// </summary>
        private void CheckTestAssistant()
        {
            // A two-second delay lets the main window finish showing before the card clock is
            // read.
            Thread.Sleep(2000);
            try
            {
                DateTime cardClock = TaxCardInstance.GetCardClock();

                string year = cardClock.Year.ToString();

                // Maps months 1–12 to quarters 01–04; for example, August gives (8 - 1) / 3 + 1 =
                // 3, formatted as "03".
                string quarter = ((((cardClock.Month - 1) / 3) + 1).ToString("00"));

                // The period is the four-digit year followed by the two-digit quarter, parsed as
                // an integer for the local check.
                string period = year + quarter;
                // A local result of 1 shows the assistant directly. Any other result falls back to
                // asking the update server.
                if (Alritec.Framework.Plugin.Core.Util.UpdateServerUtil.getServiceByMaxTime(int.Parse(period)) == 1)
                {
                    // Invoke runs the show handler on the UI thread because this method runs on a
                    // background thread.
                    this.Invoke(new EventHandler(ShowTestAssistant));
                }
                else
                {
                    // Trailing slashes are trimmed before the path is appended, so a base URL
                    // ending in "/" does not produce a double slash.
                    string url = Alritec.Framework.Plugin.Core.Util.UpdateServerUtil.autoUpdateUrl;
                    url = url.TrimEnd('/');
                    url += "/autoupdated/upgrade/getServices";
                    string requestXml = Alritec.Framework.Plugin.Core.Util.ToolUtil.getDIYServiceXml(TaxCardInstance.TaxCode, TaxCardInstance.GetInvControlNum(),year+quarter);
                    // The request XML carries the tax code, the invoice control number and the
                    // period, and it is encrypted before posting.
                    byte[] array = Alritec.Framework.Plugin.Core.Util.UpdateServerUtil.getEncrptByteData(requestXml);
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
                    httpWebRequest.Method = "POST";

                    // A five-second timeout; a timeout or any other failure falls into the empty
                    // catch and the assistant is not shown.
                    httpWebRequest.Timeout = 5000;
                    httpWebRequest.ContentType = "text/plain; charset=UTF-8";
                    httpWebRequest.ContentLength = array.Length;

                    Stream stream = httpWebRequest.GetRequestStream();
                    stream.Write(array, 0, array.Length);
                    stream.Flush();
                    stream.Close();
                    HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
                    string text = streamReader.ReadToEnd();
                    streamReader.Close();
                    httpWebResponse.Close();
                    if (httpWebRequest != null)
                    {
                        httpWebRequest.Abort();
                    }
                    // Only this exact response text shows the assistant; any other reply is
                    // ignored.
                    if ("2132".Equals(text))
                    {
                       this.Invoke(new EventHandler(ShowTestAssistantFromServer));
                    }
                }
            }
            catch
            {
                
            }
        }

        #endregion
        #region 显示纳税人状态信息
        /// <summary>
        /// 显示纳税人状态信息
        /// </summary>
        private void ShowTaxpayerStatus()
        {
            // Region codes longer than two characters keep their tail. The first two characters
            // become "00" when ValidateRegion rejects them, so a rejected prefix followed by "01"
            // displays as "0001".
            string address = TaxCardInstance.RegionCode;
            if ((address != null) && (address.Length > 2))
            {
                string pre = address.Substring(0, 2);
                if (ProgramAssemblies.ValidateAssemblies.ValidateRegion(pre) == false)
                {
                    pre = "00";
                }
                address = pre + address.Substring(2);
            }

            // AIS builds show the card's Reserve value after the tax code; other builds show the
            // machine number.
            if (string.Equals(TaxCardInstance.SoftVersion, UserType.SOFTSTYLE_AIS))
            {
                terminalLabel.Text = address + " [" + TaxCardInstance.TaxCode + "] " + TaxCardInstance.Reserve;
            }
            else
            {
                terminalLabel.Text = address + " [" + TaxCardInstance.TaxCode + "] " + TaxCardInstance.Machine.ToString();
            }

            //所属税局  
            taxBureauLabel.Text = TaxCardInstance.Corporation;
            taxPeriodLabel.Text = TaxCardInstance.SysMonth.ToString();
           // 抄报税期 takes precedence over 纳税申报期: the lock check runs after the report check and
           // overwrites it.
           string str_Alert = "";

                if ((TaxCardInstance.QYLX.ISPTFP || TaxCardInstance.QYLX.ISZYFP) && TaxCardInstance.StateInfo.IsRepReached == 1)
                {

                    str_Alert = "纳税申报期";

                }

                if ((TaxCardInstance.QYLX.ISPTFP || TaxCardInstance.QYLX.ISZYFP) && TaxCardInstance.StateInfo.IsLockReached == 1)
                {

                    str_Alert = "抄报税期";
                }
            
            
            // For these enterprise kinds, the per-invoice-type flags of the listed types can raise
            // the alert.
            if ((TaxCardInstance.QYLX.ISHY || TaxCardInstance.QYLX.ISJDC || (TaxCardInstance.QYLX.ISPTFPDZ || TaxCardInstance.QYLX.ISPTFPJSP)))
            {
                for (int j = 0; j < TaxCardInstance.StateInfo.InvTypeInfo.Count; j++)
                {
                    if (TaxCardInstance.StateInfo.InvTypeInfo[j].InvType == 11 || TaxCardInstance.StateInfo.InvTypeInfo[j].InvType == 12 || TaxCardInstance.StateInfo.InvTypeInfo[j].InvType == 41 || TaxCardInstance.StateInfo.InvTypeInfo[j].InvType == 51)
                    {
                        // A report flag never downgrades an existing 抄报税期. For example, if one
                        // type has IsLockTime 1 and a later type has IsRepTime 1, the label stays
                        // 抄报税期.
                        if ((TaxCardInstance.StateInfo.InvTypeInfo[j].IsRepTime == 1) && (str_Alert != "抄报税期"))
                        {
                            str_Alert = "纳税申报期";
                        }

                        if (TaxCardInstance.StateInfo.InvTypeInfo[j].IsLockTime == 1)
                        {
                            str_Alert = "抄报税期";
                        }

                    }
                }
                
            }
            staffStateLabel.Text = str_Alert;

            // If the card clock cannot be read, the date label keeps its previous text.
            try
            {
                dateTimeLabel.Text = TaxCardInstance.GetCardClock().ToShortDateString();
            }
            catch (Exception)
            {

            }

            operatorLabel.Text = UserInfo.Yhmc;            
            //取出本地商品分类编码表的最新版本号
            UpDown.SPFLService service = new UpDown.SPFLService();
            String maxVersion = service.GetMaxBMBBBH();

            maxVersionLabel.Text = maxVersion;
        }
        #endregion
        #region 判断网络连接是否正常

        /// <summary>
        /// Makes up to four rounds. Each round tries five hosts in turn with a one-second timeout,
        /// and the first successful reply returns true. In the worst case that is 20 failed pings,
        /// about 20 seconds. Any exception makes the result false.
        /// </summary>
        private bool IsNetworkAvailable()
        {
            bool bConnect = false;
            try
            {
                Ping ping = new Ping();
                for (int i = 0; i < 4; i++)
                {
                    PingReply pr = ping.Send("203.0.113.10", 1000);
                    if (pr.Status != IPStatus.Success)
                    {
                        pr = ping.Send("203.0.113.11", 1000);
                        if (pr.Status != IPStatus.Success)
                        {
                            pr = ping.Send("203.0.113.12", 1000);
                            if (pr.Status != IPStatus.Success)
                            {
                                pr = ping.Send("203.0.113.13", 1000);

                                if (pr.Status != IPStatus.Success)
                                {
                                    pr = ping.Send("203.0.113.14", 1000);
                                    if (pr.Status != IPStatus.Success)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    bConnect = true;
                    break;
                }

            }
            catch (Exception)
            {
                bConnect = false;
            }

            return bConnect;
        }
        #endregion
        #region 称体验版消息提示
        /// <summary>
        /// Runs on its own background thread. After a two-second delay, ShowDialog runs a modal
        /// message loop on that thread, independent of the main window.
        /// </summary>
        private void ShowTaxReportTips()
        {
            Thread.Sleep(2000);
            if (taxReportTips == null)
            {
                taxReportTips = new TaxReportTips();
                
            }

            // The dialog is shown only when isShowed reports true. It is first positioned from the
            // primary screen's working-area width and height.
            if (taxReportTips.isShowed())
            {
                taxReportTips.setPostion(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
                taxReportTips.ShowDialog();
            }
        }
        /// <summary>
        /// 启动线程执行体验版通知
        /// </summary>
        private void StartTaxReportTipsThread()
        {
            // A low-priority background thread, so the popup delay does not block the UI or keep
            // the process alive at exit.
            Thread thread = new Thread(new ThreadStart(ShowTaxReportTips));
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.Lowest;
            thread.Start();
        }
#endregion
        #region 评价消息提示
        /// <summary>
        /// 启动线程执行扩展评价通知页面
        /// </summary>
        private void StartEvaluationThread()
        {
            // The evaluation popup gets its own background thread for the same reason as the other
            // tip threads.
            Thread thread = new Thread(new ThreadStart(ShowEvaluationTip));
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.Lowest;
            thread.Start();
        }
        /// <summary>
        /// 显示服务评价提示
        /// </summary>
        private void ShowEvaluationTip()
        {
            // Waits four seconds, then acts only when no live dialog exists. Failures in
            // sendToAqjr are ignored, and any other failure, including a bad date setting, skips
            // the popup.
            try
            {
                System.Threading.Thread.Sleep(4000);
                if (null == set || set.IsDisposed)
                {
                    set = new ServiceEvaluationTip();
                    try
                    {
                        set.sendToAqjr();
                    }
                    catch
                    {
                    }
                    if (set.isShown())
                    {
                        String Starttime = PropertyUtil.GetValue("Starttime");
                        String Endtime = PropertyUtil.GetValue("Endtime");

                        // With both settings present, the dialog is suppressed while the card
                        // clock lies in [Starttime, Endtime). A clock equal to Starttime
                        // suppresses it, and one equal to Endtime shows it. If either setting is
                        // blank, the dialog is always shown.
                        if (!String.IsNullOrWhiteSpace(Starttime) && !String.IsNullOrWhiteSpace(Endtime))
                        {
                            DateTime startTime = Convert.ToDateTime(Starttime);
                            DateTime endTime = Convert.ToDateTime(Endtime);
                            DateTime cardClock = TaxCardInstance.GetCardClock();

                            if (!(DateTime.Compare(startTime, cardClock) <= 0 && DateTime.Compare(cardClock, endTime) < 0))
                            {
                                set.ShowDialog();
                            }
                        }
                        else
                        {
                            set.ShowDialog();
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #region 清单新功能强推网址

        /// <summary>
        /// 启动线程执行强推清单新功能网址
        /// </summary>
        private void StartQDLinesTipsThread()
        {
            Thread thread = new Thread(new ThreadStart(ShowQDLinesTips));
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.Lowest;
            thread.Start();
        }
        /// <summary>
        /// 强推QDLinesTips
        /// </summary>
        private void ShowQDLinesTips()
        {
            // The delay before the list-tips check is 3 seconds for AIS builds and 7 seconds for
            // others.
            if (TaxCardInstance.SoftVersion == UserType.SOFTSTYLE_AIS)
            {
                System.Threading.Thread.Sleep(3000);
            }
            else
            {
                System.Threading.Thread.Sleep(7000);
            }
            try
            {
                if (null == qdLinesTips)
                {
                    qdLinesTips = new QDLinesTips();
                }
                DateTime cardClock = TaxCardInstance.GetCardClock();
                DateTime beginDT = new DateTime(2019, 06, 01);
                DateTime endDT = new DateTime(2019, 07, 01);
                // The popup appears only when the card clock falls within the fixed half-open date
                // range and the ShowQDLinesTips property is "true". A missing property defaults to
                // "true".
                if (DateTime.Compare(cardClock, beginDT) >= 0 && DateTime.Compare(cardClock, endDT) < 0 && PropertyUtil.GetValue("ShowQDLinesTips", "true")=="true")
                {
                    // The dialog's Location is set to the working area's width and height, which
                    // is its bottom-right corner.
                    qdLinesTips.Location = new Point((Screen.PrimaryScreen.WorkingArea.Width), (Screen.PrimaryScreen.WorkingArea.Height));
                    qdLinesTips.Focus();
                    qdLinesTips.ShowDialog();
                }
            }
            catch (Exception)
            {
            }

        }
        #endregion

        #region 上传线程
        /// <summary>
        /// Loops until cancelled, sleeping one second per pass unless an upload is due. The three
        /// wait branches are checked in order, and the final else performs the upload.
        /// </summary>
        private void UploadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // ISTDQY cards never upload. Marking the worker stopped at once keeps the shutdown
                // waits from blocking.
                if (TaxCardInstance.QYLX.ISTDQY)
                {
                    uploadStopped = true;
                    return;
                }

                uploadStopped = false;
                // NewError starts true and uploadFailed starts true, so neither timing branch can
                // hold back the first pass, and an upload runs as soon as CheckState allows.
                Boolean NewError = true;
                DateTime startTime_new = DateTime.Now;
                bool uploadFailed = true;

                // The upload session is reset once per worker start, not once per pass.
                invoiceUploader.UploadSession.Reset();

                while (!uploadWorker.CancellationPending)
                {
                    // While CheckState reports true, no upload is attempted, whatever has been
                    // requested.
                    if (UpLoadCheckState.CheckState())
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else if (!bContinuUpload && !NewError && !UpLoadCheckState.ShouGongShangChuan && !invoiceUploader.IsUploadDue(startTime_new))
                    {
                        // This branch is reached when no request or manual upload is pending, the
                        // first pass is over, and IsUploadDue says the interval since
                        // startTime_new has not elapsed.
                        System.Threading.Thread.Sleep(1000);
                    }
                    else if (!bContinuUpload && !uploadFailed && !UpLoadCheckState.ShouGongShangChuan && (startTime_new.AddMinutes(RuntimeSettings.PollIntervalSeconds / 3) > DateTime.Now))
                    {
                        // After a successful pass, there is a further wait of PollIntervalSeconds
                        // / 3 minutes with integer division; for example, a setting of 90 gives 30
                        // minutes. After a failed pass this branch is skipped and only IsUploadDue
                        // governs the retry.
                        System.Threading.Thread.Sleep(1000);
                    }
                    else
                    {
                        // The manual flag is captured before the upload, so only a request that
                        // was pending at the start is cleared. One raised during the upload
                        // survives and triggers the next pass.
                        bool bIsOrg = UpLoadCheckState.ShouGongShangChuan;

                        // The second argument is true only on the first pass of this worker run.
                        invoiceUploader.UploadIfOnline(false, NewError);
                        if (bIsOrg)
                            UpLoadCheckState.ShouGongShangChuan = false;

                        // Records whether this pass failed; that result decides on the next pass
                        // whether the extra post-success wait applies.
                        uploadFailed = invoiceUploader.HasFailed();
                        startTime_new = DateTime.Now;
                        NewError = false;
                        if (bContinuUpload)
                            bContinuUpload = false;
                    }
                }

                // Cancellation path: uploadStopped is the signal that setFPUpDownThread and
                // FormClosing are polling for.
                e.Cancel = true;
                uploadStopped = true;
                e.Result = new UpDown.BackWorkCancleStyle { CanclType = UpDown.CancleStyle.Cancle };
                FileLogger.LogMessage("从服务器上传发票信息-->退出更新线程");
            }
            catch (Exception ex)
            {
                // The exception path also sets uploadStopped, so a failed worker does not leave
                // the shutdown loops waiting.
                e.Cancel = true;
                UpDown.BackWorkCancleStyle style = default(UpDown.BackWorkCancleStyle);
                style.CanclType = UpDown.CancleStyle.Exception;
                uploadStopped = true;
                e.Result = style;
                FileLogger.LogSafe("从服务器上传发票信息-->更新线程出错，原因：" + ex.ToString());
            }
        }

        private void UploadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        #endregion
        #region 下载发票监控线程
        private void DownloadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (TaxCardInstance.QYLX.ISTDQY)
                {
                    uploadStopped = true;
                    return;
                }

                uploadStopped = false;
                invoiceUploader.UploadSession.Reset();
                while (!uploadWorker.CancellationPending)
                {
                    if (UpLoadCheckState.CheckState())
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else
                    {
                        //开始下载
                        serverUp.UPDownLoadFP();
                        System.Threading.Thread.Sleep(1000);
                    }
                }

                e.Cancel = true;
                uploadStopped = true;
                e.Result = new UpDown.BackWorkCancleStyle { CanclType = UpDown.CancleStyle.Cancle };
                FileLogger.LogMessage("从服务器下载发票信息-->退出更新线程");
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                UpDown.BackWorkCancleStyle style = default(UpDown.BackWorkCancleStyle);
                style.CanclType = UpDown.CancleStyle.Exception;
                uploadStopped = true;
                e.Result = style;
                FileLogger.LogSafe("从服务器下载发票信息-->更新线程出错，原因：" + ex.ToString());
            }
        }

        private void DownloadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        #endregion
        #region 增量更新线程
        /// <summary>
        /// Runs xmlUploader.UploadAll at most once per queryIntervalSeconds, unless a manual
        /// download request cuts the wait short. It sleeps one second per idle pass.
        /// </summary>
        private void SyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (TaxCardInstance.QYLX.ISTDQY)
                {
                    syncStopped = true;
                    return;
                }

                syncStopped = false;
                // The start time is now, so the first sync waits a full interval. With an interval
                // of 60, the first run comes about 60 seconds after the worker starts unless
                // ShouGongXiaZai is set.
                DateTime startTime_query = DateTime.Now;
                while (!syncWorker.CancellationPending)
                {
                    // The interval check comes before CheckState, so a manual request skips the
                    // wait but is still held back while CheckState reports true.
                    if (!UpLoadCheckState.ShouGongXiaZai && startTime_query.AddSeconds(queryIntervalSeconds) > DateTime.Now)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else if (UpLoadCheckState.CheckState())
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else
                    {
                        // The timestamp is taken before the sync, so the next interval is measured
                        // from the start of this run, not from its end.
                        startTime_query = DateTime.Now;
                        // Same capture-then-clear pattern as the upload worker: a manual request
                        // raised during UploadAll is kept for the next pass.
                        bool bIsOrg = UpLoadCheckState.ShouGongXiaZai;

                        //增量更新数据开始
                        xmlUploader.UploadAll();

                        if (bIsOrg)
                            UpLoadCheckState.ShouGongXiaZai = false;
                    }
                }

                // syncStopped releases the shutdown loops that wait for both workers outside
                // offline mode.
                e.Cancel = true;
                syncStopped = true;
                e.Result = new UpDown.BackWorkCancleStyle { CanclType = UpDown.CancleStyle.Cancle };
                FileLogger.LogMessage("从服务器下来发票信息-->退出更新线程");
            }
            catch (Exception ex)
            {
                // The exception path marks the sync worker stopped so that the shutdown waits can
                // finish.
                e.Cancel = true;
                UpDown.BackWorkCancleStyle style = default(UpDown.BackWorkCancleStyle);
                style.CanclType = UpDown.CancleStyle.Exception;
                syncStopped = true;
                e.Result = style;
                FileLogger.LogSafe("从服务器下来发票信息-->更新线程出错，原因：" + ex.ToString());
            }
        }

        private void SyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        #endregion
        #region 关闭主界面
        /// <summary>
        /// Runs only when no earlier handler cancelled the close. It saves settings, applies server
        /// XML, stops the workers, runs a final upload, then clears resources and closes the card,
        /// in that order.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if(e.Cancel==false)//表示点击关闭按钮时未取消关闭途径
            {
                // Set first so that RefreashStatus calls arriving during shutdown are ignored.
                isClosing = true;
                PropertyUtil.Save();
                InvoiceXml.InvoiceXmlHandler xmlHandler = new InvoiceXml.InvoiceXmlHandler();
                XmlDocument xmldoc = new XmlDocument();
                // Server XML is applied only when some was received and WsbgSucessFlag is false.
                // Otherwise the reason is only logged.
                if ("" != Alritec.Framework.MainForm.UpDown.SystemOption.xmlFromServer
                    && !(WsbgInfo.WsbgSucessFlag))
                {
                    xmldoc.LoadXml(Alritec.Framework.MainForm.UpDown.SystemOption.xmlFromServer);

                    // For a document with no content, the two signature values are forced to
                    // "true" when the card is ready. A non-empty document is loaded into the
                    // tax-card data instead.
                    if (String.IsNullOrEmpty(xmldoc.InnerXml))
                    {
                        FileLogger.LogMessage("从服务器获取人员信息和用款权限信息失败，词条清空退出时为空");

                        if (RuntimeSettings.IsCardReady)
                        {
                            RuntimeSettings.SignatureValues["bqsfszghfpdlqx"] = "true";
                            RuntimeSettings.SignatureValues["sfsyfwbbgn"] = "true";
                        }
                    }
                    else
                    {
                        xmlHandler.LoadTaxCardXml(xmldoc);

                        MessageHelper.MsgWait();

                        TaxCard card = TaxCard.CreateInstance(CTaxCardType.TAXCARD);
                        FileLogger.LogMessage(card.SoftVersion + "开票软件体验版：" + RuntimeSettings.IsCardReady);
                        // The status dialog is shown only for non-AIS builds whose card is not
                        // ready.
                        if (!string.Equals(card.SoftVersion, UserType.SOFTSTYLE_AIS) && !RuntimeSettings.IsCardReady)
                        {
                            MessageDialogs.ShowStatusDialog();
                        }
                    }
                }
                else
                {
                    FileLogger.LogMessage("没有从服务器获取人员信息和用款权限信息" + "    WsbgSucessFlag=" + WsbgInfo.WsbgSucessFlag);
                }
                // Stops the notice marquee loop and the thread-status updates before the strip
                // goes away.
                stopStatusUpdates = true;
                MessageHelper.MsgWait("正在关闭软件，请稍等...");
                System.Threading.Thread.Sleep(500);
                try
                {
                    MessageHelper.MsgWait("正在关闭软件，请稍等...");
                    ProLog.End();
                    // The same cancel-and-poll sequence as setFPUpDownThread, skipped entirely for
                    // ISTDQY cards, whose workers never run.
                    if (!TaxCardInstance.QYLX.ISTDQY)
                    {
                        MessageHelper.MsgWait("正在结束作业，请稍等...");

                        uploadWorker.CancelAsync();
                        if (!RuntimeSettings.IsOfflineMode)//非离线模式时同时停止增量更新线程
                        {
                            syncWorker.CancelAsync();
                        }
                        // Set only on the online branch, so offline mode skips the final upload.
                        bool uploadOnExit = false;
                        while (true)
                        {
                            if (RuntimeSettings.IsOfflineMode)//离线模式时只判断上传终止标识
                            {
                                if (uploadStopped)
                                {
                                    break;
                                }
                                else
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                            else//否则判断上传和增量更新终止标识
                            {
                                if (uploadStopped && syncStopped)
                                {
                                    uploadOnExit = true;
                                    break;
                                }
                                else
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                        }
                        if (uploadOnExit)
                        {
                            MessageHelper.MsgWait("正在结束作业，请稍等...");
                            // The final upload runs only after both workers have left their loops,
                            // so it cannot overlap a worker's own upload.
                            invoiceUploader.UploadIfOnline(true, false);
                        }
                    }

                    MessageHelper.MsgWait("正在清理系统对象...");

                    // Exit subscribers run before the SQLite cache is cleared and the card is
                    // closed, so they can still use both.
                    if (ExecuteBeforeExitEvent != null)
                    {
                        ExecuteBeforeExitEvent();
                    }
                    MessageHelper.MsgWait("正在保存本地缓存数据...");
                    // Local database resources are cleared before the tax card is closed.
                    BaseDAOFactory.GetBaseDAOSQLite().ClearResource();
                    MessageHelper.MsgWait("正在退出软件...");
                    TaxCardInstance.TaxCardClose();
                    System.Threading.Thread.Sleep(500);
                    MessageHelper.MsgWait();
                }
                catch (Exception)
                {
                    // On any failure the sequence still pauses and calls MsgWait before the form
                    // closes.
                    System.Threading.Thread.Sleep(500);
                    MessageHelper.MsgWait();
                }

            }
        }
        /// <summary>
        /// 关闭主界面后退出程序（重置窗体时除外）
        /// </summary>
        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unless a reset is in progress, the process exits after two seconds; Environment.Exit
            // also ends the background tip and notice threads. The flag is cleared afterwards in
            // either case.
            if (isResetting == false)
            {
                System.Threading.Thread.Sleep(2000);
                System.Environment.Exit(0);
            }
            isResetting = false;
        }
        #endregion

        /// <summary>
        /// The base handling runs first. AIS builds ignore device notifications, and other builds
        /// branch on the result of DeviceNotifier.HandleWindowMessage.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
            if (string.Equals(TaxCardFactory.CreateTaxCard().SoftVersion, UserType.SOFTSTYLE_AIS))
                return;
            int flag = DeviceNotifier.HandleWindowMessage(ref m);
            // For result 2, the inserted device is checked against this enterprise. A foreign
            // device shows a message, ends the log and exits the process.
            if (flag == 2)
            {
                if (!TaxCardInstance.CheckIsSelf())
                {
                   MessageManager.ShowMsgBox("插入的金税盘（税控盘）不是本企业的设备！");
                   ProLog.End();
                   System.Environment.Exit(0);
                }
            }
            else if (flag == 5)
            {
                // For result 5, card state is re-read behind a wait message. Errors are ignored,
                // and the finally block always calls MsgWait.
                MessageHelper.MsgWait("不在位，正在重新检测...");
                try
                {
                    TaxCardInstance.GetStateInfo(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    MessageHelper.MsgWait();
                }
            }
            else if (flag == 6)
            {
                // Result 6 hands over to the card's in/out check.
                TaxCardInstance.CheckInOutBSP();
            }
        }
        #region 界面事件
        /// <summary>
        /// 点击公告信息时展示公告界面
        /// </summary>
        private void StatusStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Only clicks on the notice label open the dialog, which receives the rows cached by
            // LoadNotices.
            if (e.ClickedItem == noticeLabel)
            {
                PubNotice gg = new PubNotice();
                gg.setData(this.noticeTable);
                gg.ShowDialog();
            }
        }
        #endregion
        #region 加密函数
        /// <summary>
        /// 加密函数，返回加密后的密文
        /// </summary>
        /// <param name="plainText">明文字符</param>
        /// <returns>加密后的密文</returns>
        public static string GetEncptyData(string plainText)
        {
            // The plain text is encoded as GB2312 for the native call, and the output bytes are
            // decoded with GB2312 again.
            byte[] inputData = Encoding.GetEncoding("GB2312").GetBytes(plainText);
            string str = string.Empty;
            // outlen starts as the buffer capacity of 1,024,000 bytes. After the call it is read
            // as the ciphertext length, which bounds the decoded range.
            uint outlen = 1024000;
            byte[] outBuffer = new byte[1024000];
            EncryptData(inputData, (uint)inputData.Length, outBuffer, ref outlen);
            return Encoding.GetEncoding("GB2312").GetString(outBuffer, 0, (int)outlen);
        }

        /// <summary>
        /// 保存当前的密文数据
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="data">明文字符串</param>
        /// <param name="loginType">以何种身份登陆</param>
        public static void SaveEncrypt(string fileName, string data, string loginType)
        {
            // rootPath is two levels above the assembly file: an assembly at X\bin\A.dll gives
            // currentPath X\bin and rootPath X, so output goes to X\WXQFile.
            string location = Assembly.GetExecutingAssembly().Location;
            string currentPath = location.Substring(0, location.LastIndexOf(Path.DirectorySeparatorChar));
            string rootPath = currentPath.Substring(0, currentPath.LastIndexOf(Path.DirectorySeparatorChar));
            string pathName = Path.Combine(rootPath, "WXQFile");
            Directory.CreateDirectory(pathName);
            // One file per name per day, named name + yyyyMMdd + ".txt".
            fileName = fileName + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            String inputFile = Path.Combine(pathName, fileName);
            // Append mode: each call adds one marker-delimited record to that day's file.
            FileStream fileStream = new FileStream(inputFile, FileMode.Append);
            StreamWriter streamWriter = new StreamWriter(fileStream);
            byte[] bytes = Encoding.Default.GetBytes(FormMain.GetEncptyData(data));

            // The writer is flushed before the raw bytes go straight to the FileStream, so the
            // file holds the start marker, then the ciphertext, then the end marker, in that
            // order.
            streamWriter.Write(loginType + DateTime.Now.ToString().ToString() + "行文本开始");
            streamWriter.Flush();
            try
            {
                fileStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception E)
            {
                FileLogger.LogMessage(E.ToString() + "==> data =>" + bytes + "  长度是=" + bytes.Length);
            }
            finally
            {
                // The end marker and the closes are in finally, so a record that started is always
                // terminated and both streams are closed.
                streamWriter.Write("行文本结束");
                streamWriter.Flush();
                streamWriter.Close();
                fileStream.Close();
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer components and then lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region

        /// <summary>
        /// Builds the status strip with Flow layout. The notice label springs to take the spare
        /// width and acts as a clickable link. Both workers get cancellation support here, and the
        /// Load, Shown, FormClosing and FormClosed handlers are attached here too.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.terminalLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.taxBureauLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.taxPeriodLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.staffStateLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.dateTimeLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.operatorLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.threadStateLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.paperLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.maxVersionLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.noticeLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.uploadWorker = new System.ComponentModel.BackgroundWorker();
            this.syncWorker = new System.ComponentModel.BackgroundWorker();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.terminalLabel,
            this.taxBureauLabel,
            this.taxPeriodLabel,
            this.staffStateLabel,
            this.dateTimeLabel,
            this.operatorLabel,
            this.threadStateLabel,
            this.paperLabel,
            this.maxVersionLabel,
            this.noticeLabel});
            this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.statusStrip1.Location = new System.Drawing.Point(0, 552);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(883, 21);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.TabStop = true;
            this.statusStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.StatusStrip_ItemClicked);
            // 
            // terminalLabel
            // 
            this.terminalLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
            this.terminalLabel.Name = "FPTXServerIPAddress";
            this.terminalLabel.Size = new System.Drawing.Size(36, 21);
            this.terminalLabel.Text = "-----";
            this.terminalLabel.ToolTipText = "开票终端";
            // 
            // taxBureauLabel
            // 
            this.taxBureauLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.taxBureauLabel.Name = "SSSLabel";
            this.taxBureauLabel.Size = new System.Drawing.Size(36, 21);
            this.taxBureauLabel.Text = "----";
            this.taxBureauLabel.ToolTipText = "所属税局";
            // 
            // taxPeriodLabel
            // 
            this.taxPeriodLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.taxPeriodLabel.Name = "SKSYFLabel";
            this.taxPeriodLabel.Size = new System.Drawing.Size(60, 21);
            this.taxPeriodLabel.Text = "---------";
            this.taxPeriodLabel.ToolTipText = "税款所属期";
            // 
            // staffStateLabel
            // 
            this.staffStateLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.staffStateLabel.Name = "RsztLabel";
            this.staffStateLabel.Size = new System.Drawing.Size(36, 21);
            this.staffStateLabel.Text = "---";
            this.staffStateLabel.ToolTipText = "人员状态";
            // 
            // dateTimeLabel
            // 
            this.dateTimeLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.dateTimeLabel.Name = "DateTimeLabel";
            this.dateTimeLabel.Size = new System.Drawing.Size(36, 21);
            this.dateTimeLabel.Text = "-----";
            this.dateTimeLabel.ToolTipText = "系统当前日期";
            // 
            // operatorLabel
            // 
            this.operatorLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.operatorLabel.Name = "operatorLabel";
            this.operatorLabel.Size = new System.Drawing.Size(60, 21);
            this.operatorLabel.Text = "----------";
            this.operatorLabel.ToolTipText = "----------";
            // 
            // threadStateLabel
            // 
            this.threadStateLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.threadStateLabel.Name = "PrinterLabel";
            this.threadStateLabel.Size = new System.Drawing.Size(60, 21);
            this.threadStateLabel.Text = "----------";
            this.threadStateLabel.ToolTipText = "上传下载线程状态";
            // 
            // paperLabel
            // 
            this.paperLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.paperLabel.Name = "paperLabel";
            this.paperLabel.Size = new System.Drawing.Size(20, 21);
            this.paperLabel.Text = "--";
            this.paperLabel.ToolTipText = "---";
            this.paperLabel.Visible = false;
            // 
            // maxVersionLabel
            // 
            this.maxVersionLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.maxVersionLabel.Name = "MaxVersion";
            this.maxVersionLabel.Size = new System.Drawing.Size(135, 21);
            this.maxVersionLabel.Text = "当前版本：0";
            // 
            // noticeLabel
            // 
            this.noticeLabel.AutoSize = false;
            this.noticeLabel.AutoToolTip = true;
            this.noticeLabel.IsLink = true;
            this.noticeLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.noticeLabel.Name = "toolStripNOTICE";
            this.noticeLabel.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.noticeLabel.Size = new System.Drawing.Size(320, 21);
            this.noticeLabel.Spring = true;
            this.noticeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.noticeLabel.ToolTipText = "公告信息";
            // 
            // uploadWorker
            // 
            this.uploadWorker.WorkerReportsProgress = true;
            this.uploadWorker.WorkerSupportsCancellation = true;
            // 
            // syncWorker
            // 
            this.syncWorker.WorkerReportsProgress = true;
            this.syncWorker.WorkerSupportsCancellation = true;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(883, 573);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MinimumSize = new System.Drawing.Size(800, 580);
            this.Name = "FormMain";
            this.TabText = "发票查询";
            this.Text = "发票查询";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Shown modally with this form as owner, and only while the browser form exists and has
        /// not been disposed.
        /// </summary>
        private void ShowTestAssistant(object sender, System.EventArgs e)
        {
            if (webBrowserQA != null && !webBrowserQA.IsDisposed)
            {
                webBrowserQA.ShowDialog(this);
            }
        }

        /// <summary>
        /// The server-approved path shows the same dialog under the same null and disposal checks.
        /// </summary>
        private void ShowTestAssistantFromServer(object sender, System.EventArgs e)
        {
            if (webBrowserQA != null && !webBrowserQA.IsDisposed)
            {
                webBrowserQA.ShowDialog(this);
            }
        }
    }
}
