using System.Windows.Forms;
using Newtonsoft.Json;

namespace Print
{
    /// <summary>
    /// 当文件下载完成后，打印屏幕预览委托事件
    /// </summary>
    public delegate void  DownloadCompletedDelegate();
}
