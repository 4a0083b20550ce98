namespace Alritec.Framework.MainForm.Wsbg
{
    /// <summary>
    /// 网上报告唯一流程的变量
    /// </summary>
    public class WsbgInfo
    {
        /// <summary>
        /// 正常流程是否调用
        /// </summary>
        public static bool WsbgSucessFlag = false;

        /// <summary>
        /// 第一次上传服务端报错成功标识
        /// </summary>
        public static bool WsbgFirstFlag = false;

        /// <summary>
        /// 服务器返回异常信息
        /// </summary>
        public static string WsbgFirstInfo = "";
        /// <summary>
        /// 第二次上传服务端报错成功标识
        /// </summary>
        public static bool WsbgSecondFlag = false;

        /// <summary>
        /// 服务器生成服务信息异常信息
        /// </summary>
        public static string WsbgSecondInfo = "";

        /// <summary>
        /// 服务器返回更新请求的代码
        /// </summary>
        public static string WsbgDeFlagInfo = "";
        /// <summary>
        /// 上传完BSP成功的标识
        /// </summary>
        public static bool WsbgSucessBSPFlag = false;
        /// <summary>
        /// 证书报告上传BSP是否成功
        /// </summary>
        public static bool zsbg_success_flag = false;

        /// <summary>
        /// zsbg调用webservice接口信息
        /// </summary>
        public static string bsp_message = "";
        /// <summary>
        /// 用于证书报告上传金税盘的结果
        /// </summary>
        public static string jsp_message = "";
        /// <summary>
        /// 用于证书报告获取的结果返回至网上报告上传云平台
        /// </summary>
        public static string zs_message = "";
    }
}
