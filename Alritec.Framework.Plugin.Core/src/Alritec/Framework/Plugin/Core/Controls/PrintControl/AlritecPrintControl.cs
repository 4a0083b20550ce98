using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace Alritec.Framework.Plugin.Core.Controls.PrintControl
{
    /// <summary>
    /// A field of a print template: placed at Location with a Width and Height, filled from a
    /// record by Load and painted by Draw.
    /// </summary>
    public abstract class AlritecPrintControl
    {
        /// <summary>Set while the field is printed with data, not shown in a designer.</summary>
        protected bool _isPrint;

        /// <summary>The field's top-left corner on the page: the page origin plus Location.</summary>
        protected PointF absoluteLocation;

        public PointF Location { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        /// <summary>Creates the template element the field is saved under.</summary>
        public abstract XmlElement CreateXmlElement(XmlDocument doc);

        /// <summary>Saves the field: its element with its place and size.</summary>
        public virtual XmlElement ToXmlNode(XmlDocument doc)
        {
            XmlElement ele = CreateXmlElement(doc);
            ele.SetAttribute("X", Location.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
            ele.SetAttribute("Y", Location.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
            ele.SetAttribute("Width", Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
            ele.SetAttribute("Height", Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return ele;
        }

        protected abstract void Draw(PointF pt, Graphics g, bool Isview);

        protected abstract void Load(Dictionary<string, object> dic);

        /// <summary>Prints the field for one record on a page whose origin is pt.</summary>
        public void Print(Graphics g, PointF pt, Dictionary<string, object> record)
        {
            _isPrint = true;
            Load(record);
            absoluteLocation = new PointF(pt.X + Location.X, pt.Y + Location.Y);
            Draw(pt, g, false);
        }
    }
}
