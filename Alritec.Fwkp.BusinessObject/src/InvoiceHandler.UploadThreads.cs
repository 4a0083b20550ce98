/*
 * Two thread entry points report this installation to a server. Each builds a delimited text
 * record from tax card identity, software id, clock, registry file hash, the first network
 * adapter's MAC address, the product version and a serial value. The record is AES-encrypted under
 * a fresh 32-byte session key, and that key is RSA-encrypted and placed in front before the body
 * is posted to a looked-up URL. UploadTaxRecord uses the shared taxCard, decrypts the reply and,
 * depending on which looked-up answer arrives, saves records, rewrites the card's file hash and
 * clientCode, and appends trace text to defaultText. SendTaxCardInfo uses a newly created card and
 * only sets hasPendingCheck. Both are gated by a lookup flag, swallow every exception, and clear
 * their busy flag in finally.
 */
using System;
using System.Text;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Alritec.FTaxBase;
using Alritec.Framework.Plugin.Core.Http;
using Alritec.Framework.Plugin.Core.Crypto;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Fwkp.BusinessObject
{
    public partial class InvoiceHandler
    {
        //税控服务器处理线程
        private void UploadTaxRecord(object o)
        {
            // When the looked-up flag is false the thread returns at once and isLoggingEnabled is
            // not touched.
            if (ResourceStrings.StringLookup.StsOCF9Kds(352))
            {
                try
                {
                    // Raised before any work and cleared in finally, so it reads true only while
                    // this upload runs, even if a step throws.
                    isLoggingEnabled = true;
                    string szType = o as string;
                    // o must be a string holding an integer. A null string converts to 0, while
                    // non-numeric text throws and the empty catch ends the upload.
                    int intType = Convert.ToInt32(szType);
                    string szSno = "";
                    // szSno is returned through the out parameter and becomes the last field of
                    // the message.
                    string szSbh = GetRegistryFileHash(intType, out szSno);
                    string szClock = taxCard.TaxClock.ToString(ResourceStrings.StringLookup.AJHOYSOkPT(16254));

                    string szMac = "";
                    System.Net.NetworkInformation.NetworkInterface[] nif = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                    // Only the first adapter returned is used. With no adapters the index throws
                    // and the upload stops silently.
                    szMac += nif[0].GetPhysicalAddress().ToString();

                    string msg = "";
                    msg += taxCard.TaxCode;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += taxCard.Machine.ToString();
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += taxCard.RegionCode;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += GetSoftwareId(intType);
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += szClock;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += szSbh;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += szMac;
                    // A different looked-up separator is used between the MAC address and the
                    // version than between the other fields.
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(150);
                    msg += ProductName.innerVersion;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += szSno;

                    // Bytes 0 to 15 of the 32-byte session key become the first AES argument and
                    // bytes 16 to 31 the second.
                    byte[] aes_key = CreateSessionKey();
                    byte[] aes_key1 = new byte[16];
                    System.Array.Copy(aes_key, 0, aes_key1, 0, 16);
                    byte[] aes_key2 = new byte[16];
                    System.Array.Copy(aes_key, 16, aes_key2, 0, 16);
                    byte[] encodeBuffer = Alritec.Framework.Plugin.Core.Crypto.AES_Crypt.Encrypt(Encoding.Default.GetBytes(msg), aes_key1, aes_key2);

                    // The whole 32-byte key, not just one half, is RSA-encrypted so the server can
                    // recover both halves.
                    byte[] aes_key_output = Alritec.Framework.Plugin.Core.Crypto.RSA_Crypt.Encrypt(InvoiceHandler.publicKey_dotnet_2, aes_key);

                    // The body is laid out as the RSA block followed by the AES ciphertext, and
                    // the reply uses the same layout.
                    byte[] body = new byte[encodeBuffer.Length + aes_key_output.Length];
                    System.Array.Copy(aes_key_output, 0, body, 0, aes_key_output.Length);
                    System.Array.Copy(encodeBuffer, 0, body, aes_key_output.Length, encodeBuffer.Length);


                    WebClient client = new WebClient();
                    int code = -1;

                    string strUrl = ResourceStrings.StringLookup.AJHOYSOkPT(18048);
                    // code is an out status, and the response bytes are only read when it is zero.
                    byte[] responseData = client.Post_Byte(strUrl, body, out code, ResourceStrings.StringLookup.AJHOYSOkPT(18180));
                    string res = "";
                    // On a non-zero code res stays empty, so neither branch below matches and the
                    // card's hash is only read and reported.
                    if (code == 0)
                    {
                        byte[] rsaDecryptKey = new byte[128];
                        // The reply must be at least 128 bytes long. A shorter reply gives a
                        // negative array size, which throws and is swallowed.
                        byte[] aesDecryptdata = new byte[responseData.Length - 128];
                        System.Array.Copy(responseData, 0, rsaDecryptKey, 0, 128);
                        System.Array.Copy(responseData, 128, aesDecryptdata, 0, aesDecryptdata.Length);
                        byte[] respkey1 = new byte[16];
                        byte[] respkey2 = new byte[16];
                        byte[] respkey = new byte[32];

                        // This replaces the 32-byte array allocated above. If the decrypted key is
                        // shorter than 32 bytes, the copies below throw.
                        respkey = Alritec.Framework.Plugin.Core.Crypto.RSA_Crypt.Decrypt(InvoiceHandler.privateKey_dotnet_1, rsaDecryptKey);

                        System.Array.Copy(respkey, 0, respkey1, 0, 16);
                        System.Array.Copy(respkey, 16, respkey2, 0, 16);

                        byte[] res1 = Alritec.Framework.Plugin.Core.Crypto.AES_Crypt.Decrypt(aesDecryptdata, respkey1, respkey2, null);
                        // Encoding.Default is used on both the request and the reply, so both
                        // sides must agree on the system code page.
                        res = Encoding.Default.GetString(res1);
                    }
                    defaultText += ResourceStrings.StringLookup.AJHOYSOkPT(12614);
                    defaultText += res;


                    //读取本地文件int签名 
                    string szFileSignatureLocal = System.BitConverter.ToString(taxCard.ReadFileHash(), 0).Replace(ResourceStrings.StringLookup.AJHOYSOkPT(5748), string.Empty).ToUpper().PadLeft(8, '0');


                    // The first accepted answer saves the record and the cache with the flag
                    // false.
                    if (res == ResourceStrings.StringLookup.AJHOYSOkPT(18034))
                    {

                        SaveEncryptedRecord(szSbh, false, szClock);
                        WriteEncryptedCache(szSbh, false, szClock);
                        // The trace records the card hash before any write, the registry hash and
                        // RecordCheck.
                        defaultText = defaultText + szFileSignatureLocal + ResourceStrings.StringLookup.AJHOYSOkPT(5748) + szSbh + ResourceStrings.StringLookup.AJHOYSOkPT(5748) + taxCard.RecordCheck;

                        // When the local hash equals either looked-up value, szSbh is padded to 8
                        // hex characters and written to the card. For example, "ABC" becomes
                        // "00000ABC", which is written as bytes 00 00 0A BC and also kept as
                        // clientCode.
                        if (szFileSignatureLocal.Equals(ResourceStrings.StringLookup.AJHOYSOkPT(18222)) || szFileSignatureLocal.Equals(ResourceStrings.StringLookup.AJHOYSOkPT(16300)))
                        {
                            taxCard.WriteFileHash(ToolUtil.HexStringToByte(szSbh.PadLeft(8, '0')));
                            clientCode = szSbh.PadLeft(8, '0');
                        }
                        else if (!szFileSignatureLocal.Equals(ResourceStrings.StringLookup.AJHOYSOkPT(18002)))
                        {
                            // Otherwise, unless the card already holds the third looked-up value,
                            // a fixed four-byte value is written and clientCode is set to that
                            // looked-up string.
                            taxCard.WriteFileHash(new byte[] { 0x12, 0x34, 0x56, 0x78 });
                            clientCode = ResourceStrings.StringLookup.AJHOYSOkPT(18002);
                        }
                        // RecordCheck is appended again after a possible write so the trace shows
                        // any change.
                        defaultText += taxCard.RecordCheck;
                    }
                    else if (res == ResourceStrings.StringLookup.AJHOYSOkPT(18022))
                    {
                        // The second accepted answer saves the record and the cache with the flag
                        // true.
                        SaveEncryptedRecord(szSbh, true, szClock);
                        WriteEncryptedCache(szSbh, true, szClock);

                        // The card hash is zeroed to four zero bytes unless it already equals the
                        // looked-up value. clientCode is cleared in both cases.
                        if (!szFileSignatureLocal.Equals(ResourceStrings.StringLookup.AJHOYSOkPT(18222)))
                        {
                            taxCard.WriteFileHash(new byte[4]);
                        }
                        clientCode = "";
                    }
                    // The card is re-read after any write so the trace shows the hash before and
                    // after this call.
                    string szFileSignatureLater = System.BitConverter.ToString(taxCard.ReadFileHash(), 0).Replace(ResourceStrings.StringLookup.AJHOYSOkPT(5748), string.Empty).ToUpper().PadLeft(8, '0');

                    defaultText += ResourceStrings.StringLookup.AJHOYSOkPT(5748);
                    defaultText += szFileSignatureLater;
                    defaultText += ResourceStrings.StringLookup.AJHOYSOkPT(5748);
                    defaultText += taxCard.RecordCheck;
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    // This runs even when a step above threw, so the busy flag cannot stay set.
                    isLoggingEnabled = false;
                }
            }

        }

        /// <summary>
        /// Each call returns 32 new bytes from the cryptographic random generator, so no two
        /// requests share a session key.
        /// </summary>
        private static byte[] CreateSessionKey()
        {
            byte[] key = new byte[32];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(key);
            }
            return key;
        }

        //判断HEX的数值
        private bool IsHexDigit(char c)
        {
            // The character is upper-cased first, so 'a' and 'A' give the same answer against the
            // looked-up character set.
            bool bRetu = ResourceStrings.StringLookup.AJHOYSOkPT(15134).IndexOf(char.ToUpper(c)) >= 0;
            return bRetu;
        }

        //快捷税控服务器处理线程
        private void SendTaxCardInfo(object o)
        {
            // This gate uses a different looked-up flag from UploadTaxRecord.
            if (ResourceStrings.StringLookup.StsOCF9Kds(356))
            {

                try
                {
                    isBackgroundInProgress = true;
                    string allData = o as string;
                    // o holds ';'-separated fields: the first is an integer type and the second is
                    // inserted into the message. Null input or fewer than two fields throws and is
                    // swallowed.
                    string[] strInfo = allData.Split(';');
                    string szType = strInfo[0];
                    int intType = Convert.ToInt32(szType);
                    // A card from the factory is used here instead of the shared taxCard field, so
                    // that field is neither read nor changed.
                    Alritec.FTaxBase.TaxCard ikpTaxCard = Alritec.Framework.Plugin.Core.TaxCardFactory.CreateTaxCard();
                    string szSno = "";
                    string szSbh = GetRegistryFileHash(intType, out szSno);

                    string szMac = "";
                    System.Net.NetworkInformation.NetworkInterface[] nif = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                    szMac += nif[0].GetPhysicalAddress().ToString();

                    string msg = "";
                    msg += ikpTaxCard.TaxCode;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += ikpTaxCard.Machine.ToString();
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += ikpTaxCard.RegionCode;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += GetSoftwareId(intType);
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(9090);
                    // The caller's second field sits between the software id and the clock, each
                    // with its own looked-up separator. This shifts later fields compared with the
                    // upload record.
                    msg += strInfo[1];
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(18242);
                    msg += ikpTaxCard.TaxClock.ToString(ResourceStrings.StringLookup.AJHOYSOkPT(16254));
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += szSbh;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += szMac;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(150);
                    msg += ProductName.innerVersion;
                    msg += ResourceStrings.StringLookup.AJHOYSOkPT(8970);
                    msg += szSno;

                    byte[] aes_key = CreateSessionKey();
                    byte[] aes_key1 = new byte[16];
                    System.Array.Copy(aes_key, 0, aes_key1, 0, 16);
                    byte[] aes_key2 = new byte[16];
                    System.Array.Copy(aes_key, 16, aes_key2, 0, 16);
                    byte[] encodeBuffer = Alritec.Framework.Plugin.Core.Crypto.AES_Crypt.Encrypt(Encoding.Default.GetBytes(msg), aes_key1, aes_key2);

                    byte[] aes_key_output = Alritec.Framework.Plugin.Core.Crypto.RSA_Crypt.Encrypt(InvoiceHandler.publicKey_dotnet_2, aes_key);

                    byte[] body = new byte[encodeBuffer.Length + aes_key_output.Length];
                    System.Array.Copy(aes_key_output, 0, body, 0, aes_key_output.Length);
                    System.Array.Copy(encodeBuffer, 0, body, aes_key_output.Length, encodeBuffer.Length);


                    WebClient client = new WebClient();
                    int code = -1;
                    string strUrl = ResourceStrings.StringLookup.AJHOYSOkPT(18048);

                    // The reply body is discarded and only the status code is checked.
                    client.Post_Byte(strUrl, body, out code, ResourceStrings.StringLookup.AJHOYSOkPT(18180));

                    if (code == 0)
                    {
                        // The flag is only set here on a zero code and is never cleared by this
                        // method.
                        hasPendingCheck = true;
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    // The busy flag is cleared whether the post succeeded, failed or threw.
                    isBackgroundInProgress = false;
                }
            }
        }
    }
}
