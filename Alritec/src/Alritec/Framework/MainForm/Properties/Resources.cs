using System.Drawing;

namespace Alritec.Framework.MainForm.Properties
{
    /// <summary>
    /// The main window's images. The program ships none, so each is a blank (transparent)
    /// 32 x 32 placeholder.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Each call builds a new bitmap, so every accessor below returns a distinct object. The
        /// caller owns that object and must dispose it to release its GDI+ handle. A width or
        /// height of zero or less makes the Bitmap constructor throw.
        /// </summary>
        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        /// <summary>
        /// The methods and the properties below all return a fresh 32 x 32 image on every call. The
        /// size is fixed here, so a caller that draws into a larger area has to scale or tile the
        /// image.
        /// </summary>
        internal static Bitmap BbglImage() { return Blank(32, 32); }
        internal static Bitmap BottomLeftImage() { return Blank(32, 32); }
        internal static Bitmap BottomMiddleImage() { return Blank(32, 32); }
        internal static Bitmap BottomRightImage() { return Blank(32, 32); }
        internal static Bitmap CStateImage() { return Blank(32, 32); }
        internal static Bitmap CenterImage() { return Blank(32, 32); }
        internal static Bitmap InvManagButtonImage() { return Blank(32, 32); }
        internal static Bitmap MainToolStripBackground() { return Blank(32, 32); }
        internal static Bitmap OnlineServiceButtonImage() { return Blank(32, 32); }
        internal static Bitmap FPGuanLiImage() { return Blank(32, 32); }
        internal static Bitmap FPkjImage() { return Blank(32, 32); }
        internal static Bitmap RemoteServiceButtonImage() { return Blank(32, 32); }
        internal static Bitmap InvoiceCodeButtonImage() { return Blank(32, 32); }
        internal static Bitmap MiddleRightImage() { return Blank(32, 32); }
        internal static Bitmap MsszImage() { return Blank(32, 32); }
        internal static Bitmap NavBackground() { return Blank(32, 32); }
        internal static Bitmap NavPanelBackground() { return Blank(32, 32); }
        internal static Bitmap QkcxImage() { return Blank(32, 32); }
        internal static Bitmap SysModifyButton1Image() { return Blank(32, 32); }
        internal static Bitmap SysModifyButton2Image() { return Blank(32, 32); }
        internal static Bitmap SysModifyButton3Image() { return Blank(32, 32); }
        internal static Bitmap SysModifyButton4Image() { return Blank(32, 32); }
        internal static Bitmap SysModifyNavBackground() { return Blank(32, 32); }
        internal static Bitmap SystemSettingButton3Image() { return Blank(32, 32); }
        internal static Bitmap SystemSettingButton4Image() { return Blank(32, 32); }
        internal static Bitmap SystemSettingButton5Image() { return Blank(32, 32); }
        internal static Bitmap SystemSettingButton6Image() { return Blank(32, 32); }
        internal static Bitmap SystemSettingButton7Image() { return Blank(32, 32); }
        internal static Bitmap SystemSettingNavBackground() { return Blank(32, 32); }
        internal static Bitmap SzwhImage() { return Blank(32, 32); }
        internal static Bitmap ExitButtonImage() { return Blank(32, 32); }
        internal static Bitmap TopLeftImage() { return Blank(32, 32); }
        internal static Bitmap TopMiddleImage() { return Blank(32, 32); }
        internal static Bitmap TopRightImage() { return Blank(32, 32); }
        internal static Bitmap ServiceEvaluationButtonImage() { return Blank(32, 32); }
        internal static Bitmap TaxReportButtonImage() { return Blank(32, 32); }
        internal static Bitmap VerifyCodeButtonImage() { return Blank(32, 32); }
        internal static Bitmap XxyhaImage() { return Blank(32, 32); }
        internal static Bitmap TextIFaceButtonImage() { return Blank(32, 32); }
        internal static Bitmap SecurityExitButtonImage() { return Blank(32, 32); }
        internal static Bitmap ISignButtonImage() { return Blank(32, 32); }
        internal static Bitmap HelpButtonImage() { return Blank(32, 32); }
        internal static Bitmap SystemSettingButtonImage() { return Blank(32, 32); }
        internal static Bitmap TransCallButtonImage() { return Blank(32, 32); }
        internal static Bitmap SystemModifyButtonImage() { return Blank(32, 32); }
        internal static Bitmap ErrorFormBackground() { return Blank(32, 32); }
        internal static Bitmap CancelTrayMenuItemImage() { return Blank(32, 32); }

        /// <summary>
        /// Each get allocates a new bitmap, so two reads never return the same reference. Reading
        /// one of these inside a paint handler creates a new bitmap on every repaint, so a caller
        /// that needs the image repeatedly should keep its own reference.
        /// </summary>
        internal static Bitmap BSZDQ2 { get { return Blank(32, 32); } }
        internal static Bitmap CloseImage { get { return Blank(32, 32); } }
        internal static Bitmap FPSC { get { return Blank(32, 32); } }
        internal static Bitmap FZSJC2 { get { return Blank(32, 32); } }
        internal static Bitmap KJCJ2 { get { return Blank(32, 32); } }
        internal static Bitmap RKZSC1 { get { return Blank(32, 32); } }
        internal static Bitmap RKZSC2 { get { return Blank(32, 32); } }
        internal static Bitmap bsdq2 { get { return Blank(32, 32); } }
        internal static Bitmap taxnav { get { return Blank(32, 32); } }
        internal static Bitmap 发票作废 { get { return Blank(32, 32); } }
        internal static Bitmap 发票信息 { get { return Blank(32, 32); } }
        internal static Bitmap 发票录入 { get { return Blank(32, 32); } }
        internal static Bitmap 发票抄报 { get { return Blank(32, 32); } }
        internal static Bitmap 发票数据上报 { get { return Blank(32, 32); } }
        internal static Bitmap 发票汇总 { get { return Blank(32, 32); } }
        internal static Bitmap 发票红冲报表 { get { return Blank(32, 32); } }
        internal static Bitmap 发票获取 { get { return Blank(32, 32); } }
        internal static Bitmap 发票邮寄 { get { return Blank(32, 32); } }
        internal static Bitmap 发票验旧 { get { return Blank(32, 32); } }
        internal static Bitmap 字轨发票 { get { return Blank(32, 32); } }
        internal static Bitmap 导航条背景 { get { return Blank(32, 32); } }
        internal static Bitmap 红字发票 { get { return Blank(32, 32); } }
    }
}
