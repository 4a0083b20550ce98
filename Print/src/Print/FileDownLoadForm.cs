using System.ComponentModel;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
namespace Print
{
    /// <summary>
    /// 文件下载进度条窗体
    /// </summary>
    public class FileDownloadForm : Form
    {
        #region 事件
        /// <summary>
        /// 定义DownLoadComleted Handle
        /// </summary>
        public event DownloadCompletedDelegate DownLoadCompletedEvent;
        //下载完成后，发生事件
        #endregion

        #region 定义
        private string m_checkUrl = Config.GetAppSettingValue("UpdateUrl", "http://yunlu.alritec.com/api/ServicePack/GetService");
        private string m_fileURL = "";//要下载的服务器端的文件的完整URL
        private string m_fileSavePath = "";//客户端文件存放的路径
        /// <summary>
        /// Set only when the download completes; while it is false the closing handler shows a
        /// warning, and every close is cancelled either way.
        /// </summary>
        private bool m_bComleted = false;
        #endregion

        #region 构造
        public FileDownloadForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the URL and target file used by StartDownLoad and StartDownLoad2;
        /// StartDownloadUpdate overwrites both.
        /// </summary>
        public FileDownloadForm(string fileURL, string fileSavePath)
        {
            InitializeComponent();
            m_fileURL = fileURL;
            m_fileSavePath = fileSavePath;
        }
        #endregion
        //静默升级
        public void  CheckUpdate()
        {
            string version = GetLocalVersion();
            string appName = "NToPrintServer";
            string versionResult = string.Empty;
            VersionResult res = null;
            try
            {
                // The request runs inside a delegate so BeginInvoke can put it on a thread-pool
                // thread, and the reply comes back through the captured versionResult variable,
                // which the callback reads after the body has run.
                MethodInvoker method = delegate
                {
                    string param = string.Format("version={0}&name={1}", version, appName);
                    versionResult = RestfulManage.Post(m_checkUrl, param);
                };

                // The callback runs on a pool thread after the body finishes; EndInvoke is never
                // called, so an exception thrown by Post is not rethrown here, versionResult stays
                // empty, and the failure branch is logged.
                method.BeginInvoke(delegate(IAsyncResult ar)
                {
                    if (ar.IsCompleted)
                    {
                        if (!string.IsNullOrEmpty(versionResult))
                        {
                            try
                            {
                                res = Newtonsoft.Json.JsonConvert.DeserializeObject<VersionResult>(versionResult);
                            }
                            catch (Newtonsoft.Json.JsonException ex)
                            {
                                LogHelper.LogManage.Error("检查更新失败 :", ex);
                            }
                            if (res != null)
                            {
                                if (res.result)
                                {
                                    // Mandatory -1 means no update is needed; 0 and 1 both take
                                    // the same prompt-and-download path, and any other value is
                                    // ignored.
                                    if (res.Mandatory == -1)
                                    {
                                        LogHelper.LogManage.Info("版本已是最新,无须更新");
                                    }
                                    else if (res.Mandatory == 0 || res.Mandatory == 1)
                                    {
                                        LogHelper.LogManage.Info("静默更新 mandatory=" + res.Mandatory);
                                        // Invoke runs the call on the thread that owns the form's
                                        // handle, so that handle must already exist; the pool
                                        // thread waits until StartDownloadUpdate, including its
                                        // modal dialogs, returns.
                                        this.Invoke((MethodInvoker)(() => StartDownloadUpdate(res.FileUrl)));
                                    }
                                }
                                else
                                {
                                    LogHelper.LogManage.Info("获取版本信息失败");
                                }

                            }
                            else
                            {
                                LogHelper.LogManage.Info("获取版本信息失败");
                            }
                        }
                        else
                        {
                            LogHelper.LogManage.Error("获取版本信息失败");
                        }
                    }

                }, null);

            }
            catch (Exception ex)
            {
                
                LogHelper.LogManage.Error("检查更新失败 :", ex);
            }
        }

        private string GetLocalVersion()
        {
            string version = string.Empty;
            try
            {
                version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                LogHelper.LogManage.Info("请求更新版本:" + version);
            }
            catch (Exception ex)
            {
                LogHelper.LogManage.Error("请求更新版本:" + ex.ToString());
            }
            return version;
        }

        private void StartDownloadUpdate(string url)
        {
            Thread.Sleep(1000);
            MsgForm msgForm = new MsgForm();
            msgForm.ShowMsgDialog("重要更新", "发现新版本,是否需要更新?");
            // Only the OK button yields DialogResult.OK, so closing the prompt any other way skips
            // the update.
            if (msgForm.DialogResult == DialogResult.OK)
            {
                try
                {
                    m_fileSavePath = Application.StartupPath + @"\Update";
                    if (!Directory.Exists(m_fileSavePath))
                    {
                        Directory.CreateDirectory(m_fileSavePath);
                    }

                    m_fileSavePath = m_fileSavePath + @"\update.rar";
                    m_fileURL = url;

                    // The download starts before ShowDialog because ShowDialog blocks until the
                    // completion handler disposes the form; the WebClient events reach this UI
                    // thread while the modal loop runs.
                    StartDownLoad2();
                    this.ShowDialog();
                }
                catch (Exception ex)
                {
                    LogHelper.LogManage.Error(ex);
                }

            }
        }
        /// <summary>
        /// Starts Update.exe from the startup folder with the runas verb to request elevation and
        /// blocks the calling thread until it exits; a refused elevation or a missing file is only
        /// logged.
        /// </summary>
        public void InstallNewVersion()
        {
            System.Diagnostics.Process process = null;
            try
            {
                string StartupPath = Application.StartupPath;  // 可执行文件的安装路径         
                process = new System.Diagnostics.Process();
                process.StartInfo.WorkingDirectory = StartupPath;
                process.StartInfo.FileName = "Update.exe";
                process.StartInfo.Verb = "runas";//管理员运行
                process.Start();
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                LogHelper.LogManage.Error(string.Format("update exception:{0},{1}", ex.Message, ex.StackTrace.ToString()));
            }
        }


        public void StartDownLoad()
        {
            bool bRet = false;
            long lStartPos = 0;
            FileStream fs;
            // For a resume, File.OpenWrite starts at offset 0, so seeking by the current length
            // moves to the end; with 5000 bytes on disk the request asks for the range from byte
            // 5000, and new bytes are appended.
            if (File.Exists(m_fileSavePath))
            {
                fs = File.OpenWrite(m_fileSavePath);
                lStartPos = fs.Length;
                fs.Seek(lStartPos, SeekOrigin.Current); //移动文件流中的当前指针
            }
            else
            {
                fs = new FileStream(m_fileSavePath, FileMode.Create);
                lStartPos = 0;
            }

            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create(m_fileURL);//建立http请求            
                if (lStartPos > 0)
                    httpRequest.AddRange((int)lStartPos); //设置Range值

                //向服务器请求,获得服务器回应数据流
                Stream ns = httpRequest.GetResponse().GetResponseStream();

                // Copies the response in 2048-byte chunks until Read returns 0 at the end of the
                // stream.
                byte[] nbytes = new byte[2048];
                int nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                while (nReadSize > 0)
                {
                    fs.Write(nbytes, 0, nReadSize);
                    nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                }
                fs.Close();
                ns.Close();
                bRet = true;
            }
            catch (System.Exception)
            {
                // On failure the partial file is kept, so the next call resumes from its length.
                fs.Close();
                bRet = false;
            }
        }

        public void StartDownLoad2()
        {
             
            // WebClient captures the calling thread's synchronization context, so its progress and
            // completion events run on the UI thread and may update controls directly.
            WebClient webclient = new WebClient();
            webclient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webclient_DownloadProgressChanged);

            webclient.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
           
            webclient.DownloadFileAsync(new Uri(m_fileURL), m_fileSavePath);
            
        }
         
        private void webclient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, which matches the ProgressBar's default
            // range.
            progress.Value = e.ProgressPercentage;
            lblProcess.Text = e.ProgressPercentage + "%";
        }

        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The form is disposed rather than closed, because FormClosing cancels every close.
            m_bComleted = true;
            Dispose();
             
                
            // The updater runs only after a download that neither failed nor was cancelled.
            if (e.Error == null && !e.Cancelled)
            {
                InstallNewVersion();
            }
            
        }
        #region UI本身
        private void FileDownloadForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling every close stops the user from shutting the window mid-download; the
            // flag only decides whether the warning is shown.
            e.Cancel = true;
            
            if (!m_bComleted)
            {
                MessageBox.Show("升级包正在下载，不可中断");
            }
           
        }
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Lays out a caption, a label, the progress bar and its percentage label, and hooks
        /// FormClosing; the window is fixed-size and topmost.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbltips = new System.Windows.Forms.Label();
            this.progress = new System.Windows.Forms.ProgressBar();
            this.lblProcess = new System.Windows.Forms.Label();
            this.lblbg = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.lbltips.Location = new System.Drawing.Point(52, 54);
            this.lbltips.Name = "lbl提示";
            this.lbltips.Size = new System.Drawing.Size(72, 23);
            this.lbltips.TabIndex = 0;
            this.lbltips.Text = "进度";
            this.lbltips.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
 
            this.progress.Location = new System.Drawing.Point(119, 54);
            this.progress.Name = "pro步骤";
            this.progress.Size = new System.Drawing.Size(190, 23);
            this.progress.TabIndex = 1;
 
            this.lblProcess.Location = new System.Drawing.Point(313, 54);
            this.lblProcess.Name = "lbl步骤";
            this.lblProcess.Size = new System.Drawing.Size(45, 23);
            this.lblProcess.TabIndex = 2;
            this.lblProcess.Text = "0%";
            this.lblProcess.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
 
            this.lblbg.Location = new System.Drawing.Point(11, 13);
            this.lblbg.Name = "lbl进度背景";
            this.lblbg.Size = new System.Drawing.Size(232, 23);
            this.lblbg.TabIndex = 3;
            this.lblbg.Text = "正在下载升级包:";
            this.lblbg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(386, 103);
            
            this.Controls.Add(this.lblbg);
            this.Controls.Add(this.progress);
            this.Controls.Add(this.lblProcess);
            this.Controls.Add(this.lbltips);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "downFrm正在下载";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "文件下载";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FileDownloadForm_FormClosing);
            this.ResumeLayout(false);
        }

        #endregion

        #region 变量定义
        private System.Windows.Forms.Label lbltips;
        private System.Windows.Forms.ProgressBar progress;
        private System.Windows.Forms.Label lblProcess;
        private System.Windows.Forms.Label lblbg;
        private System.ComponentModel.IContainer components = null;
        #endregion
    }
}
