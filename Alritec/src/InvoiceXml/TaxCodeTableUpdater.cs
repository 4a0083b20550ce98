/*
 * Imports a tax classification code table from a Base64-encoded, compressed XML payload into the
 * local SQLite store, and builds the XML envelope that carries a payload. ImportPayload decodes
 * and parses the payload and compares its version with the local maximum. It then turns each row
 * element into a parameter dictionary paired with a SQL statement taken from StringTable. The
 * statements and dictionaries go to SqliteQueryService.ExecuteUpdates in one call. Error branches
 * set StateFlags.UpdateResultPending and UpdateResultText, and most of them also show a dialog
 * when not silent. BuildRequestXml is separate and reads three instance fields of the partial
 * class.
 */
namespace InvoiceXml
{
    using Alritec.Framework.MainForm;
    using Alritec.Framework.MainForm.UpDown;
    using Alritec.Framework.Plugin.Core;
    using Alritec.Framework.Plugin.Core.Crypto;
    using Alritec.Framework.Plugin.Core.MessageDlg;
    using Alritec.Framework.Plugin.Core.Util;
    using App.Dialogs;
    using App.Logging;
    using AppState;
    using SqliteDataAccess;
    using StringLookup;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    internal partial class InvoiceXmlHandler
    {
        /// <summary>
        /// Static cache shared by every instance; it stays null until GetNodeColumnMap first runs.
        /// </summary>
        private static Dictionary<string, string> nodeColumnMap;

        /// <summary>
        /// Builds the map on the first call and returns the cached map after that. Three entries
        /// pair a name with a separately looked-up column, and fifteen ids map a name to itself.
        /// Dictionary.Add throws ArgumentException if two keys resolve to the same string. Because
        /// the field is assigned only after every Add succeeds, such a failure leaves the cache
        /// null and the next call tries again.
        /// </summary>
        private static Dictionary<string, string> GetNodeColumnMap()
        {
            if (nodeColumnMap == null)
            {
                Dictionary<string, string> map = new Dictionary<string, string>();
                map.Add(StringTable.uQBNJOeZxZ(49588), StringTable.uQBNJOeZxZ(2056));
                map.Add(StringTable.uQBNJOeZxZ(50082), StringTable.uQBNJOeZxZ(50366));
                map.Add(StringTable.uQBNJOeZxZ(50106), StringTable.uQBNJOeZxZ(49600));
                // Elements named by these ids keep their own name as the column name.
                int[] sameNameIds = new int[] { 50098, 50120, 50130, 50140, 50150, 40982, 50162, 50180, 50202, 50216, 50234, 50256, 50270, 50292, 50304 };
                foreach (int id in sameNameIds)
                {
                    string name = StringTable.uQBNJOeZxZ(id);
                    map.Add(name, name);
                }
                nodeColumnMap = map;
            }
            return nodeColumnMap;
        }

        /// <summary>
        /// With silent set, the payload is taken as the Base64 text itself. Otherwise it must be an
        /// XML document whose first element with the looked-up tag carries that text. Three kinds
        /// of payload skip all processing and go to the final else branch: null, empty, or one
        /// whose lower-cased form equals a StringTable value.
        /// </summary>
        public void ImportPayload(string payload, bool silent) // 读取税控分类
        {
            if ((payload != null) && (payload != "") && (payload.ToLower() != StringTable.uQBNJOeZxZ(49892)))
            {
                // Holds the last SPBM text seen, so the empty-BZRQ log line can name a code; it is
                // the current row's code only when SPBM comes before BZRQ in that row.
                string lastCode = "";
                try
                {
                    FileLogger.LogMessage(StringTable.uQBNJOeZxZ(49904) + payload);
                    string encodedData;
                    if (silent)
                    {
                        encodedData = payload;
                    }
                    else
                    {
                        XmlDocument document = new XmlDocument();
                        document.LoadXml(payload);
                        XmlNodeList elementsByTagName = document.GetElementsByTagName(StringTable.uQBNJOeZxZ(28040));
                        // A missing element or one with empty text ends the import with
                        // UpdateResultPending set to false, while the other error branches set it
                        // to true.
                        if ((elementsByTagName == null) || (elementsByTagName.Count < 1) || (elementsByTagName[0].InnerText == ""))
                        {
                            if (!silent)
                            {
                                MessageHelper.MsgWait();
                                MessageDialogs.ShowInfoAlert("服务器正在维护中，请稍后再试。\n" + StateFlags.ProductName + "：平台解码失败，无法获取税收编码表。");
                            }
                            StateFlags.UpdateResultPending = false;
                            StateFlags.UpdateResultText = "服务器正在维护中，请稍后再试。\n" + StateFlags.ProductName + "：平台解码失败，无法获取税收编码表。";
                            FileLogger.LogMessage("下载的服务器品目编码表更新包不存在数据内容！");
                            return;
                        }
                        encodedData = elementsByTagName[0].InnerText;
                    }
                    // The steps run in this order: Base64 to bytes, decompress, bytes to string,
                    // then parse as XML. Any failure in these steps lands in the catch block.
                    byte[] bytes = ToolUtil.FromBase64String(encodedData);
                    byte[] data = ZipUtil.UnCompress(bytes);
                    string xmlText = ToolUtil.GetString(data);
                    FileLogger.LogMessage("PYM_JSON==========\t" + xmlText);
                    XmlDocument contentDocument = new XmlDocument();
                    contentDocument.LoadXml(xmlText);
                    XmlNodeList versionNodes = contentDocument.GetElementsByTagName(StringTable.uQBNJOeZxZ(42898));
                    // Without a version element nothing is written, and the else branch reports a
                    // malformed response.
                    if ((versionNodes != null) && (versionNodes.Count >= 1))
                    {
                        string serverVersion = versionNodes[0].InnerText;
                        SPFLService service = new SPFLService();
                        string localVersion = service.GetMaxBMBBBH();
                        // Only the first version element is read. When IsVersionAtMost holds for
                        // the server and local versions, the method returns with no writes and no
                        // StateFlags change, and it shows a message only when not silent.
                        if (IsVersionAtMost(serverVersion, localVersion))
                        {
                            if (!silent)
                            {
                                MessageDialogs.ShowInfoAlert(StateFlags.ProductName + "：税收分类编码表无需更新。");
                            }
                            return;
                        }
                        // sql and source are parallel lists: source[i] supplies the parameters for
                        // sql[i]. Each Add to one list below is matched by an Add to the other.
                        List<string> sql = new List<string>();
                        List<Dictionary<string, object>> source = new List<Dictionary<string, object>>();
                        XmlNodeList rowNodes = contentDocument.GetElementsByTagName(StringTable.uQBNJOeZxZ(47566));
                        if ((rowNodes != null) && (rowNodes.Count >= 1))
                        {
                            SqliteQueryService queryService = new SqliteQueryService();
                            // Read before any writes; when GetCount returns zero or less, the
                            // status message after the update is skipped.
                            bool isFirstImport = queryService.GetCount() <= 0;
                            List<string> codes = new List<string>();
                            foreach (XmlNode node in rowNodes)
                            {
                                Dictionary<string, object> item = new Dictionary<string, object>();
                                XmlNodeList childNodes = node.ChildNodes;
                                if (childNodes != null)
                                {
                                    // Every row starts with BBH set to the server version and JSBM
                                    // set to empty, and its own fields are added after these.
                                    item.Add("BBH", serverVersion);
                                    item.Add("JSBM", "");
                                    foreach (XmlNode field in childNodes)
                                    {
                                        // Fields containing an ampersand are rewritten in place by
                                        // ExtractNodeText before the switch reads InnerText.
                                        if (field.InnerText.IndexOf("&") > -1)
                                        {
                                            field.InnerText = ExtractNodeText(field);
                                        }
                                        switch (field.Name)
                                        {
                                            case "SPBM":
                                                {
                                                    // One SPBM value fills three columns: the full text
                                                    // as SPFLBM, the TrimTrailingSuffix result as SP_BM,
                                                    // and RemoveLastTwoChars applied to that result as
                                                    // JYM. The SP_BM value is also collected in codes
                                                    // for ShowServiceStatusMessage.
                                                    item.Add("SPFLBM", field.InnerText);
                                                    string shortCode = TrimTrailingSuffix(field.InnerText);
                                                    item.Add("SP_BM", shortCode);
                                                    item.Add("JYM", RemoveLastTwoChars(shortCode));
                                                    codes.Add(shortCode);
                                                    lastCode = field.InnerText;
                                                    continue;
                                                }
                                            case "BZRQ":
                                                {
                                                    if (field.InnerText == "")
                                                    {
                                                        FileLogger.LogSafe("服务器端发来的数据发布时间为空:\n" + lastCode);
                                                    }
                                                    // DateTime.Parse throws FormatException on empty or
                                                    // unparsable text, which ends the whole import in
                                                    // the catch block, so the log line above only
                                                    // records which code was involved.
                                                    item.Add("BZRQ", DateTime.Parse(field.InnerText));
                                                    continue;
                                                }
                                            default:
                                                {
                                                    string column;
                                                    // Any other element is kept only if the map knows
                                                    // its name, and it is stored under the mapped
                                                    // column; unknown elements are dropped. A repeated
                                                    // element name within a row makes Add throw. So does
                                                    // a mapped column that collides with BBH, JSBM,
                                                    // SPFLBM, SP_BM, JYM or BZRQ.
                                                    if ((field.Name != null) && GetNodeColumnMap().TryGetValue(field.Name, out column))
                                                    {
                                                        item.Add(column, field.InnerText);
                                                    }
                                                    continue;
                                                }
                                        }
                                    }
                                    // One statement is queued per row with a child list, even when
                                    // all of that row's children were dropped.
                                    sql.Add(StringTable.uQBNJOeZxZ(50392));
                                    source.Add(item);
                                }
                            }
                            if ((source != null) && (source.Count > 0))
                            {
                                // From here on the list returned by ResolveAllNames is used. It
                                // must keep one dictionary per row, in row order, or sql and
                                // source fall out of step. The clearing and entry statements are
                                // appended after it, so they run after the row statements.
                                source = ResolveAllNames(source);
                            }
                            XmlNodeList entryNodes = contentDocument.GetElementsByTagName(StringTable.uQBNJOeZxZ(50484));
                            // This needs at least one entry node. Without one, the clearing
                            // statement is not queued either.
                            if ((entryNodes != null) && (entryNodes.Count >= 1))
                            {
                                // The clearing statement needs no values, but it still gets an
                                // empty dictionary to keep the two lists aligned.
                                Dictionary<string, object> clearParameters = new Dictionary<string, object>();
                                sql.Add(StringTable.uQBNJOeZxZ(50502));
                                source.Add(clearParameters);
                                foreach (XmlNode entry in entryNodes)
                                {
                                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                                    XmlNodeList entryFields = entry.ChildNodes;
                                    // Entries without child elements queue no statement.
                                    if ((entryFields != null) && (entryFields.Count >= 1))
                                    {
                                        parameters = new Dictionary<string, object>();
                                        foreach (XmlNode entryField in entryFields)
                                        {
                                            string name = entryField.Name;
                                            if (name != null)
                                            {
                                                // Only two element names are recognized, and each is
                                                // stored under its own looked-up parameter name. A
                                                // repeated element in one entry makes Add throw.
                                                if (name == StringTable.uQBNJOeZxZ(50592))
                                                {
                                                    parameters.Add(StringTable.uQBNJOeZxZ(50618), entryField.InnerText);
                                                }
                                                else if (name == StringTable.uQBNJOeZxZ(42484))
                                                {
                                                    parameters.Add(StringTable.uQBNJOeZxZ(50608), entryField.InnerText);
                                                }
                                            }
                                        }
                                        sql.Add(StringTable.uQBNJOeZxZ(50634));
                                        source.Add(parameters);
                                    }
                                }
                            }
                            SqliteQueryService updateService = new SqliteQueryService();
                            // All queued statements are passed in one call. The new version is
                            // recorded only when this returns true and the server version is
                            // non-empty.
                            bool updated = updateService.ExecuteUpdates(sql, source, silent);
                            if ((serverVersion != null) && (serverVersion != "") && updated)
                            {
                                FileLogger.LogMessage("物税平台返回的商品服务编码表最大包号:\t" + serverVersion);
                                SqliteQueryService versionService = new SqliteQueryService();
                                // The version is recorded in two places: in the database through
                                // UpdateValue, and as a property persisted by PropertyUtil.Save.
                                // FormMain.RefreashStatus is called between the two writes.
                                versionService.UpdateValue(serverVersion);
                                FormMain.RefreashStatus();
                                FileLogger.LogMessage("税控机中商品服务编码表最大包号:\t" + serverVersion);
                                PropertyUtil.SetValue(StringTable.uQBNJOeZxZ(39882), serverVersion);
                                PropertyUtil.Save();
                                // Skipped when the table was empty before this import.
                                if (!isFirstImport)
                                {
                                    ShowServiceStatusMessage(codes, silent);
                                }
                            }
                        }
                        else
                        {
                            // The payload had no row elements: nothing is written, no dialog
                            // appears, and the outcome is flagged as pending.
                            StateFlags.UpdateResultPending = true;
                            StateFlags.UpdateResultText = StateFlags.ProductName + StringTable.uQBNJOeZxZ(50776);
                            FileLogger.LogMessage(StringTable.uQBNJOeZxZ(50854));
                        }
                    }
                    else
                    {
                        if (!silent)
                        {
                            MessageHelper.MsgWait();
                            MessageDialogs.ShowErrorMessage(StateFlags.ProductName + "：服务器返回结果格式不正确，未获取到服务端税控分类编码信息，更新失败。");
                        }
                        StateFlags.UpdateResultPending = true;
                        StateFlags.UpdateResultText = StateFlags.ProductName + "：服务器返回结果格式不正确，未获取到服务端税控分类编码信息，更新失败。";
                        FileLogger.LogMessage("下载的服务器品目编码表数据解析失败，无法在数据中找到PYMlist节点。");
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions from decoding, parsing, date parsing or the database call all end
                    // here. If the exception came before ExecuteUpdates, the queued statements are
                    // never run.
                    FileLogger.LogSafe("下载的服务器品目编码表处理异常：" + exception.ToString());
                    if (!silent)
                    {
                        MessageHelper.MsgWait();
                        MessageDialogs.ShowErrorMessage(StateFlags.ProductName + "：下载新的品目码表过程出现异常：" + exception.Message);
                    }
                    StateFlags.UpdateResultPending = true;
                    StateFlags.UpdateResultText = StateFlags.ProductName + "：下载新的品目码表过程出现异常：" + exception.Message;
                }
            }
            else
            {
                if (!silent)
                {
                    MessageHelper.MsgWait();
                    MessageDialogs.ShowErrorMessage(StateFlags.ProductName + "：尝试从服务器获取服务端最新的品目编码失败。");
                }
                StateFlags.UpdateResultPending = true;
                // Unlike the dialog text above, the stored result text comes from StringTable.
                StateFlags.UpdateResultText = StateFlags.ProductName + StringTable.uQBNJOeZxZ(51166);
                FileLogger.LogMessage("获取到的品目编码表不存在有效数据，跳过处理！");
            }
        }

        /// <summary>
        /// Builds a Submission document with fixed Version, SENDER and DataSource values. Under
        /// Extend it adds three instance-field values, the content bytes Base64-encoded under the
        /// same looked-up tag name that ImportPayload reads, and the MD5 hash string of those
        /// bytes. The instance fields are read as they stand at call time.
        /// </summary>
        public string BuildRequestXml(string content)
        {
            byte[] bytes;
            string hashString;
            string encoded;
            XmlDocument document = new XmlDocument();
            // An empty standalone argument leaves the standalone attribute out of the declaration.
            XmlDeclaration newChild = document.CreateXmlDeclaration("1.0", "UTF-8", "");
            document.AppendChild(newChild);
            XmlNode node = document.CreateNode(XmlNodeType.Element, "Submission", "");
            document.AppendChild(node);
            XmlElement element = document.CreateElement("Version");
            element.InnerText = StringTable.uQBNJOeZxZ(51316);
            node.AppendChild(element);
            XmlElement element2 = document.CreateElement("SENDER");
            element2.InnerText = "110";
            node.AppendChild(element2);
            XmlNode node2 = document.CreateNode(XmlNodeType.Element, "Extend", "");
            node.AppendChild(node2);
            XmlElement element3 = document.CreateElement("SBBMC");
            // SBBMC takes firstValue, FPLX takes billingMachineNumber and InvoiceTerminalCode
            // takes branchCode.
            element3.InnerText = firstValue;
            node2.AppendChild(element3);
            XmlElement element4 = document.CreateElement("FPLX");
            element4.InnerText = billingMachineNumber;
            node2.AppendChild(element4);
            XmlElement element5 = document.CreateElement("InvoiceTerminalCode");
            element5.InnerText = branchCode;
            node2.AppendChild(element5);
            XmlElement element6 = document.CreateElement("DataSource");
            element6.InnerText = "3";
            node2.AppendChild(element6);
            // If conversion, hashing or encoding throws, the error is logged and the document is
            // returned as built so far, which can lack the payload and MD5 elements.
            try
            {
                bytes = ToolUtil.GetBytes(content);
                hashString = MD5_Crypt.GetHashString(bytes);
                encoded = Convert.ToBase64String(bytes);
                XmlElement element7 = document.CreateElement(StringTable.uQBNJOeZxZ(28040));
                element7.InnerText = encoded;
                node2.AppendChild(element7);
                XmlElement element8 = document.CreateElement("MD5");
                element8.InnerText = hashString;
                node2.AppendChild(element8);
            }
            catch (Exception exception)
            {
                FileLogger.LogSafe("构造DOC包头时出现异常：" + exception.ToString());
            }
            // InnerXml includes the XML declaration, because it was appended as the document's
            // first child.
            return document.InnerXml;
        }
    }
}
