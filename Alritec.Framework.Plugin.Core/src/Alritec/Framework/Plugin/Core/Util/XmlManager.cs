using System.Xml;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>Edits the program's XML files (log configurations).</summary>
    public static class XmlManager
    {
        /// <summary>
        /// Sets an attribute of the node the XPath names (from the document element) and saves the file;
        /// a file without that node is left as it is.
        /// </summary>
        public static void SetNodeAttribute(string fileName, string xpath, string attributeName, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            XmlElement node = doc.DocumentElement.SelectSingleNode(xpath) as XmlElement;
            if (node == null)
            {
                return;
            }
            node.SetAttribute(attributeName, value);
            doc.Save(fileName);
        }
    }
}
