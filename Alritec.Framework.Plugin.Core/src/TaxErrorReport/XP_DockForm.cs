/*
 * Holds three small UI pieces: a dock panel that keeps a trimmed text value and turns an
 * error-info object into an XML report, a mutable hide flag, and a modal yes/no dialog. The
 * panel's BuildErrorXml reads many fields of the info object plus the tax-card instance's machine
 * type and tax code. It builds a fixed element tree and returns it as a string, or returns an
 * empty string after reporting an exception. The dialog hands back DialogResult.Yes or No through
 * its two button handlers.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Security.Cryptography;
using Alritec.Framework.Plugin.Core;
using System.Xml;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;

namespace TaxErrorReport
{
    internal class TaxErrorPanel : Alritec.Framework.Plugin.Core.Controls.DockForm
    {
        /// <summary>
        /// Trimmed text stored by SetCachedText; starts empty and is not used by the XML report.
        /// </summary>
        private string m_user;

        
        /// <summary>
        /// 构造函数。
        /// </summary>
        public TaxErrorPanel()
        {
            m_user = string.Empty;
        }



        /// <summary>
        ///设置
        /// </summary>
        public void SetCachedText(string user)
        {
            // A null argument throws here, so callers must pass a string; outer whitespace is
            // dropped before storing.
            m_user = user.Trim();
        }

        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public string GetCachedText()
        {
            // Trims again on read, so the result never has outer whitespace and is empty until a
            // value is set.
            string user = m_user.Trim();
            return user;
        }
        /// <summary>
        /// Builds the elements detached and attaches the root to the document only at the end, so
        /// InnerXml yields just that tree with no XML declaration. Every text field is trimmed, so
        /// a null field throws NullReferenceException; the catch turns that into an empty return
        /// value, which callers should treat as failure. The info object is also changed, because
        /// its MachineInfo is overwritten.
        /// </summary>
        public string BuildErrorXml(Alritec.Framework.Plugin.Core.MessageDlg.Model.Fwsk_ErrInfo info)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement XmlRoot = xmlDoc.CreateElement("XmlRoot");

                // First section: host environment values, copied as trimmed text in the order OS,
                // CPU, total memory, valid memory.
                XmlElement elementPZCJ = xmlDoc.CreateElement("STARTUP_ENVIRONMENT");

                XmlElement xeOperatingsystem = xmlDoc.CreateElement("OS");
                xeOperatingsystem.InnerText = info.OpSystem.Trim();
                elementPZCJ.AppendChild(xeOperatingsystem);
                XmlElement xeCpu = xmlDoc.CreateElement("CPU");
                xeCpu.InnerText = info.Cpu.Trim();
                elementPZCJ.AppendChild(xeCpu);
                XmlElement xeTotalmem = xmlDoc.CreateElement("MEMORY_TOTAL");
                xeTotalmem.InnerText = info.TotalMem.Trim();
                elementPZCJ.AppendChild(xeTotalmem);
                var xeValidmem = xmlDoc.CreateElement("MEMORY_VALID");
                xeValidmem.InnerText = info.ValidMem.Trim();
                elementPZCJ.AppendChild(xeValidmem);

                XmlRoot.AppendChild(elementPZCJ);

                // Second section: registration and firm details; its TAX_NUMBER comes from
                // info.TaxCode, separate from the feedback section's TAX_NUMBER taken from
                // info.Tax.
                XmlElement elementFWBB = xmlDoc.CreateElement("ELEMENT_PLUGIN");
                XmlElement xeVerName = xmlDoc.CreateElement("VERSION_NAME");
                xeVerName.InnerText = info.VerName.Trim();
                elementFWBB.AppendChild(xeVerName);
                XmlElement xeRegVer = xmlDoc.CreateElement("REGISTER_VERSION");
                xeRegVer.InnerText = info.RegVer.Trim();
                elementFWBB.AppendChild(xeRegVer);
                XmlElement xeRegZone = xmlDoc.CreateElement("REGISTER_DOMAIN");
                xeRegZone.InnerText = info.RegZone.Trim();
                elementFWBB.AppendChild(xeRegZone);
                XmlElement xeRegSerial = xmlDoc.CreateElement("REGISTRANT_SERIAL");
                xeRegSerial.InnerText = info.RegSerial.Trim();
                elementFWBB.AppendChild(xeRegSerial);
                XmlElement xeRegCode = xmlDoc.CreateElement("REGISTRATION_CODE");
                xeRegCode.InnerText = info.RegCode.Trim();
                elementFWBB.AppendChild(xeRegCode);
                XmlElement xeTaxCode = xmlDoc.CreateElement("TAX_NUMBER");
                xeTaxCode.InnerText = info.TaxCode.Trim();
                elementFWBB.AppendChild(xeTaxCode);
                XmlElement xeCorpName = xmlDoc.CreateElement("FIRM_NAME");
                xeCorpName.InnerText = info.CorpName.Trim();
                elementFWBB.AppendChild(xeCorpName);
                XmlElement xeCorpAddr = xmlDoc.CreateElement("FIRM_ADDRESS");
                xeCorpAddr.InnerText = info.CorpAddress.Trim();
                elementFWBB.AppendChild(xeCorpAddr);
                XmlElement xeCorpTel = xmlDoc.CreateElement("FIRM_MOBILE");
                xeCorpTel.InnerText = info.CorpTelephone.Trim();
                elementFWBB.AppendChild(xeCorpTel);

                XmlElement xeMachType = xmlDoc.CreateElement("TERMINAL_TYPE");
                XmlElement xeMachcode;
                // Only the terminal type text depends on this check: "DSK" when the tax card
                // reports the DSK machine value, otherwise "KP". The chained assignment also
                // writes that text back into info.MachineInfo. Both branches emit
                // TERMINAL_QUANTITY from MachCount.
                if (TaxCardInstance.Machine == (int)Alritec.Framework.Plugin.Core.SKPService.BLL.SKP_BLL.emMachine.emMachDSK)
                {
                    xeMachType.InnerText = info.MachineInfo = "DSK";
                    xeMachcode = xmlDoc.CreateElement("TERMINAL_QUANTITY");
                    xeMachcode.InnerText = info.MachCount.Trim();
                }
                else
                {
                    xeMachType.InnerText = info.MachineInfo = "KP";
                    xeMachcode = xmlDoc.CreateElement("TERMINAL_QUANTITY");
                    xeMachcode.InnerText = info.MachCount.Trim();
                }
                elementFWBB.AppendChild(xeMachType);
                elementFWBB.AppendChild(xeMachcode);
                XmlRoot.AppendChild(elementFWBB);

                XmlElement elementDLSJ = xmlDoc.CreateElement("ERROR_INFO");
                XmlElement xeOpItem = xmlDoc.CreateElement("ERROR_DATE");
                xeOpItem.InnerText = info.OpItem.Trim();
                elementDLSJ.AppendChild(xeOpItem);
                XmlElement xeErrCode = xmlDoc.CreateElement("ERROR_NUMBER");
                xeErrCode.InnerText = info.ErrCode.Trim();
                elementDLSJ.AppendChild(xeErrCode);
                // FUNCTION is written only when FuncCode parses as a nonzero integer: "12" is
                // kept, while "0", "", null or "abc" leave the element out. int.TryParse accepts
                // surrounding whitespace, so " 12 " passes and is stored trimmed as "12".
                int k = 0;
                if (int.TryParse(info.FuncCode, out k) && k != 0)
                {
                    XmlElement xeFuncCode = xmlDoc.CreateElement("FUNCTION");
                    xeFuncCode.InnerText = info.FuncCode.Trim();
                    elementDLSJ.AppendChild(xeFuncCode);
                }
                XmlElement xeErrDesride = xmlDoc.CreateElement("ERROR_DESCRIPTION");
                xeErrDesride.InnerText = info.ErrDesride.Trim();
                elementDLSJ.AppendChild(xeErrDesride);
                XmlElement xeReason = xmlDoc.CreateElement("ERROR_REASON");
                xeReason.InnerText = info.Reason.Trim();
                elementDLSJ.AppendChild(xeReason);

                XmlRoot.AppendChild(elementDLSJ);

                // PROCESSING_RESULT nests three children in order: RESULT_INFO with procedure and
                // solution, OTHER_ADVICE, then FEEDBACK_INFORMATION with contact details.
                XmlElement elementJJFA = xmlDoc.CreateElement("PROCESSING_RESULT");
                XmlElement elementCLXX = xmlDoc.CreateElement("RESULT_INFO");
                XmlElement xeStep = xmlDoc.CreateElement("HANDLING_PROCEDURE");
                xeStep.InnerText = info.Step.Trim();
                elementCLXX.AppendChild(xeStep);
                XmlElement xeResolvent = xmlDoc.CreateElement("SOLUTION");
                xeResolvent.InnerText = info.Resolvent.Trim();
                elementCLXX.AppendChild(xeResolvent);
                elementJJFA.AppendChild(elementCLXX);

                XmlElement xeOtherAdvise = xmlDoc.CreateElement("OTHER_ADVICE");
                xeOtherAdvise.InnerText = info.AddAdvise.Trim();
                elementJJFA.AppendChild(xeOtherAdvise);

                XmlElement elementXXFK = xmlDoc.CreateElement("FEEDBACK_INFORMATION");
                XmlElement xeFkCorp = xmlDoc.CreateElement("ENTERPRISE");
                xeFkCorp.InnerText = info.Corp.Trim();
                elementXXFK.AppendChild(xeFkCorp);
                XmlElement xeFkMan = xmlDoc.CreateElement("CONTACT");
                xeFkMan.InnerText = info.Name.Trim();
                elementXXFK.AppendChild(xeFkMan);
                XmlElement xeFkPost = xmlDoc.CreateElement("POST");
                xeFkPost.InnerText = info.Post.Trim();
                elementXXFK.AppendChild(xeFkPost);
                XmlElement xeFkAdress = xmlDoc.CreateElement("ADRESS");
                xeFkAdress.InnerText = info.Adress.Trim();
                elementXXFK.AppendChild(xeFkAdress);
                XmlElement xeFkEmail = xmlDoc.CreateElement("EMAIL");
                xeFkEmail.InnerText = info.Email.Trim();
                elementXXFK.AppendChild(xeFkEmail);
                XmlElement xeFkTel = xmlDoc.CreateElement("TEL");
                xeFkTel.InnerText = info.Telephone.Trim();
                elementXXFK.AppendChild(xeFkTel);
                XmlElement xeFkTax = xmlDoc.CreateElement("TAX_NUMBER");
                xeFkTax.InnerText = info.Tax.Trim();
                elementXXFK.AppendChild(xeFkTax);
                elementJJFA.AppendChild(elementXXFK);
                XmlRoot.AppendChild(elementJJFA);

                // SIGNATURE holds a hash that depends only on the tax card's tax code, not on any
                // report field, plus the support mail text.
                XmlElement elementQMXX = xmlDoc.CreateElement("SIGNATURE");

                XmlElement elementMd5 = xmlDoc.CreateElement("MD5");
                // The tax code is joined with a fixed suffix before hashing, so changing either
                // one changes the signature.
                string strMd5 = TaxCardInstance.TaxCode + "<SIGNATURE_SALT>";
                MD5 md5 = MD5.Create();
                // Text becomes bytes via Encoding.Default, so the hash follows the process default
                // encoding. BitConverter gives uppercase hex pairs joined by dashes, and removing
                // the dashes leaves 32 hex characters for MD5's 16 bytes.
                byte[] md5Result = md5.ComputeHash(Encoding.Default.GetBytes(strMd5));
                string strMd5Result = BitConverter.ToString(md5Result).Replace("-", "");
                elementMd5.InnerText = strMd5Result;
                elementQMXX.AppendChild(elementMd5);
                XmlElement elementSupInformation = xmlDoc.CreateElement("SUPPLEMENT");

                elementSupInformation.InnerText = info.SuprtMail.Trim();
                elementQMXX.AppendChild(elementSupInformation);
                XmlRoot.AppendChild(elementQMXX);

                xmlDoc.AppendChild(XmlRoot);
                return xmlDoc.InnerXml;
            }
            catch (Alritec.Framework.Plugin.Core.BaseException ex)
            {
                // Framework exceptions and all others are handled alike: they are reported through
                // HandleError and an empty string is returned instead of rethrowing.
                Alritec.Framework.Plugin.Core.ExceptionHandler.HandleError(ex);
                return string.Empty;
            }
            catch (Exception ex)
            {
                Alritec.Framework.Plugin.Core.ExceptionHandler.HandleError(ex);
                return string.Empty;
            }
        }
    }
}

namespace VisibilityState
{
    /// <summary>
    /// Mutable holder for one hide flag. The parameterless constructor leaves it false, the other
    /// sets it from the argument, and Hide reads and writes the same field.
    /// </summary>
    class VisibilityFlag
    {
        bool m_Hide;
        public VisibilityFlag()
        {

        }
        public VisibilityFlag(bool HideValue)
        {
            this.m_Hide = HideValue;
        }
        public Boolean Hide
        {
            get
            {
                return this.m_Hide;
            }
            set
            {
                this.m_Hide = value;
            }
        }
    }
}

namespace ConfirmDialogs
{
    /// <summary>
    /// Modal confirmation form showing a message beside a picture, with yes and no buttons. Each
    /// button's Click handler sets DialogResult to Yes or No and closes, so the caller sees one of
    /// those two. The form has no control box and stays on top, centred on screen.
    /// </summary>
    internal class ConfirmDialog : System.Windows.Forms.Form
    {
        private Alritec.Framework.Plugin.Core.Controls.AlritecBTN AlritecBTNRef;
        private Alritec.Framework.Plugin.Core.Controls.AlritecBTN AlritecBTN2;
        private Alritec.Framework.Plugin.Core.Controls.AlritecPIC AlritecPIC1;
        private Alritec.Framework.Plugin.Core.Controls.AlritecTXT AlritecTXT1;
        private System.IDisposable components;

        internal ConfirmDialog()
        {
            InitializeComponent();

        }
        /// <summary>
        /// The message goes into the read-only multiline box, which exists only after
        /// InitializeComponent, so these two lines must stay in this order.
        /// </summary>
        internal ConfirmDialog(String Msg)
        {
            InitializeComponent();
            this.AlritecTXT1.Text = Msg;
        }

        /// <summary>
        /// Wired to the "否" button, which is also the CancelButton, so Esc ends here and yields No.
        /// </summary>
        void NoButton_Click(System.Object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.No;
            this.Close();
        }
        /// <summary>
        /// Releases components only on explicit disposal, not on the finalizer path, then lets the
        /// base form free its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Creates and lays out the controls. The picture sits at left and the message box to its
        /// right, anchored on all four sides so it grows with the form. "是" is anchored to the
        /// bottom and "否" keeps a fixed position. The yes button is AcceptButton and the no button
        /// CancelButton, so Enter and Esc reach the same Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.AlritecBTN2 = new Alritec.Framework.Plugin.Core.Controls.AlritecBTN();
            this.AlritecPIC1 = new Alritec.Framework.Plugin.Core.Controls.AlritecPIC();
            this.AlritecTXT1 = new Alritec.Framework.Plugin.Core.Controls.AlritecTXT();
            this.AlritecBTNRef = new Alritec.Framework.Plugin.Core.Controls.AlritecBTN();
            ((System.ComponentModel.ISupportInitialize)(this.AlritecPIC1)).BeginInit();
            this.SuspendLayout();
            // 
            // AlritecBTN2
            // 
            this.AlritecBTN2.Anchor = System.Windows.Forms.AnchorStyles.Bottom; this.AlritecBTN2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.AlritecBTN2.Location = new System.Drawing.Point(86, 139);
            this.AlritecBTN2.Name = "AlritecBTN2";
            this.AlritecBTN2.Size = new System.Drawing.Size(75, 23);
            this.AlritecBTN2.TabIndex = 0;
            this.AlritecBTN2.Text = "是";
            this.AlritecBTN2.UseVisualStyleBackColor = true;
            this.AlritecBTN2.Click += new System.EventHandler(this.YesButton_Click);
            // 
            // AlritecPIC1
            // 
            this.AlritecPIC1.Location = new System.Drawing.Point(2, 12);
            this.AlritecPIC1.Name = "AlritecPIC1";
            this.AlritecPIC1.Size = new System.Drawing.Size(112, 113);
            this.AlritecPIC1.TabIndex = 1;
            this.AlritecPIC1.TabStop = false;
            // 
            // AlritecTXT1
            // 
            this.AlritecTXT1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right))); this.AlritecTXT1.BackColor = System.Drawing.SystemColors.MenuBar;
            this.AlritecTXT1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.AlritecTXT1.Location = new System.Drawing.Point(120, 12);
            this.AlritecTXT1.Multiline = true;
            this.AlritecTXT1.Name = "AlritecTXT1";
            this.AlritecTXT1.ReadOnly = true;
            this.AlritecTXT1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.AlritecTXT1.Size = new System.Drawing.Size(296, 113);
            this.AlritecTXT1.TabIndex = 3;
            // 
            // AlritecBTNRef
            // 
            this.AlritecBTNRef.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.AlritecBTNRef.Location = new System.Drawing.Point(268, 139);
            this.AlritecBTNRef.Name = "AlritecBTNRef";
            this.AlritecBTNRef.Size = new System.Drawing.Size(75, 23);
            this.AlritecBTNRef.TabIndex = 4;
            this.AlritecBTNRef.Text = "否";
            this.AlritecBTNRef.UseVisualStyleBackColor = true;
            this.AlritecBTNRef.Click += new System.EventHandler(this.NoButton_Click);
            // 
            // Form31
            // 
            this.AcceptButton = this.AlritecBTN2;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font; this.CancelButton = this.AlritecBTNRef;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(428, 171);
            this.ControlBox = false;
            this.Controls.Add(this.AlritecBTNRef);
            this.Controls.Add(this.AlritecTXT1);
            this.Controls.Add(this.AlritecPIC1);
            this.Controls.Add(this.AlritecBTN2);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form31";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide; this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "定义窗体";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.AlritecPIC1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Wired to the "是" button; sets Yes and closes. The button's own DialogResult is Cancel,
        /// but Button.OnClick applies that before raising Click, so this assignment wins.
        /// </summary>
        void YesButton_Click(System.Object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.Close();
        }
    }
}
