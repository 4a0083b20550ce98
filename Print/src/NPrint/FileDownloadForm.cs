/*
 * Checks an update server for a newer build, asks the user, downloads the installer, verifies its
 * MD5 and runs it with msiexec. CheckUpdate posts the local assembly version on a thread-pool
 * thread through delegate BeginInvoke. Its callback parses a VersionResult and marshals back to
 * the UI thread with Invoke, where it stores the expected hash in fileMd5 and calls
 * ShowVersionInfo. ShowVersionInfo confirms with a MsgForm, points saveFile at
 * update\NPrintSetup.msi, starts the asynchronous WebClient download and shows this form modally
 * as a progress window. The completion handler sets isComplete, disposes the form, checks the hash
 * and only then installs. StartDownLoad is a separate synchronous, resumable download into
 * saveFile.
 */
using Newtonsoft.Json;
using static NPrint.LogHelper;
using Print;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace NPrint
{
    public class FileDownloadForm : Form
    {
        /// <summary>
        /// Relative path, appended to the UpdateServer setting read through
        /// Config.GetAppSettingValue.
        /// </summary>
        private string updateUrl = "/update/NPrint/VersionInfo.do";

        private string fileUrl = string.Empty;

        private string saveFile = string.Empty;

        /// <summary>
        /// Expected installer hash sent by the server. It must be set before the download
        /// completes, because an empty value makes the MD5 check fail.
        /// </summary>
        private string fileMd5 = string.Empty;

        /// <summary>
        /// Set by the download-completed handler and read by FormClosing to choose whether to show
        /// the wait message.
        /// </summary>
        private bool isComplete = false;

        private DownloadCompletedDelegate downLoadCompletedEvent;

        /// <summary>
        /// Custom accessors forward subscriptions to the private downLoadCompletedEvent delegate.
        /// </summary>
        public event DownloadCompletedDelegate DownLoadCompletedEvent
        {
            add
            {
                downLoadCompletedEvent += value;
            }
            remove
            {
                downLoadCompletedEvent -= value;
            }
        }


        private System.ComponentModel.IContainer components = null;
        #region 构造函数
        public FileDownloadForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the source URL and target path used by StartDownLoad and StartDownLoad2.
        /// ShowVersionInfo overwrites both before downloading.
        /// </summary>
        public FileDownloadForm(string fileURL, string fileSavePath)
        {
            InitializeComponent();
            this.fileUrl = fileURL;
            this.saveFile = fileSavePath;
        }
        #endregion

        /// <summary>
        /// 检查更新
        /// </summary>
        public void CheckUpdate()
        {
            string currentVersion = GetLocalVersion();
            string param = string.Format("{{\"appCode\":\"{1}\",\"version\":\"{0}\"}}", currentVersion, "NPrint");

            string versionResult = string.Empty;
            VersionResult res = null;
            try
            {                 
                System.Windows.Forms.MethodInvoker invoker = new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        versionResult = RestfulManage.Post(Config.GetAppSettingValue("UpdateServer") + updateUrl, param);   
                    });
                // The callback runs on a thread-pool thread after the Post returns, so CheckUpdate
                // itself returns immediately. Exceptions thrown inside the callback are not caught
                // by the surrounding try.
                invoker.BeginInvoke(new AsyncCallback(
                    (ar) =>
                    {
                        if (ar.IsCompleted)
                        {                            
                            // An empty string means the Post returned nothing. A body that fails
                            // to parse leaves res null and is logged twice, once here and once as
                            // a null version.
                            if (!string.IsNullOrEmpty(versionResult))
                            {
                                try
                                {
                                    res = JsonConvert.DeserializeObject<VersionResult>(versionResult);
                                }
                                catch (JsonException ex)
                                {
                                    LogManage.Error("检查版本更新异常", ex);
                                }
                                if (res != null)
                                {
                                    if (res.result == true)
                                    {
                                        // Mandatory -1 means already current, and 0 or 1 means an
                                        // update is offered. Any other value falls through without
                                        // logging.
                                        if (res.Mandatory == -1)//已经是最新版本
                                        {
                                            LogManage.Info("当前已是最新版本");
                                        }
                                        else if(res.Mandatory == 0 || res.Mandatory == 1)//需要更新
                                        {
                                            LogManage.Info("更新版本:Mandatory="+ res.Mandatory);
                                            //需要更新
                                            this.Invoke(new EventHandler((s,e) =>
                                                {
                                                    fileMd5 = res.Md5sum;
                                                    ShowVersionInfo(res.FileUrl);
                                                }));
                                        }
                                    }
                                    else
                                    {
                                        LogManage.Info("还没有该版本的挂载");
                                    }
                                }
                                else
                                {
                                    LogManage.Info("获取版本为null");
                                }
                            }
                            else
                            {
                                LogManage.Error("获取最新版本发生异常");
                            }
                        }
                    }), null);
            }
            catch (Exception e)
            {
                LogManage.Error("检查版本更新异常", e);
            }
            
        }
        /// <summary>
        /// 获取本地版本号
        /// </summary>
        /// <returns></returns>
        private string GetLocalVersion()
        {
            string version = string.Empty;
            try
            {
                // Version.ToString() gives four parts, for example 1.2.0.0. On failure the empty
                // string is sent as the version.
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                LogManage.Info("当前版本:" + version);
            }
            catch (Exception e)
            {
                LogManage.Error("读取本地版本出现异常：" + e.ToString());
            }
            return version;
        }

        #region A-检查更新及更新本程序文件
        /// <summary>
        /// 显示版本信息
        /// </summary>
        /// <param name="fileUrl"></param>
        private void ShowVersionInfo(string fileUrl)
        {
            // Blocks the UI thread for one second before the prompt appears.
            System.Threading.Thread.Sleep(1000);
            MsgForm msg = new MsgForm();

            msg.ShowMsgDialog("0", "有最新版本了,立即更新吗?");            
            // MsgForm's OK button sets DialogResult.OK. Closing the box any other way skips the
            // download.
            if (msg.DialogResult == DialogResult.OK)
            {
                try
                {
                    // Replaces any path passed to the constructor. The update folder is created if
                    // needed, and the installer always lands at update\NPrintSetup.msi.
                    saveFile = Application.StartupPath + "\\update";
                    if (!Directory.Exists(saveFile))
                    {
                        Directory.CreateDirectory(saveFile);
                    }
                    saveFile += "\\NPrintSetup.msi";
                    this.fileUrl = fileUrl;
                    //开始下载
                    StartDownLoad2();
                    // The download is started before ShowDialog, so its progress events arrive
                    // while this modal loop runs. An invalid fileUrl makes new Uri throw inside
                    // StartDownLoad2, and the catch below logs it.
                    ShowDialog();
                }
                catch (Exception e)
                {
                    LogManage.Error(e);      
                }
            }
        }

        public void InstallNewVersion()
        {
            Process p = null;
            try
            {
                string dir = Application.StartupPath;
                p = new System.Diagnostics.Process();
                p.StartInfo.WorkingDirectory = dir;
                p.StartInfo.FileName = "msiexec.exe";
                // The path is quoted so a startup folder containing spaces is passed to msiexec as
                // one argument. The runas verb requests elevation.
                p.StartInfo.Arguments = "/i \"" + saveFile + "\"";
                p.StartInfo.Verb = "runas";
                p.Start();
                // Blocks the calling thread until the installer process exits.
                p.WaitForExit();

              
            }
            catch (Exception ex)
            {
                LogManage.Error(string.Format("安装最新版本发生异常：{0}\r\n{1}", ex.Message,ex.StackTrace.ToString()) );
            }
        }


        /// <summary>
        /// 开始下载（可左点文件名蓝下载）
        /// </summary>
        public void StartDownLoad()
        {
            bool ret = false;
            long fileLength = 0; //需要下载的文件总大小

            FileStream fs;
            //如果已经存在下载文件，即重新开始下载，那么仅将已经下载部分读取继续下载
            if (File.Exists(saveFile))
            {
                fs = File.OpenWrite(saveFile);
                fileLength = fs.Length;
                fs.Seek(fileLength, SeekOrigin.Current);
            }
            else//重新开始下载
            {
                fs = new FileStream(saveFile, FileMode.Create);
                fileLength = 0;
            }
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(fileUrl);
                if (fileLength > 0)//断点续传
                {
                    // Sends an HTTP Range header starting at the bytes already on disk, so the
                    // server returns only the remainder.
                    req.AddRange((int)fileLength);
                }
                Stream stream = req.GetResponse().GetResponseStream();
                // Copies the response in 2048-byte chunks until Read returns 0.
                byte[] btArray = new byte[2048];
                int contenSize = stream.Read(btArray, 0, btArray.Length);
                while (contenSize > 0)
                {
                    fs.Write(btArray, 0, contenSize);
                    contenSize = stream.Read(btArray, 0, btArray.Length);
                }
                //关闭流
                fs.Close();
                stream.Close();
                ret = true;
            }
            catch (Exception)
            {
                // On any failure the partial file is closed but kept, so the next call resumes
                // from its length.
                fs.Close();
                ret = false;
            }
        }
        /// <summary>
        /// 开始下载(直接云下载)
        /// </summary>
        public void StartDownLoad2()
        {

            WebClient client = new WebClient();
            client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(Client_DownloadProgressChanged);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(Client_DownloadFileCompleted);
            // Returns at once. WebClient raises progress and completion events on the UI thread's
            // synchronization context when started from that thread.
            client.DownloadFileAsync(new Uri(fileUrl), saveFile);
        }

        void Client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs 0 to 100, which matches the ProgressBar's default range.
            progressBar1.Value = e.ProgressPercentage;
            labPercent.Text = e.ProgressPercentage + "%";
        }

        
        #endregion

        #region B-下载
        void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {        
            // isComplete is set before Dispose because FormClosing cancels every close, so Dispose
            // is what removes the progress window here.
            isComplete = true;
            this.Dispose();
            // Installs only when there is no error, no cancellation and a matching hash. Any other
            // outcome logs a failure and leaves the downloaded file in place.
            if (e.Error == null && !e.Cancelled && IsFileMd5Matched(saveFile, fileMd5))
            {
                InstallNewVersion();
            }
            else
            {
                LogManage.Error("安装包校验失败，未执行安装");
            }
        }

        /// <summary>
        /// Returns false for an empty expected hash, a missing file or any exception while hashing.
        /// </summary>
        private static bool IsFileMd5Matched(string path, string expected)
        {
            try
            {
                if (string.IsNullOrEmpty(expected) || !File.Exists(path))
                {
                    return false;
                }
                using (MD5 md5 = MD5.Create())
                using (FileStream stream = File.OpenRead(path))
                {
                    // BitConverter gives dash-separated hex. Example: bytes AB 01 become "AB-01",
                    // then "AB01", which matches an expected "ab01 " after Trim and a
                    // case-insensitive compare.
                    string actual = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
                    return string.Equals(actual, expected.Trim(), StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                LogManage.Error("计算安装包MD5发生异常", ex);
                return false;
            }
        }

        private void FileDownloadForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Every close request is cancelled, including after completion. The message appears
            // only while the download is still running.
            e.Cancel = true;
            if (!isComplete)
            {
                MessageBox.Show("没有下载完成，请等待...");
            }
        }

        
        #endregion


        #region 设计器生成的代码
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labPercent;
        private System.Windows.Forms.Label labFileName;


        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labPercent = new System.Windows.Forms.Label();
            this.labFileName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(52, 54);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "下载进度：";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(119, 54);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(190, 23);
            this.progressBar1.TabIndex = 1;
            // 
            // labPercent
            // 
            this.labPercent.Location = new System.Drawing.Point(313, 54);
            this.labPercent.Name = "labPercent";
            this.labPercent.Size = new System.Drawing.Size(45, 23);
            this.labPercent.TabIndex = 2;
            this.labPercent.Text = "0%";
            this.labPercent.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labFileName
            // 
            this.labFileName.Location = new System.Drawing.Point(11, 13);
            this.labFileName.Name = "labFileName";
            this.labFileName.Size = new System.Drawing.Size(232, 23);
            this.labFileName.TabIndex = 3;
            this.labFileName.Text = "labFileName";
            this.labFileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FileDownloadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(386, 103);
            this.Controls.Add(this.labFileName);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.labPercent);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FileDownloadForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "下载新版本";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FileDownloadForm_FormClosing);
            this.ResumeLayout(false);

        }
        #endregion
    }

    /// <summary>
    /// Shape of the server's JSON reply, filled by Json.NET from matching member names. CheckUpdate
    /// reads only result, Mandatory, FileUrl and Md5sum.
    /// </summary>
    public class VersionResult
    {
        public bool result;

        public string FileUrl = string.Empty;
        public string UpdateInfo = string.Empty;
        public string UpdateTime = string.Empty;
        public string Version = string.Empty;
        public string Md5sum = string.Empty;
        public int Mandatory;
        public int autostart;
        public int versionCode;
    }
}
