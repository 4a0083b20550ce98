/*
 * Turns XML documents into field dictionaries that are queued on the shared lists
 * RuntimeSettings.PendingRecords and RuntimeSettings.ProcessedRecords, and builds reply XML
 * documents. Each of the three import methods runs only under its own StringLookup flag. Two of
 * them Base64-decode a payload and parse it as a second XML document, and the third looks up rows
 * through invoiceRepository. BuildReportXml and CreateEmptyXml produce the same skeleton: a
 * declaration, a root, two fixed children and a container holding two list nodes. Every public
 * method logs and swallows its exceptions, so callers never see a failure directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml;
using Alritec.Framework.Plugin.Core.Util;
using App.Logging;
using TaxCardAccess;
using TaxDeviceConfig;
using TaxInvoiceSync;

namespace InvoiceXml
{
	internal partial class InvoiceXmlHandler
	{
		/// <summary>
		/// Runs only when flag 0x2C8 is clear. It reads the first element of one tag as Base64,
		/// parses the decoded text as XML, and walks the children of the first element of a second
		/// tag. A child whose name matches gives a record once three fields are found; the source
		/// index and name are then added, giving five entries, and the record is queued. A record
		/// with fewer than three recognised fields is dropped.
		/// </summary>
		public void ImportEncodedRecords(XmlDocument document, string sourceName, int sourceIndex)
		{
			if (!StringLookup.StringTable.IsSet(0x2C8))
			{
				if (document != null)
				{
					try
					{
						XmlNodeList elementsByTagName = document.GetElementsByTagName(StringLookup.StringTable.Get(0x9C2A));
						// If no element has the tag, the indexer returns null and InnerText
						// throws. Invalid Base64 throws FormatException. Either way the catch
						// below ends the whole import.
						byte[] array = Convert.FromBase64String(elementsByTagName[0].InnerText);
						XmlDocument xmlDocument = new XmlDocument();
						// With no resolver, LoadXml does not fetch external DTDs or entities named
						// by the decoded payload.
						xmlDocument.XmlResolver = null;
						xmlDocument.LoadXml(ToolUtil.GetString(array));
						XmlNodeList elementsByTagName2 = xmlDocument.GetElementsByTagName(StringLookup.StringTable.Get(0x693C))[0].ChildNodes;
						if (elementsByTagName2 != null)
						{
							new TaxCardRepository();
							foreach (object obj in elementsByTagName2)
							{
								XmlNode xmlNode = (XmlNode)obj;
								// A new dictionary is made for every child, but only children
								// whose name matches are filled and queued.
								Dictionary<string, object> dictionary = new Dictionary<string, object>();
								if (string.Equals(xmlNode.Name, StringLookup.StringTable.Get(0x650E), StringComparison.CurrentCultureIgnoreCase))
								{
									XmlNodeList childNodes = xmlNode.ChildNodes;
									if (childNodes != null)
									{
										IEnumerator enumerator2 = childNodes.GetEnumerator();
										try
										{
											while (enumerator2.MoveNext())
											{
												object obj2 = enumerator2.Current;
												XmlNode xmlNode2 = (XmlNode)obj2;
												if (string.Equals(xmlNode2.Name, StringLookup.StringTable.Get(0x6522), StringComparison.CurrentCultureIgnoreCase))
												{
													int value = 0;
													// Non-numeric text leaves this field out, so that
													// record can no longer reach three entries.
													if (int.TryParse(xmlNode2.InnerText, out value))
													{
														dictionary.Add(StringLookup.StringTable.Get(0x6522), value);
													}
												}
												if (string.Equals(xmlNode2.Name, StringLookup.StringTable.Get(0x688E), StringComparison.CurrentCultureIgnoreCase))
												{
													// The value is compared ordinally and
													// case-sensitively, unlike the case-insensitive name
													// checks above. Text matching none of the four
													// branches adds nothing, and the record is then
													// dropped.
													if (xmlNode2.InnerText.Equals(StringLookup.StringTable.Get(0x854)))
													{
														dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x694A));
													}
													else if (xmlNode2.InnerText.Equals(StringLookup.StringTable.Get(0xB3A)))
													{
														dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x6950));
													}
													else if (xmlNode2.InnerText.Equals(StringLookup.StringTable.Get(0xA5EA)) || xmlNode2.InnerText.Equals(51.ToString()))
													{
														dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x696E));
													}
													else if (xmlNode2.InnerText.Equals(StringLookup.StringTable.Get(0x9C14)) || xmlNode2.InnerText.Equals(41.ToString()))
													{
														dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x6962));
													}
												}
												if (string.Equals(xmlNode2.Name, StringLookup.StringTable.Get(0x6516), StringComparison.CurrentCultureIgnoreCase))
												{
													dictionary.Add(StringLookup.StringTable.Get(0x6516), xmlNode2.InnerText);
												}
												// The count reaches three only when all three
												// distinct fields are present. The break stops
												// reading further children, so a repeated field
												// after that point is ignored. A repeated field
												// before that point makes Add throw, which the catch
												// below turns into the end of the import.
												if (dictionary.Count >= 3)
												{
													dictionary.Add(StringLookup.StringTable.Get(0x6882), sourceIndex);
													dictionary.Add(StringLookup.StringTable.Get(0x689A), sourceName);
													RuntimeSettings.PendingRecords.Add(dictionary);
													break;
												}
											}
										}
										finally
										{
											// Disposes the enumerator when it supports
											// IDisposable, as a foreach would.
											IDisposable disposable;
											if ((disposable = (enumerator2 as IDisposable)) != null)
											{
												disposable.Dispose();
											}
										}
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Records queued before the failure stay in PendingRecords. Those after it
						// are not read.
						FileLogger.LogSafe(StringLookup.StringTable.Get(0xBBB2) + ex.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Runs only when flag 0x2CC is set, the opposite sense from the other two import methods.
		/// It finds the first element of a tag whose type-like attribute matches a value, decodes
		/// another of its attributes as Base64 XML, and turns the children of each matching inner
		/// element into records. A record is complete at two fields; the caller's status, the index
		/// and the name are then added.
		/// </summary>
		public void ImportAttributeRecords(XmlDocument document, string status, string sourceName, int sourceIndex)
		{
			if (StringLookup.StringTable.IsSet(0x2CC))
			{
				if (document != null)
				{
					try
					{
						XmlNodeList elementsByTagName = document.GetElementsByTagName(StringLookup.StringTable.Get(0x9C8C));
						string text = string.Empty;
						for (int i = 0; i < elementsByTagName.Count; i++)
						{
							// If an element lacks this attribute, the indexer returns null and
							// .Value throws, which ends the import through the catch.
							if (elementsByTagName[i].Attributes[StringLookup.StringTable.Get(0x2E5A)].Value.Equals(StringLookup.StringTable.Get(0x9C2A), StringComparison.CurrentCultureIgnoreCase))
							{
								if (elementsByTagName[i].Attributes[StringLookup.StringTable.Get(0x9CAA)] != null)
								{
									text = elementsByTagName[i].Attributes[StringLookup.StringTable.Get(0x9CAA)].Value;
								}
								if (!string.IsNullOrEmpty(text))
								{
									byte[] array = Convert.FromBase64String(text);
									// An empty decoded payload is skipped without parsing.
									if (array != null && array.Length >= 1)
									{
										string @string = ToolUtil.GetString(array);
										XmlDocument xmlDocument = new XmlDocument();
										xmlDocument.XmlResolver = null;
										xmlDocument.LoadXml(@string);
										XmlNodeList elementsByTagName2 = xmlDocument.GetElementsByTagName(StringLookup.StringTable.Get(0xA95C));
										if (elementsByTagName2 != null && elementsByTagName2.Count >= 1)
										{
											for (int j = 0; j < elementsByTagName2.Count; j++)
											{
												XmlNodeList childNodes = elementsByTagName2[j].ChildNodes;
												if (childNodes != null && childNodes.Count >= 1)
												{
													Dictionary<string, object> dictionary = new Dictionary<string, object>();
													for (int k = 0; k < childNodes.Count; k++)
													{
														// Inner children are told apart by the same
														// attribute. A child without it throws, which aborts
														// every remaining record.
														if (childNodes[k].Attributes[StringLookup.StringTable.Get(0x2E5A)].Value.Equals(StringLookup.StringTable.Get(0xA976), StringComparison.CurrentCultureIgnoreCase))
														{
															dictionary.Add(StringLookup.StringTable.Get(0x6516), childNodes[k].InnerText);
														}
														if (childNodes[k].Attributes[StringLookup.StringTable.Get(0x2E5A)].Value.Equals(StringLookup.StringTable.Get(0xA982), StringComparison.CurrentCultureIgnoreCase))
														{
															int value = 0;
															if (int.TryParse(childNodes[k].InnerText, out value))
															{
																dictionary.Add(StringLookup.StringTable.Get(0x6522), value);
															}
														}
														// The status comes from the method argument, not the
														// XML, so every record queued in one call carries
														// the same status.
														if (dictionary.Count >= 2)
														{
															dictionary.Add(StringLookup.StringTable.Get(0x6882), sourceIndex);
															dictionary.Add(StringLookup.StringTable.Get(0x688E), status);
															dictionary.Add(StringLookup.StringTable.Get(0x689A), sourceName);
															RuntimeSettings.PendingRecords.Add(dictionary);
															break;
														}
													}
												}
											}
										}
									}
								}
								// Only the first matching element is handled, even when it has no
								// payload attribute or its payload yields no records.
								break;
							}
						}
					}
					catch (Exception ex)
					{
						FileLogger.LogSafe(StringLookup.StringTable.Get(0xB7CA) + ex.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Runs only when flag 0x2D0 is clear. It takes a key from GetFirstNodeText and fetches
		/// rows through invoiceRepository.SelectInvoiceRows. It maps each row to a dictionary
		/// queued on ProcessedRecords, not PendingRecords. An empty key, no rows or a null document
		/// are each logged and add nothing.
		/// </summary>
		public void ImportDataRows(XmlDocument document, string sourceName, int sourceIndex)
		{
			if (!StringLookup.StringTable.IsSet(0x2D0))
			{
				if (document != null)
				{
					try
					{
						string text = this.GetFirstNodeText(document);
						if (!string.IsNullOrEmpty(text))
						{
							DataRow[] array = this.invoiceRepository.SelectInvoiceRows(text);
							if (array != null && array.Length >= 1)
							{
								// Logs the row count together with the key used.
								FileLogger.LogMessage(StringLookup.StringTable.Get(0xBC56) + array.Length + StringLookup.StringTable.Get(0xBC94) + text);
								foreach (DataRow dataRow in array)
								{
									Dictionary<string, object> dictionary = new Dictionary<string, object>();
									dictionary.Add(StringLookup.StringTable.Get(0x6516), dataRow[StringLookup.StringTable.Get(0x6516)]);
									int value = 0;
									// A DBNull column turns into an empty string, so TryParse
									// fails. Such a row is still queued, only without the numeric
									// key.
									if (int.TryParse(dataRow[StringLookup.StringTable.Get(0xAED2)].ToString(), out value))
									{
										dictionary.Add(StringLookup.StringTable.Get(0x6522), value);
									}
									// The status column is compared as text. The values 2, 0, 11,
									// 12, 42, 51 and 41 each map to a table string. Any other
									// value is stored as the raw column object, not as a string.
									if (dataRow[StringLookup.StringTable.Get(0xAEDE)].ToString().Equals(2.ToString()))
									{
										dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x6950));
									}
									else if (dataRow[StringLookup.StringTable.Get(0xAEDE)].ToString().Equals(0.ToString()))
									{
										dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x694A));
									}
									else if (dataRow[StringLookup.StringTable.Get(0xAEDE)].ToString().Equals(11.ToString()))
									{
										dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x6956));
									}
									else if (dataRow[StringLookup.StringTable.Get(0xAEDE)].ToString().Equals(12.ToString()))
									{
										dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x695C));
									}
									else if (dataRow[StringLookup.StringTable.Get(0xAEDE)].ToString().Equals(42.ToString()))
									{
										dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x6968));
									}
									else if (dataRow[StringLookup.StringTable.Get(0xAEDE)].ToString().Equals(51.ToString()))
									{
										dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x696E));
									}
									else if (dataRow[StringLookup.StringTable.Get(0xAEDE)].ToString().Equals(41.ToString()))
									{
										dictionary.Add(StringLookup.StringTable.Get(0x688E), StringLookup.StringTable.Get(0x6962));
									}
									else
									{
										dictionary.Add(StringLookup.StringTable.Get(0x688E), dataRow[StringLookup.StringTable.Get(0xAEDE)]);
									}
									dictionary.Add(StringLookup.StringTable.Get(0x689A), sourceName);
									dictionary.Add(StringLookup.StringTable.Get(0x6882), sourceIndex);
									if (dictionary.Count >= 4)
									{
										RuntimeSettings.ProcessedRecords.Add(dictionary);
									}
								}
							}
							else
							{
								FileLogger.LogMessage(StringLookup.StringTable.Get(0xBCAE) + text);
							}
						}
						else
						{
							FileLogger.LogMessage(StringLookup.StringTable.Get(0xBC16));
						}
					}
					catch (Exception ex)
					{
						// An exception in any row stops the remaining rows. Rows already added
						// stay on ProcessedRecords.
						FileLogger.LogSafe(StringLookup.StringTable.Get(0xBD02) + ex.ToString());
					}
				}
				else
				{
					FileLogger.LogMessage(StringLookup.StringTable.Get(0xBBDC));
				}
			}
		}

		/// <summary>
		/// Builds the reply skeleton and fills its two lists. Each code becomes one element under
		/// the first list, and each record becomes one element with four children under the second.
		/// Each record dictionary must hold the two lookup keys, and also the source-name key in
		/// offline mode; a missing key throws KeyNotFoundException. After any exception, the
		/// document built so far is logged and still returned, so callers may receive a partial
		/// document.
		/// </summary>
		public XmlDocument BuildReportXml(List<string> codes, List<Dictionary<string, string>> records)
		{
			XmlDocument xmlDocument = new XmlDocument();
			new InvoiceManager();
			TaxCardRepository taxCardRepository = new TaxCardRepository();
			try
			{
				XmlDeclaration xmlDeclaration = xmlDocument.CreateXmlDeclaration(StringLookup.StringTable.Get(0x429A), StringLookup.StringTable.Get(0x160A), "");
				xmlDocument.AppendChild(xmlDeclaration);
				XmlNode xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0xBD24), "");
				xmlDocument.AppendChild(xmlNode);
				XmlNode xmlNode2 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0x652E), "");
				xmlNode2.InnerText = StringLookup.StringTable.Get(0x6464);
				xmlNode.AppendChild(xmlNode2);
				XmlNode xmlNode3 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0x653A), "");
				xmlNode3.InnerText = StringLookup.StringTable.Get(0xBD30);
				xmlNode.AppendChild(xmlNode3);
				XmlNode xmlNode4 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0x6D88), "");
				xmlNode.AppendChild(xmlNode4);
				XmlNode xmlNode5 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0x6DBC), "");
				xmlNode4.AppendChild(xmlNode5);
				XmlNode xmlNode6 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0x6DDA), "");
				xmlNode4.AppendChild(xmlNode6);
				// A null codes list throws here and leaves the document with only its empty
				// skeleton.
				using (List<string>.Enumerator enumerator = codes.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string text = enumerator.Current;
						XmlNode xmlNode7 = xmlDocument.CreateElement(StringLookup.StringTable.Get(0x6812));
						xmlNode7.InnerText = text;
						xmlNode5.AppendChild(xmlNode7);
					}
				}
				using (List<Dictionary<string, string>>.Enumerator enumerator2 = records.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						Dictionary<string, string> dictionary = enumerator2.Current;
						// Looks up a local value from the record's text and numeric fields. The
						// lookup runs before the offline check, so it runs for every record.
						string text2 = taxCardRepository.FindLocalValue(dictionary[StringLookup.StringTable.Get(0x6516)], dictionary[StringLookup.StringTable.Get(0x6522)]);
						XmlNode xmlNode8 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0x650E), "");
						xmlNode6.AppendChild(xmlNode8);
						XmlNode xmlNode9 = xmlDocument.CreateElement(StringLookup.StringTable.Get(0x6516));
						xmlNode9.InnerText = dictionary[StringLookup.StringTable.Get(0x6516)];
						xmlNode8.AppendChild(xmlNode9);
						XmlNode xmlNode10 = xmlDocument.CreateElement(StringLookup.StringTable.Get(0x6522));
						xmlNode10.InnerText = dictionary[StringLookup.StringTable.Get(0x6522)];
						xmlNode8.AppendChild(xmlNode10);
						XmlNode xmlNode11 = xmlDocument.CreateElement(StringLookup.StringTable.Get(0x652E));
						xmlNode11.InnerText = StringLookup.StringTable.Get(0x62E0);
						xmlNode8.AppendChild(xmlNode11);
						XmlNode xmlNode12 = xmlDocument.CreateElement(StringLookup.StringTable.Get(0x653A));
						// In offline mode the record's source name is written. Otherwise the
						// looked-up value is written, or a fixed table string when that value is
						// blank.
						if (RuntimeSettings.IsOfflineMode)
						{
							xmlNode12.InnerText = dictionary[StringLookup.StringTable.Get(0x689A)];
						}
						else if (string.IsNullOrWhiteSpace(text2))
						{
							xmlNode12.InnerText = StringLookup.StringTable.Get(0xBD3C);
						}
						else
						{
							xmlNode12.InnerText = text2;
						}
						xmlNode8.AppendChild(xmlNode12);
					}
				}
				FileLogger.LogMessage(StringLookup.StringTable.Get(0xBD54) + xmlDocument.InnerXml);
			}
			catch (Exception ex)
			{
				FileLogger.LogSafe(StringLookup.StringTable.Get(0xBD7C) + ex.ToString());
			}
			return xmlDocument;
		}

		/// <summary>
		/// Gives the same declaration and root layout as BuildReportXml, but with different texts
		/// for the two leading children, different names for the two list containers, and no
		/// entries.
		/// </summary>
		public XmlDocument CreateEmptyXml()
		{
			XmlDocument xmlDocument = new XmlDocument();
			try
			{
				XmlDeclaration xmlDeclaration = xmlDocument.CreateXmlDeclaration(StringLookup.StringTable.Get(0x429A), StringLookup.StringTable.Get(0x160A), "");
				xmlDocument.AppendChild(xmlDeclaration);
				XmlNode xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0xBD24), "");
				xmlDocument.AppendChild(xmlNode);
				XmlNode xmlNode2 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0x652E), "");
				xmlNode2.InnerText = StringLookup.StringTable.Get(0x62E0);
				xmlNode.AppendChild(xmlNode2);
				XmlNode xmlNode3 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0x653A), "");
				xmlNode3.InnerText = StringLookup.StringTable.Get(0xBDA8);
				xmlNode.AppendChild(xmlNode3);
				XmlNode xmlNode4 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0x6D88), "");
				xmlNode.AppendChild(xmlNode4);
				XmlNode xmlNode5 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0xBDB6), "");
				xmlNode4.AppendChild(xmlNode5);
				XmlNode xmlNode6 = xmlDocument.CreateNode(XmlNodeType.Element, StringLookup.StringTable.Get(0xBDCA), "");
				xmlNode4.AppendChild(xmlNode6);
			}
			catch (Exception ex)
			{
				FileLogger.LogSafe(StringLookup.StringTable.Get(0xBD7C) + ex.ToString());
			}
			return xmlDocument;
		}

		/// <summary>
		/// Removes the first element of one tag from its parent and returns the same document
		/// instance, changed in place. A document without that tag comes back unchanged. A null
		/// document throws inside the try, is logged, and null is returned.
		/// </summary>
		public XmlDocument RemoveFirstNode(XmlDocument document)
		{
			try
			{
				XmlNodeList elementsByTagName = document.GetElementsByTagName(StringLookup.StringTable.Get(0xB02C));
				if (elementsByTagName != null && elementsByTagName.Count > 0)
				{
					XmlNode xmlNode = elementsByTagName[0];
					xmlNode.ParentNode.RemoveChild(xmlNode);
				}
			}
			catch (Exception ex)
			{
				FileLogger.LogSafe(StringLookup.StringTable.Get(0xBDDC) + ex.ToString());
			}
			return document;
		}
	}
}
