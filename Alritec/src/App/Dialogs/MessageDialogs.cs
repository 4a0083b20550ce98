/*
 * Shows modal message boxes through MessageBoxHelper, every one with only an OK button, taking
 * titles and most texts from LanguageSupport.GetStrByID by numeric ID. Callers pick a method by
 * purpose: most build a message from their arguments and display it, and a few return the
 * DialogResult. ShowStatusDialog alone reads shared state: the pending flags and result texts in
 * AppState.StateFlags, plus the static ShowExtraInfo switch. It skips the dialog when nothing is
 * pending.
 */
using System;
using Alritec.Framework.Plugin.Core;
using System.Windows.Forms;

namespace App.Dialogs
{
    /// <summary>
    /// 消息对话框类
    /// </summary>
    internal static class MessageDialogs
    {
        /// <summary>
        /// Read only by ShowStatusDialog, where true appends one extra instruction line; no method
        /// in this class changes it from false.
        /// </summary>
        public static bool ShowExtraInfo = false;

        /// <summary>
        /// 密钥上传错误
        /// </summary>
        public static void ShowError(object m_kpVer, object m_TaxDiskPassword)
        {
            // Both arguments are turned into text with ToString, so a null for either throws
            // NullReferenceException before any dialog appears.
            string strLog = "发行状态错误，卡服务版本号" + m_kpVer.ToString() + ",税控盘税控密码:" + m_TaxDiskPassword.ToString() + "请联系厂家技术支持人员!";
            MessageBoxHelper.Show(strLog, Language.LanguageSupport.GetStrByID(2511), MessageBoxButtons.OK,
            MessageBoxIcon.Error);
        }

        /// <summary>
        /// 锁死错误
        /// </summary>
        public static void ShowCriticalError(object m_kpVer, object m_TaxDiskPassword)
        {
            // Builds the same text as ShowError; only the title ID differs, 2512 instead of 2511.
            string strLog = "发行状态错误，卡服务版本号" + m_kpVer.ToString() + ",税控盘税控密码:" + m_TaxDiskPassword.ToString() + "请联系厂家技术支持人员!";
            MessageBoxHelper.Show(strLog, Language.LanguageSupport.GetStrByID(2512), MessageBoxButtons.OK,
            MessageBoxIcon.Error);
        }

        /// <summary>
        /// 密钥上传错误
        /// </summary>
        public static DialogResult ShowUnknownError()
        {
            // Body ID 2509 and title ID 2513 are shared with ShowMessageWithDetails, so both
            // dialogs start with the same line under the same title.
            DialogResult dr = MessageBoxHelper.Show(Language.LanguageSupport.GetStrByID(2509), Language.LanguageSupport.GetStrByID(2513), MessageBoxButtons.OK,
            MessageBoxIcon.Error);
            return dr;
        }

        /// <summary>
        /// 文件比对出错提示
        /// </summary>
        public static DialogResult ShowMessageWithDetails(string info, string cause)
        {
            var dr = System.Windows.Forms.DialogResult.OK;
            // With info, the text is string 2509, a newline, string 2515, info, string 2514,
            // cause; with null or empty info, the info and string 2514 are dropped, e.g. info ""
            // and cause "x" gives 2509, newline, 2515, "x".
            if (!String.IsNullOrEmpty(info))
            {
                dr = MessageBoxHelper.Show(Language.LanguageSupport.GetStrByID(2509) + Environment.NewLine + Language.LanguageSupport.GetStrByID(2515) + info + Language.LanguageSupport.GetStrByID(2514) +
                    cause, Language.LanguageSupport.GetStrByID(2513), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                dr = MessageBoxHelper.Show(Language.LanguageSupport.GetStrByID(2509) + Environment.NewLine + Language.LanguageSupport.GetStrByID(2515) + cause,
                    Language.LanguageSupport.GetStrByID(2513), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return dr;
        }

        /// <summary>
        /// 报税
        /// </summary>
        public static DialogResult ShowNotice()
        {
            return MessageBoxHelper.Show(Language.LanguageSupport.GetStrByID(2516), Language.LanguageSupport.GetStrByID(2513), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 已处理异常票不容许作废，数据库操作失败
        /// </summary>
        public static void ShowWarning(object infoNum, object invNum)
        {
            // infoNum and invNum are placed between strings 1783, 2518 and 2519, with a comma
            // after infoNum; a null argument throws on ToString.
            string message = Language.LanguageSupport.GetStrByID (1783) + infoNum.ToString() + "," + Language.LanguageSupport.GetStrByID(2518) + invNum.ToString() + Language.LanguageSupport.GetStrByID(2519);
            // The title is two looked-up strings joined by "\n"; ShowWarningDetails builds the
            // identical message and differs only in using ID 2522 for the first part.
            MessageBoxHelper.Show(message,Language.LanguageSupport.GetStrByID(2520) + "\n" + Language.LanguageSupport.GetStrByID(2521), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// 已处理异常票不容许作废，数据库操作失败
        /// </summary>
        public static void ShowWarningDetails(object infoNum, object invNum)
        {
            string message = Language.LanguageSupport.GetStrByID (1783)+ infoNum.ToString() + "," + Language.LanguageSupport.GetStrByID(2518) + invNum.ToString() + Language.LanguageSupport.GetStrByID(2519);
            MessageBoxHelper.Show(message, Language.LanguageSupport.GetStrByID(2522) + "\n" + Language.LanguageSupport.GetStrByID(2521), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// 提示
        /// </summary>
        public static void ShowWarningMessage(string shdr)
        {
            MessageBoxHelper.Show(shdr, Language.LanguageSupport.GetStrByID(2510), MessageBoxButtons.OK,MessageBoxIcon.Warning);
        }

        /// <summary>
        /// 错误
        /// </summary>
        public static void ShowErrorMessage(string shdr)
        {
            MessageBoxHelper.Show(shdr, Language.LanguageSupport.GetStrByID(2517), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 警告
        /// </summary>
        public static void ShowNoticeMessage(string shdr)
        {
            // The caller's text is shown unchanged; ShowNoticeMessage and ShowInfoAlert use the
            // same title ID and icon, so they display identically.
            MessageBoxHelper.Show(shdr, Language.LanguageSupport.GetStrByID(625), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// 信息
        /// </summary>
        public static void ShowInfoAlert(string shdr)
        {
            MessageBoxHelper.Show(shdr, Language.LanguageSupport.GetStrByID(625), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// 获取防伪服务器URL结果显示框
        /// </summary>
        public static DialogResult ShowStatusDialog()
        {
            var DIALOGRESULT = System.Windows.Forms.DialogResult.OK;
            // With neither result pending, Cancel is returned without showing anything, letting
            // callers tell a skipped dialog from a shown one.
            if (!AppState.StateFlags.ServerUrlResultPending && !AppState.StateFlags.UpdateResultPending)
            {
                DIALOGRESULT = System.Windows.Forms.DialogResult.Cancel;
                return DIALOGRESULT;
            }
            var str = String.Empty;

            // Both pending gives two labelled lines, server URL then enterprise URL; one pending
            // gives that text alone, unlabelled.
            if (AppState.StateFlags.ServerUrlResultPending && AppState.StateFlags.UpdateResultPending)
            {
                str = "防伪服务器URL:\t" + AppState.StateFlags.ServerUrlResultText + Environment.NewLine + "企业版防伪服务器URL:" + AppState.StateFlags.UpdateResultText;
            }
            else if (AppState.StateFlags.ServerUrlResultPending)
            {
                str = AppState.StateFlags.ServerUrlResultText;
            }
            else if (AppState.StateFlags.UpdateResultPending)
            {
                str = AppState.StateFlags.UpdateResultText;
            }

            if (ShowExtraInfo)
            {
                str += "\n请在MC应用服务器中升级防伪接口配置中相应升级获取";
            }
            DIALOGRESULT =MessageBoxHelper.Show(str, Language.LanguageSupport.GetStrByID(625), MessageBoxButtons.OK,
            MessageBoxIcon.Asterisk);

            return DIALOGRESULT;
        }
    }
}
