/*
 * Renders a bound data value as a Code128 barcode image on a print layout. Load looks up the value
 * for the DataBind key in a record dictionary and stores it through PrintContent, whose setter
 * keeps only non-null strings shorter than 500 characters and turns anything else into an empty
 * string. Draw then encodes BarcodeText in Code128 subset C and scales the resulting image into
 * the control's rectangle. Draw only shows the text that the most recent Load left behind.
 * ToXmlNode saves the binding so it is kept with the layout.
 */
using Alritec.Framework.Plugin.Core.Controls.PrintControl;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Design;

namespace BarcodePrint
{
    /// <summary>
    /// 条码打印
    /// </summary>
    internal class Code128BarcodeField : AlritecPrintControl
    {
        #region 属性设置器
        protected Font LabelFont;				//标签字体
        protected string ExtraText;
        protected string DataBindKey;			//绑定的字段名
        protected string BarcodeText;    //实际要打印的内容
        /// <summary>
        /// Passed to the barcode generator as its Height; the constructor sets it to 50.
        /// </summary>
        protected uint BarHeight;
        #endregion 属性设置器End

        /// <summary>
        /// 构造函数
        /// </summary>
        public Code128BarcodeField()
            : base()
        {
            ExtraText = String.Empty;
            DataBindKey = String.Empty;
            BarcodeText = String.Empty;

            LabelFont = new Font("Arial", 9);
            BarHeight = 50;
        }

        #region XmlNode
        /// <summary>
        /// 创建Xml节点
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public override System.Xml.XmlElement CreateXmlElement(System.Xml.XmlDocument doc)
        {
            System.Xml.XmlElement xmlele = doc.CreateElement("Code128");
            return xmlele;
        }
        #endregion 创建Xml节点End

        #region Draw
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="g"></param>
        /// <param name="Isview"></param>
        protected override void Draw(PointF pt, Graphics g, bool Isview)
        {
            // Nothing is drawn when printing is off, when no field is bound, or when the last Load
            // left the content empty.
            if (!_isPrint || DataBind == String.Empty || string.IsNullOrEmpty(PrintContent))
                return;

            // The barcode image is stretched to the control's width and height, which are
            // truncated to whole numbers.
            RectangleF rcDest = new RectangleF(absoluteLocation, new Size((int)this.Width, (int)this.Height));

            #region Code128
            Code128 c = new Code128();
            c.Height = BarHeight;
            c.ValueFont = LabelFont;
            c.Magnify = 0;
            Image img = c.GetCodeImage(BarcodeText, Code128.Encode.Code128C);
            g.DrawImage(img, rcDest);
            // Each Draw call builds a new image, so it is disposed as soon as it has been drawn.
            img.Dispose();
            #endregion Code128 End

        }
        #endregion 绘制End

        #region Load
        /// <summary>
        /// 装载
        /// </summary>
        /// <param name="dic"></param>
        protected override void Load(Dictionary<string, object> dic)
        {
            // Cleared first, so a record without the bound key prints nothing instead of the
            // previous record's value.
            PrintContent = string.Empty;

            if (DataBind.Length > 0 && dic.ContainsKey(DataBind))
            {
                object obj = dic[DataBind];
                // A value that is not a string gives null here, and the PrintContent setter stores
                // that as an empty string.
                PrintContent = obj as string;
            }
        }
        #endregion Load End

        public IntPtr Bytes2IntPtr(byte[] b)
        {
            // For a byte, Marshal.SizeOf returns 1, so length equals b.Length. An empty array
            // throws here when b[0] is read.
            int length = Marshal.SizeOf(b[0]) * b.Length;//获得要分配的非托管内存的大小
            //分配非托管内存
            IntPtr ptr = Marshal.AllocHGlobal(length);
            //将托管数组中的数据复制到刚分配的非托管数组中去
            Marshal.Copy(b, 0, ptr, b.Length);
            // The caller owns the unmanaged block and must release it with Marshal.FreeHGlobal.
            return ptr;
        }

        #region properties
        /// <summary>
        /// 控件的值绑定字段
        /// 
        /// </summary>
        public string DataBind
        {
            get
            {
                return DataBindKey;
            }
            set
            {
                DataBindKey = value;
            }
        }


        /// <summary>
        /// 转化成XML
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public override System.Xml.XmlElement ToXmlNode(System.Xml.XmlDocument doc)
        {
            System.Xml.XmlElement ele = base.ToXmlNode(doc);
            // The DataBind attribute is written only when a field is bound.
            if (this != null && this.DataBind != string.Empty)
            {
                ele.SetAttribute("DataBind", this.DataBind);
            }
            return ele;
        }
        #endregion 属性设置器End

        /// <summary>
        /// 需要打印的内容
        /// </summary>
        [Description("要打印的字符 在打印的时候临时计算")]
        public string PrintContent { get { return BarcodeText; } protected set { if (value != null && value.Length < 500) BarcodeText = value; else BarcodeText = ""; } }
    }
}
