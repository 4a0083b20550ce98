/*
 * Drives a card device through CardApi native calls to find, check and export invoice records
 * stored on the card, and to fetch device keys and identifiers. Many operations open a card
 * session with CSW_InitSDR and close it with CSW_UninitSDR. Helpers such as VerifyDeviceRecord,
 * ReadInvoiceData and FindPeriodStart read records inside a session that their caller opened.
 * Lookups binary-search record positions by the period parsed from each record header, then scan
 * the neighbouring records for the exact code and number, caching the position of every record
 * probed. Exports write a 2048-byte header and then the records to a data file and an error file,
 * rewrite the header with the final counts, and pass both files to CSW_UploadFiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alritec.FTaxBase;
using AppLogger;
using AppResources;
using NativeInterop;

internal class TaxCardManager
{
    /// <summary>
    /// Set only by CheckCardState: true when CSW_InitSDR returns 110, false when it returns 111,
    /// and left unchanged when it returns 0.
    /// </summary>
    internal bool IsRegistered;
    /// <summary>
    /// The one instance, created on the first GetInstance call.
    /// </summary>
    private static TaxCardManager m_hInstance = null;
    /// <summary>
    /// Maps "code + separator + number" to a record position. Entries are added for every record
    /// that SearchInvoiceBlock probes and are never removed, so a repeated lookup of the same
    /// invoice skips the binary search.
    /// </summary>
    private Dictionary<string, long> m_dPeriodPos;
    private int m_nLastError;
    private int _NResult;
    /// <summary>
    /// Added to the caller's index in ReadInvoiceData. Each header mismatch there lowers it by one,
    /// which shifts every later read back by one position.
    /// </summary>
    internal int baseOffset;
    /// <summary>
    /// Set to 1 when a read in ReadInvoiceData fails and never reset here. CheckRegistration reads
    /// it to decide whether to prompt.
    /// </summary>
    private int m_nReadFailFlag;
    internal long extraOffset;
    /// <summary>
    /// Filled from the first CSW_GetCertInfo buffer by GenerateSessionKeys or InitializeDevice and
    /// returned by GetSessionKey.
    /// </summary>
    private string m_sCA;
    /// <summary>
    /// Filled from the second CSW_GetCertInfo buffer. GenerateSessionKeys decodes it with
    /// Encoding.Default, while InitializeDevice converts it with GetStingByteArray, so its text
    /// form depends on which method ran last.
    /// </summary>
    private string m_sTer;
    private string m_sEncrpytTerminalID;
    /// <summary>
    /// Rebuilt by SetLastError on every call and shown in the prompts of CheckCardState and
    /// InitializeDevice.
    /// </summary>
    private string m_sErrorMessage;
    private string m_sRegisterKey;
    /// <summary>
    /// Empty until a mode-0 ExportCardInvoices uploads successfully and stores its period range
    /// here. CheckPendingFile sends it only when it is not empty.
    /// </summary>
    private string m_sDesrpytMaxDate;
    /// <summary>
    /// Alphabet for EncodeCheckCode, indexed by 5-bit values, so it needs at least 32 characters.
    /// </summary>
    private string m_sCodeTable;
    /// <summary>
    /// Supplies error codes, prompts, dates, counts and invoice details to every other method.
    /// </summary>
    private TaxCard m_CswdTaxCard;

    /// <summary>
    /// 构造函数（私有函数）
    /// </summary>
    private TaxCardManager(TaxCard TaxCard)
    {
        m_dPeriodPos = new Dictionary<string, long>();
        m_sDesrpytMaxDate = "";
        m_sCodeTable = Strings.Get(28388);
        m_CswdTaxCard = TaxCard;
    }

    public string GetSessionKey()
    {
        string ca = m_sCA;
        return ca;
    }

    public string GetSessionIv()
    {
        string str = this.m_sTer;
        return str;
    }

    /// <summary>
    /// CheckCardState leaves the session open when it succeeds, so the finally block closes it in
    /// every case, including failure and exceptions. A declined prompt records error 9502 on the
    /// card object and returns false. An exception is logged and also returns false.
    /// </summary>
    internal bool InitializeCard()
    {
        bool bResult = false;
        try
        {
            bool bReady = bResult = CheckCardState();
            if (!bReady)
            {
                m_CswdTaxCard.LastErrorCode = 9502;
            }
            return bResult;
        }
        catch (Exception ex)
        {
            Logger.DeviceError(Strings.Get(31508) + ex.Message, DeviceType.UsbKey2);
            return bResult;
        }
        finally
        {
            this._NResult = CardApi.CSW_UninitSDR();
        }
    }

    /// <summary>
    /// Calls CSW_InitSDR again and again until it returns 0, 110 or 111, which count as ready, or
    /// until the user declines the prompt. A device that keeps failing therefore keeps prompting
    /// for as long as ConfirmMessage returns true. On success the session stays open, and the
    /// caller must close it.
    /// </summary>
    internal bool CheckCardState()
    {
        while (true)
        {
            // SetLastError also rebuilds m_sErrorMessage with this code, and that message is shown
            // in the prompt below.
            SetLastError(CardApi.CSW_InitSDR());
            if (GetLastErrorCode() == 110)
            {
                IsRegistered = true;
                return true;
            }
            if (GetLastErrorCode() == 111)
            {
                IsRegistered = false;
                return true;
            }
            if (GetLastErrorCode() == 0)
            {
                return true;
            }
            if (!m_CswdTaxCard.ConfirmMessage(m_sErrorMessage))
            {
                return false;
            }
        }
    }

    /// <summary>
    /// InitializeCard runs first and closes its session, and SubmitVerification then opens its own.
    /// A 0 result returns true. A -1 result and any other nonzero code each show a prompt, with the
    /// other codes appended to the message, and return false. Exceptions are logged and return
    /// false. InvRes is filled only on success.
    /// </summary>
    internal bool VerifyInvoice(string invCode, string invNo, InvoiceType invType, string taxCode, double money, double tax, double taxRate, DateTime invDate, byte[] pInput, ref InvoiceResult InvRes)
    {
        bool bResult;
        try
        {
            if (!InitializeCard())
            {
                bResult = false;
            }
            else
            {
                int.Parse(invNo);
                InvDetail detail = null;
                Logger.Debug(Strings.Get(31544) + detail.OldTypeCode.Length);
                Logger.Debug(Strings.Get(31608) + Encoding.GetEncoding(Strings.Get(1336)).GetString(detail.OldTypeCode));
                byte[] aHeader = CommonTool.GetSubArray(detail.OldTypeCode, 7, 45);
                // The request is 45 bytes taken from offset 7 followed by 107 zero bytes, 152
                // bytes in all.
                byte[] aPadding = new byte[107];
                byte[] aRequest = CommonTool.ByteArrayMerge(aHeader, aPadding);
                int nCode = SubmitVerification(ref InvRes, aRequest, pInput);
                if (nCode == 0)
                {
                    bResult = true;
                }
                else
                {
                    if (nCode == -1)
                    {
                        MessageShow.PromptDlg(Strings.Get(31656));
                    }
                    else
                    {
                        MessageShow.PromptDlg(Strings.Get(31730) + nCode);
                    }
                    bResult = false;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex.ToString());
            bResult = false;
        }
        return bResult;
    }

    /// <summary>
    /// Opens its own session and closes it in finally whatever happens. The key flag and query
    /// number from the card are copied into InvRes only when the call returns 0. The raw result
    /// code goes back to VerifyInvoice, which chooses the prompt from it.
    /// </summary>
    private int SubmitVerification(ref InvoiceResult InvRes, byte[] aRequest, byte[] pInput)
    {
        try
        {
            CardApi.CSW_InitSDR();
            string sKey = new string('0', 32);
            ulong ulKeyFlagNo = 0;
            int nInvQryNo = 0;
            int nResult = CardApi.CSW_VerifyInvoice(sKey, aRequest, pInput, pInput.Length, ref ulKeyFlagNo, ref nInvQryNo);
            if (nResult == 0)
            {
                InvRes.KeyFlagNo = ulKeyFlagNo;
                InvRes.InvQryNo = nInvQryNo;
                Logger.Debug(string.Format(Strings.Get(31762), ulKeyFlagNo, nInvQryNo));
            }
            return nResult;
        }
        finally
        {
            CardApi.CSW_UninitSDR();
        }
    }

    /// <summary>
    /// Pads the number to 8 digits, so "123" becomes "00000123", the same form that
    /// ParseBlockHeader produces. It then finds the position if needed, checks that the record
    /// there has this code and number, and confirms it with CSW_ConfirmRecord. It returns true only
    /// when all three steps succeed.
    /// </summary>
    internal bool VerifyInvoiceRange(ulong ulKeyFlagNo, long lPosition, DateTime date, string sInvCode, string sInvNo)
    {
        sInvNo = sInvNo.PadLeft(8, '0');
        bool bResult = false;
        // When both values are nonzero they are used as given. If either is zero, a lookup runs,
        // and that lookup opens and closes its own session.
        if (!(ulKeyFlagNo != 0 && lPosition != 0))
        {
            ReadInvoiceBlock(date, sInvCode, sInvNo, ref ulKeyFlagNo, ref lPosition);
            // SearchInvoiceBlock writes lPosition only on a match, so a zero here means the
            // invoice was not found.
            if (ulKeyFlagNo == 0 || lPosition == 0)
            {
                Logger.Error(string.Format(Strings.Get(31842), sInvCode, sInvNo, ulKeyFlagNo, lPosition));
                return false;
            }
        }
        try
        {
            // VerifyDeviceRecord reads a record without opening a session, so the session must be
            // opened here before that call.
            CardApi.CSW_InitSDR();
            if (VerifyDeviceRecord(sInvCode, sInvNo, ulKeyFlagNo, lPosition))
            {
                string sKey = Strings.Get(5036);
                // The key is padded on the right with '0' characters to 32 characters.
                string sPaddedKey = sKey.PadRight(32, '0');
                int nResult = CardApi.CSW_ConfirmRecord(sPaddedKey, lPosition);
                if (nResult == 0)
                {
                    bResult = true;
                }
                else
                {
                    Logger.Warn(string.Format(Strings.Get(31932), lPosition, nResult));
                }
            }
        }
        finally
        {
            this._NResult = CardApi.CSW_UninitSDR();
        }
        return bResult;
    }

    /// <summary>
    /// Must run inside an open session. The reader takes the position by ref and may change it. A
    /// changed position means a different record came back than was asked for, so the method
    /// returns false before comparing anything.
    /// </summary>
    internal bool VerifyDeviceRecord(string sInvCode, string sInvNo, ulong ulKeyFlagNo, long lPosition)
    {
        sInvNo = sInvNo.PadLeft(8, '0');
        bool bResult = false;
        int nKeyLen = 32;
        int nDataLen = 10240;
        byte[] aBuffer = new byte[10240];
        long lRequested = lPosition;
        int nResult = CardApi.CSW_ReadRecord(Strings.Get(5036), ref nKeyLen, 0, aBuffer, ref nDataLen, ref ulKeyFlagNo, ref lPosition);
        if (lRequested != lPosition)
        {
            Logger.Error(string.Format(Strings.Get(32040), sInvCode, sInvNo, lRequested));
            return false;
        }
        if (nResult == 0)
        {
            int nPeriod = 0;
            string sCode = "";
            string sNo = "";
            ParseBlockHeader(aBuffer, ref sCode, ref sNo, ref nPeriod);
            // Both sides are in the same form here: the number was padded above, and
            // ParseBlockHeader pads the parsed number the same way.
            if (sInvCode == sCode && sInvNo == sNo)
            {
                bResult = true;
            }
        }
        return bResult;
    }

    /// <summary>
    /// Opens a session, reads the total record count, and searches within it. Exceptions are logged
    /// and rethrown, and the session is closed in finally. It returns the record bytes, or a
    /// one-byte array when the record is not found.
    /// </summary>
    internal byte[] ReadInvoiceBlock(DateTime date, string sInvCode, string sInvNo, ref ulong ulKeyFlagNo, ref long lPosition)
    {
        try
        {
            CardApi.CSW_InitSDR();
            int nTotal = 0;
            int nPeriodCount = 0;
            // The return code is not checked. If nTotal stays 0, the binary search in
            // SearchInvoiceBlock never runs and the lookup ends as not found.
            CardApi.CSW_GetRecordCount(ref ulKeyFlagNo, ref nTotal, ref nPeriodCount);
            return SearchInvoiceBlock(nTotal, date, sInvCode, sInvNo, ref ulKeyFlagNo, ref lPosition);
        }
        catch (Exception ex)
        {
            Logger.Error(ex.ToString());
            throw;
        }
        finally
        {
            CardApi.CSW_UninitSDR();
        }
    }

    /// <summary>
    /// The first 10 bytes are compared with a marker. When they match, the fields start at byte 32;
    /// otherwise they start at 0. The text from that offset is split on '\n': field 3 is parsed as
    /// the period, and field 2 is the number padded to 8 digits. The code is instead the 10 raw
    /// bytes two past the start. Any exception, such as fewer than four fields or a period that is
    /// not numeric, sets the code to ten '0's and the number to eight '0's.
    /// </summary>
    private void ParseBlockHeader(byte[] aBlock, ref string sInvCode, ref string sInvNo, ref int nPeriod)
    {
        try
        {
            string sMark = Encoding.GetEncoding(Strings.Get(1336)).GetString(aBlock, 0, 10);
            int nCurrIdx;
            if (sMark == Strings.Get(5692))
            {
                nCurrIdx = 32;
            }
            else
            {
                nCurrIdx = 0;
            }
            string strInfo = Encoding.GetEncoding(Strings.Get(1336)).GetString(aBlock, nCurrIdx, aBlock.Length - nCurrIdx);
            string[] aFields = strInfo.Split(new char[] { '\n' });
            // The period is parsed before the code and number, so after a later failure nPeriod
            // keeps its parsed value.
            nPeriod = int.Parse(aFields[3]);
            sInvCode = Encoding.GetEncoding(Strings.Get(1336)).GetString(aBlock, nCurrIdx + 2, 10);
            sInvNo = aFields[2].PadLeft(8, '0');
        }
        catch (Exception ex)
        {
            sInvCode = new string('0', 10);
            sInvNo = new string('0', 8);
            Logger.Error(ex.ToString());
        }
    }

    /// <summary>
    /// Assumes records are stored in ascending period order. The binary search compares periods
    /// only. Once a record of the wanted period is found, a scan steps down one record at a time
    /// from that hit, and then up from it, until it finds the exact code and number or leaves the
    /// period. Every failure returns a one-byte array.
    /// </summary>
    private byte[] SearchInvoiceBlock(int nTotal, DateTime date, string sInvCode, string sInvNo, ref ulong ulKeyFlagNo, ref long lPosition)
    {
        try
        {
            sInvNo = sInvNo.PadLeft(8, '0');
            ulong ulFlag = 0;
            // The date is formatted with a resource format and parsed as an int, so that format
            // must produce digits only.
            int nPeriod = int.Parse(date.ToString(Strings.Get(13210)));
            Logger.Debug(string.Format(Strings.Get(32106), sInvCode, sInvNo, nPeriod));
            int nKeyLen = 32;
            int nDataLen = 10240;
            byte[] aBuffer = new byte[10240];
            long lPos = 0;
            string sKey = sInvCode + Strings.Get(8038) + sInvNo;
            // On a cache hit the record is read directly. The read result is not checked.
            if (m_dPeriodPos.ContainsKey(sKey))
            {
                lPos = m_dPeriodPos[sKey];
                Logger.Debug(string.Format(Strings.Get(32170), sKey, lPos));
                CardApi.CSW_ReadRecord(Strings.Get(5036), ref nKeyLen, 0, aBuffer, ref nDataLen, ref ulFlag, ref lPos);
                ulKeyFlagNo = ulFlag;
                lPosition = lPos;
                return CommonTool.GetSubArray(aBuffer, 0, nDataLen);
            }

            long lLow = 1;
            long lHigh = nTotal;
            while (lLow <= lHigh)
            {
                // With nTotal = 100, the first probe is position 50. If the wanted period is
                // greater, lLow becomes 51 and the next probe is 75.
                lPos = (lLow + lHigh) / 2;
                // The reader shrinks nDataLen by ref to the actual record length, so it must be
                // reset before every read.
                nDataLen = 10240;
                int nResult = CardApi.CSW_ReadRecord(Strings.Get(5036), ref nKeyLen, 0, aBuffer, ref nDataLen, ref ulFlag, ref lPos);
                if (nResult != 0)
                {
                    Logger.Error(Strings.Get(32240) + nResult);
                    return new byte[1];
                }
                int nBlockPeriod = 0;
                string sCode = "";
                string sNo = "";
                ParseBlockHeader(aBuffer, ref sCode, ref sNo, ref nBlockPeriod);
                sKey = sCode + Strings.Get(8038) + sNo;
                if (!m_dPeriodPos.ContainsKey(sKey))
                {
                    m_dPeriodPos.Add(sKey, lPos);
                    Logger.Debug(string.Format(Strings.Get(32298), sKey, lPos, nBlockPeriod));
                }
                if (nPeriod == nBlockPeriod)
                {
                    if (sCode == sInvCode && sNo == sInvNo)
                    {
                        ulKeyFlagNo = ulFlag;
                        lPosition = lPos;
                        return CommonTool.GetSubArray(aBuffer, 0, nDataLen);
                    }
                    // The exact record may be any neighbour in the same period, so the scan starts
                    // at the hit and steps down first.
                    long lScan = lPos;
                    int nStep = -1;
                    while (true)
                    {
                        long lPrev = lScan;
                        lScan += nStep;
                        // Reaching position 0 while stepping down ends the search as not found,
                        // and the upward side is not tried.
                        if (lScan <= 0)
                        {
                            Logger.Error(string.Format(Strings.Get(32438), sInvCode, sInvNo));
                            return new byte[1];
                        }
                        nDataLen = 10240;
                        nResult = CardApi.CSW_ReadRecord(Strings.Get(5036), ref nKeyLen, 0, aBuffer, ref nDataLen, ref ulFlag, ref lScan);
                        // A positive code is an error. If the reader writes the position back to
                        // the previous one, the scan is no longer moving, so the search ends.
                        if (nResult > 0 || lPrev == lScan)
                        {
                            Logger.Error(string.Format(Strings.Get(32542), sInvCode, sInvNo, nResult));
                            return new byte[1];
                        }
                        ParseBlockHeader(aBuffer, ref sCode, ref sNo, ref nBlockPeriod);
                        sKey = sCode + Strings.Get(8038) + sNo;
                        if (!m_dPeriodPos.ContainsKey(sKey))
                        {
                            m_dPeriodPos.Add(sKey, lScan);
                            Logger.Debug(string.Format(Strings.Get(32368), sKey, lScan, nBlockPeriod));
                        }
                        if (nPeriod == nBlockPeriod)
                        {
                            if (sCode == sInvCode && sNo == sInvNo)
                            {
                                ulKeyFlagNo = ulFlag;
                                lPosition = lScan;
                                return CommonTool.GetSubArray(aBuffer, 0, nDataLen);
                            }
                        }
                        else
                        {
                            // The first record outside the period turns the scan upward from the
                            // hit. A second one means both sides of the period are used up.
                            if (nStep != -1)
                            {
                                Logger.Error(string.Format(Strings.Get(32496), sInvCode, sInvNo));
                                return new byte[1];
                            }
                            nStep = 1;
                            lScan = lPos;
                        }
                    }
                }
                // No record of the wanted period was found here, so the period decides which half
                // to keep.
                if (nPeriod > nBlockPeriod)
                {
                    lLow = lPos + 1;
                }
                else
                {
                    lHigh = lPos - 1;
                }
            }
            // The bounds crossed, so no record has the wanted period.
            Logger.Error(string.Format(Strings.Get(32610), sInvCode, sInvNo, nPeriod));
            return new byte[1];
        }
        catch (Exception ex)
        {
            Logger.Error(ex.ToString());
            return new byte[1];
        }
    }

    /// <summary>
    /// Must run inside an open session. The position is lIndex + baseOffset + extraOffset. With
    /// index 10, baseOffset -2 and extraOffset 0, it reads position 8. lPosition is written only
    /// when the code and number match.
    /// </summary>
    internal byte[] ReadInvoiceData(long lIndex, string sInvCode, string sInvNo, ref ulong ulKeyFlagNo, ref long lPosition)
    {
        int nKeyLen = 32;
        int nDataLen = 10240;
        byte[] aBuffer = new byte[10240];
        long lPos = lIndex + baseOffset + extraOffset;
        if (lPos < 0)
        {
            Logger.Error(string.Format(Strings.Get(32702), lPos));
            return new byte[1];
        }
        int nResult = CardApi.CSW_ReadRecord(Strings.Get(5036), ref nKeyLen, 0, aBuffer, ref nDataLen, ref ulKeyFlagNo, ref lPos);
        if (nResult != 0)
        {
            Logger.Debug(string.Format(Strings.Get(32752), lIndex, sInvCode, sInvNo, nResult));
            // The flag stays set, so a later CheckRegistration can prompt when closing the session
            // returns 2013.
            m_nReadFailFlag = 1;
            return new byte[1];
        }
        int nPeriod = 0;
        string sCode = "";
        string sNo = "";
        ParseBlockHeader(aBuffer, ref sCode, ref sNo, ref nPeriod);
        if (sCode == sInvCode && sNo == sInvNo)
        {
            lPosition = lPos;
            Logger.Debug(string.Format(Strings.Get(32868), lPos, sCode, sNo, nPeriod));
            return CommonTool.GetSubArray(aBuffer, 0, nDataLen);
        }
        Logger.Debug(string.Format(Strings.Get(32944), lIndex, sInvCode, sInvNo, lPos, sCode, sNo, nPeriod));
        // After a mismatch, the next call with index 11 reads position 8 again, because baseOffset
        // is now -3.
        baseOffset -= 1;
        return new byte[1];
    }

    public string GetDeviceSerial()
    {
        string str = m_sEncrpytTerminalID;
        return str;
    }

    /// <summary>
    /// Opens a session and reads the record count, but never closes the session, so it stays open
    /// after this method returns.
    /// </summary>
    internal long SearchInvoiceNumber(DateTime date, long lCount, ref ulong ulKeyFlagNo, ref int nInvQryNo)
    {
        try
        {
            CardApi.CSW_InitSDR();
            int nTotal = 0;
            int nPeriodCount = 0;
            CardApi.CSW_GetRecordCount(ref ulKeyFlagNo, ref nTotal, ref nPeriodCount);
            return FindPeriodStart(nTotal, date, lCount, ref ulKeyFlagNo, ref nInvQryNo);
        }
        catch (Exception ex)
        {
            Logger.Error(ex.ToString());
            throw;
        }
    }

    /// <summary>
    /// Closes the session. The prompt appears only when the close returns 2013 and an earlier
    /// ReadInvoiceData read failed. The flag is not cleared, so every later 2013 result prompts
    /// again.
    /// </summary>
    internal void CheckRegistration()
    {
        int nResult = CardApi.CSW_UninitSDR();
        if (nResult == 2013 && m_nReadFailFlag == 1)
        {
            m_CswdTaxCard.ConfirmMessage(string.Format(Strings.Get(33112), Strings.Get(33134)));
        }
    }

    /// <summary>
    /// Must run inside an open session. It returns -2 on a read error. If some record has the
    /// period, it returns the first position of that period, found by FindFirstOfPeriod. If none
    /// does, it returns lLow, the position where that period would begin; when every stored period
    /// is smaller, that is nTotal + 1.
    /// </summary>
    private long FindPeriodStart(int nTotal, DateTime date, long lCount, ref ulong ulKeyFlagNo, ref int nInvQryNo)
    {
        ulong ulFlag = 0;
        int nPeriod = int.Parse(date.ToString(Strings.Get(13210)));
        Logger.Debug(string.Format(Strings.Get(33146), nPeriod));
        int nKeyLen = 32;
        int nDataLen = 10240;
        byte[] aBuffer = new byte[10240];
        long lPos = 0;
        long lLow = 1;
        long lHigh = nTotal;
        while (lLow <= lHigh)
        {
            lPos = (lLow + lHigh) / 2;
            nDataLen = 10240;
            int nResult = CardApi.CSW_ReadRecord(Strings.Get(5036), ref nKeyLen, 0, aBuffer, ref nDataLen, ref ulFlag, ref lPos);
            if (nResult != 0)
            {
                Logger.Error(Strings.Get(32240) + nResult);
                return -2;
            }
            int nBlockPeriod = 0;
            string sCode = "";
            string sNo = "";
            ParseBlockHeader(aBuffer, ref sCode, ref sNo, ref nBlockPeriod);
            if (nPeriod == nBlockPeriod)
            {
                // The backward step is one-twentieth of lCount, with a minimum of 1. An lCount of
                // 45 gives a step of 2, and an lCount of 10 gives 0, which is raised to 1.
                long lStep = lCount / 20;
                lStep = lStep == 0 ? 1 : lStep;
                return FindFirstOfPeriod(nPeriod, lStep, ref ulFlag, lPos);
            }
            if (nPeriod > nBlockPeriod)
            {
                lLow = lPos + 1;
            }
            else
            {
                lHigh = lPos - 1;
            }
        }
        return lLow;
    }

    /// <summary>
    /// Steps back by lStep while records stay in the period. On passing into an earlier period it
    /// returns to the last position and halves the step. When a step of 1 lands on an earlier
    /// period, the boundary is the next position. Example: start 50, step 8, first record of the
    /// period at 37: 42 is equal and 34 is earlier, so it returns to 42 with step 4; 38 is equal
    /// and 34 is earlier, so it returns to 38 with step 2; 36 is earlier, so it returns to 38 with
    /// step 1; 37 is equal and 36 is earlier, so it returns 37.
    /// </summary>
    private long FindFirstOfPeriod(int nPeriod, long lStep, ref ulong ulKeyFlagNo, long lPos)
    {
        int nKeyLen = 32;
        int nDataLen = 10240;
        byte[] aBuffer = new byte[10240];
        long lDelta = -1L * lStep;
        while (true)
        {
            int nBlockPeriod = 0;
            string sCode = "";
            string sNo = "";
            lPos += lDelta;
            // Positions of 0 or less are not read, and nBlockPeriod stays 0. For any positive
            // period this counts as earlier, which pulls the search back toward position 1.
            if (lPos > 0)
            {
                nDataLen = 10240;
                CardApi.CSW_ReadRecord(Strings.Get(5036), ref nKeyLen, 0, aBuffer, ref nDataLen, ref ulKeyFlagNo, ref lPos);
                ParseBlockHeader(aBuffer, ref sCode, ref sNo, ref nBlockPeriod);
            }
            if (nPeriod > nBlockPeriod)
            {
                if (lDelta == -1)
                {
                    return lPos + 1;
                }
                lPos -= lDelta;
                // Integer division truncates toward zero, so -3 halves to -1. The step never
                // reaches 0, because it is halved only while it is not -1.
                lDelta /= 2;
            }
            else if (nPeriod < nBlockPeriod)
            {
                Logger.Debug(string.Format(Strings.Get(33172), sCode, sNo));
                // A later period while stepping backward contradicts the assumed order, so the
                // method logs it and returns position 1.
                return 1;
            }
        }
    }

    /// <summary>
    /// A diagnostic dump: it logs the parsed header of every record from 1 to nTotal and then the
    /// card's period string. The first GetPeriodString call only logs a failure code, and its
    /// result is discarded.
    /// </summary>
    internal void ScanAllInvoices()
    {
        CardApi.CSW_InitSDR();
        ulong ulKeyFlagNo = 0;
        int nTotal = 0;
        int nPeriodCount = 0;
        CardApi.CSW_GetRecordCount(ref ulKeyFlagNo, ref nTotal, ref nPeriodCount);
        GetPeriodString();
        int nKeyLen = 32;
        int nDataLen = 10240;
        byte[] aBuffer = new byte[10240];
        for (long lPos = 1; lPos <= nTotal; lPos++)
        {
            if (CardApi.CSW_ReadRecord(Strings.Get(5036), ref nKeyLen, 0, aBuffer, ref nDataLen, ref ulKeyFlagNo, ref lPos) == 0)
            {
                int nPeriod = 0;
                string sCode = "";
                string sNo = "";
                ParseBlockHeader(aBuffer, ref sCode, ref sNo, ref nPeriod);
                Logger.Debug(string.Format(Strings.Get(33220), lPos, sCode, sNo, nPeriod));
            }
            // Reset after every record, because a successful read shrinks nDataLen to the actual
            // length.
            nDataLen = 10240;
        }
        Logger.Debug(Strings.Get(33284) + GetPeriodString());
        CardApi.CSW_UninitSDR();
    }

    /// <summary>
    /// Assigns resource strings to slots 0 and 1 within its own session, which is closed in
    /// finally.
    /// </summary>
    internal void InitializeCardSlots()
    {
        try
        {
            CardApi.CSW_InitSDR();
            CardApi.CSW_SetSlot(0, Strings.Get(33326));
            CardApi.CSW_SetSlot(1, Strings.Get(33356));
        }
        finally
        {
            CardApi.CSW_UninitSDR();
        }
    }

    /// <summary>
    /// Card types numbered 1 or above export from the stored invoice details, and lower types read
    /// each record from the card. A positive result is an error code and is logged. An exception
    /// returns -1. The session is closed in finally.
    /// </summary>
    internal int QueryCardCount(int nMode)
    {
        try
        {
            CardApi.CSW_InitSDR();
            int nResult;
            if ((int)m_CswdTaxCard.ECardType >= 1)
            {
                nResult = ExportPeriodInvoices(nMode);
                if (nResult > 0)
                {
                    Logger.DeviceError(Strings.Get(33398) + nResult, DeviceType.UsbKey2);
                }
            }
            else
            {
                nResult = ExportCardInvoices(nMode);
                if (nResult > 0)
                {
                    Logger.DeviceError(Strings.Get(33414) + nResult, DeviceType.UsbKey2);
                }
            }
            return nResult;
        }
        catch (Exception ex)
        {
            Logger.DeviceError(ex.ToString(), DeviceType.UsbKey2);
            return -1;
        }
        finally
        {
            CardApi.CSW_UninitSDR();
        }
    }

    /// <summary>
    /// Must run inside an open session. The card's period string holds a start index in its first
    /// 10 characters and an end index in the next 10. A string shorter than 20 characters after
    /// trimming, or any index of 0 or less, counts as no period. Mode 0 exports records added since
    /// the stored end. Other modes re-export the stored range, or nothing at all when there is no
    /// period.
    /// </summary>
    private int ExportCardInvoices(int nMode)
    {
        int nResult = 0;
        bool bNoPeriod = false;
        string sDataFile = "";
        string sErrorFile = "";
        BuildFileNames(ref sDataFile, ref sErrorFile);
        string sPeriod = GetPeriodString();
        int nErrorCount = 0;
        int nStart = 0;
        int nEnd = 0;
        int nIndex = 0;
        if (sPeriod.Trim().Length >= 20)
        {
            // Example: "0000000005" followed by "0000000012" gives a start of 5 and an end of 12.
            nStart = int.Parse(sPeriod.Substring(0, 10));
            nEnd = int.Parse(sPeriod.Substring(10, 10));
            if (!(nStart > 0 && nEnd > 0))
            {
                bNoPeriod = true;
            }
        }
        else
        {
            bNoPeriod = true;
        }
        int nPeriodCount = 0;
        int nLast = 0;
        string sModeText;
        if (nMode == 0)
        {
            sModeText = Strings.Get(34100);
            ulong ulKeyFlagNo = 0;
            int nCountResult = CardApi.CSW_GetRecordCount(ref ulKeyFlagNo, ref nLast, ref nPeriodCount);
            if (nCountResult > 0)
            {
                Logger.DeviceError(Strings.Get(33426) + nCountResult, DeviceType.UsbKey2);
                return nCountResult;
            }
            if (!bNoPeriod)
            {
                // New records run from end + 1 to the current last record. If end + 1 is past
                // nLast, the loop below never runs and sPeriod keeps its old value.
                nIndex = nEnd + 1;
                if (nIndex <= nLast)
                {
                    sPeriod = nIndex.ToString(Strings.Get(5716));
                    sPeriod += nLast.ToString(Strings.Get(5716));
                }
            }
            else
            {
                // With no stored period, mode 0 takes the last nPeriodCount records. With nLast 20
                // and nPeriodCount 5, that is positions 16 to 20.
                nIndex = nLast - nPeriodCount + 1;
                sPeriod = nIndex.ToString(Strings.Get(5716));
                sPeriod += nLast.ToString(Strings.Get(5716));
            }
        }
        else
        {
            sModeText = Strings.Get(34108);
            if (!bNoPeriod)
            {
                nLast = nEnd;
                nIndex = nStart;
            }
            else
            {
                nLast = 0;
                nIndex = 1;
            }
        }
        // Example: nIndex 13 and nLast 20 give 8 expected records. When nIndex is past nLast, the
        // result is 0 or negative.
        int nExpected = nLast - nIndex + 1;
        int nRead = 0;
        // Both files are recreated with a 2048-byte header holding the expected count. The headers
        // are rewritten later, after reading.
        byte[] aHeader = BuildFileHeader(nExpected);
        WriteFile(sDataFile, aHeader, false, 0);
        WriteFile(sErrorFile, aHeader, false, 0);
        while (nIndex <= nLast)
        {
            int nFlag = 0;
            // A failed read returns -1 at once, and the temporary files are not deleted on that
            // path.
            if (!ReadInvoiceRecord(sDataFile, sErrorFile, ref nIndex, ref nFlag))
            {
                return -1;
            }
            if (nFlag == 1)
            {
                Logger.Error(Strings.Get(33494) + nIndex + Strings.Get(33512));
                nErrorCount++;
            }
            nRead++;
            nIndex++;
        }
        if (nErrorCount > 10)
        {
            // The message shows a fixed 10 when more than 10 records failed, not the actual count.
            Logger.DeviceInfo(Strings.Get(33530) + 10 + Strings.Get(33550), DeviceType.UsbKey2);
        }
        else if (nErrorCount > 0)
        {
            Logger.DeviceInfo(Strings.Get(33604) + nErrorCount + Strings.Get(33624), DeviceType.UsbKey2);
        }
        // When every record read was an error, the header built earlier for the expected count is
        // kept for the error file.
        if (nRead != nErrorCount)
        {
            aHeader = BuildFileHeader(nErrorCount);
        }
        OverwriteFileHeader(sErrorFile, aHeader);
        if (nRead != nExpected)
        {
            aHeader = BuildFileHeader(nRead);
            OverwriteFileHeader(sDataFile, aHeader);
        }
        // A positive upload result is returned as the error. Otherwise, in mode 0, the new range
        // is kept in m_sDesrpytMaxDate for CheckPendingFile to send to the card.
        int nUpload = CardApi.CSW_UploadFiles(sDataFile, sErrorFile);
        string sPrefix = Strings.Get(5764) + m_CswdTaxCard.GetCardClock() + Strings.Get(33680);
        string sMessage;
        if (nUpload > 0)
        {
            sMessage = sPrefix + Strings.Get(34116) + sModeText + Strings.Get(34130) + nUpload;
            Logger.DeviceInfo(sMessage, DeviceType.UsbKey2);
            Logger.Audit(sMessage);
            nResult = nUpload;
        }
        else
        {
            sMessage = sPrefix + Strings.Get(34150) + sModeText + Strings.Get(34164) + nRead + Strings.Get(33790) + nErrorCount;
            Logger.DeviceInfo(sMessage, DeviceType.UsbKey2);
            Logger.Audit(sMessage);
            if (nMode == 0)
            {
                m_sDesrpytMaxDate = sPeriod;
            }
        }
        // Both temporary files are deleted once the upload has been tried, whether it succeeded or
        // not.
        File.Delete(sDataFile);
        File.Delete(sErrorFile);
        return nResult;
    }

    /// <summary>
    /// Does not open a session, and does not check the result of CSW_GetCertInfo. Both buffers are
    /// converted whatever the call returned.
    /// </summary>
    internal void GenerateSessionKeys()
    {
        int nKeyLen = 20;
        int nIvLen = 20;
        byte[] aKey = new byte[20];
        byte[] aIv = new byte[20];
        CardApi.CSW_GetCertInfo(aKey, ref nKeyLen, aIv, ref nIvLen);
        m_sCA = CommonTool.GetStingByteArray(aKey);
        m_sTer = Encoding.Default.GetString(aIv);
    }

    /// <summary>
    /// Sends the period range stored by the last successful mode-0 export to the card. The field is
    /// not cleared afterwards, so calling this again sends the same range again.
    /// </summary>
    internal void CheckPendingFile()
    {
        try
        {
            CardApi.CSW_InitSDR();
            if (m_sDesrpytMaxDate.Length > 0)
            {
                string sPeriod = m_sDesrpytMaxDate;
                int nResult = CardApi.CSW_SetPeriod(sPeriod);
                if (nResult > 0)
                {
                    Logger.DeviceError(Strings.Get(34188) + nResult, DeviceType.UsbKey2);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.DeviceError(ex.ToString(), DeviceType.UsbKey2);
        }
        finally
        {
            CardApi.CSW_UninitSDR();
        }
    }

    /// <summary>
    /// Selects stored invoice details whose InvRepPeriod matches a value from GetPeriodCount(0).
    /// Mode 0 uses element 1. Other modes use element 1 minus one, or element 0 with the month
    /// moved back one when that value is 0. So the list needs at least two elements; otherwise the
    /// exception reaches QueryCardCount, which returns -1. It returns the upload error code, or 0.
    /// </summary>
    private int ExportPeriodInvoices(int nMode)
    {
        int nResult = 0;
        string sDataFile = "";
        string sErrorFile = "";
        BuildFileNames(ref sDataFile, ref sErrorFile);
        int nMonthShift = 0;
        List<int> periodCounts = m_CswdTaxCard.GetPeriodCount(0);
        int nRepPeriod;
        int nCount;
        if (nMode == 0)
        {
            nCount = periodCounts[1];
            nRepPeriod = nCount;
        }
        else
        {
            nCount = periodCounts[1];
            nRepPeriod = nCount - 1;
            if (nRepPeriod == 0)
            {
                nCount = periodCounts[0];
                nRepPeriod = nCount;
                nMonthShift = 1;
            }
        }
        // The header starts with a count of 0 and is rewritten with the number of written records
        // after the loop. The error file keeps only its header.
        byte[] aHeader = BuildFileHeader(0);
        WriteFile(sDataFile, aHeader, false, 0);
        WriteFile(sErrorFile, aHeader, false, 0);
        // For a report date in March this gives 2. For January in a year other than SysYear it
        // gives 12, and the shift above can then lower it by one more.
        int nMonth = m_CswdTaxCard.RepDate.Month - 1;
        if (nMonth == 0 && m_CswdTaxCard.RepDate.Year != m_CswdTaxCard.SysYear)
        {
            nMonth = 12;
        }
        nMonth -= nMonthShift;
        long lInvCount = m_CswdTaxCard.GetInvCount(m_CswdTaxCard.SysYear, nMonth);
        int nWritten = 0;
        // The finally block closes the details again, even when reading a detail throws.
        m_CswdTaxCard.InvDetailOpen();
        try
        {
            for (int i = 0; i < lInvCount; i++)
            {
                InvDetail detail = m_CswdTaxCard.GetInvDetail(i);
                if (detail.InvRepPeriod == nRepPeriod)
                {
                    // Only details whose first bytes equal the marker are exported. Each one adds
                    // 2048 bytes taken from offset 7. Other details are logged by their index.
                    string sMark = Encoding.GetEncoding(Strings.Get(1336)).GetString(detail.OldTypeCode, 0, Strings.Get(18080).Length);
                    if (sMark != Strings.Get(18080))
                    {
                        Logger.DeviceInfo(i + Strings.Get(34298), DeviceType.UsbKey2);
                    }
                    else
                    {
                        byte[] aRecord = CommonTool.GetSubArray(detail.OldTypeCode, 7, 2048);
                        WriteFile(sDataFile, aRecord, true, 0);
                        nWritten++;
                    }
                }
            }
        }
        finally
        {
            m_CswdTaxCard.InvDetailClose();
        }
        aHeader = BuildFileHeader(nWritten);
        OverwriteFileHeader(sDataFile, aHeader);
        int nUpload = CardApi.CSW_UploadFiles(sDataFile, sErrorFile);
        string sPrefix = Strings.Get(5764) + m_CswdTaxCard.GetCardClock() + Strings.Get(33680);
        int nTotal = nWritten;
        if (nUpload > 0)
        {
            if (nMode == 0)
            {
                Logger.DeviceError(sPrefix + Strings.Get(33686) + nUpload, DeviceType.UsbKey2);
                Logger.Audit(sPrefix + Strings.Get(33720) + nUpload);
            }
            else
            {
                Logger.DeviceError(sPrefix + Strings.Get(33960) + nUpload, DeviceType.UsbKey2);
                Logger.Audit(sPrefix + Strings.Get(34320) + nTotal);
            }
            nResult = nUpload;
        }
        else
        {
            if (nMode == 0)
            {
                Logger.DeviceInfo(sPrefix + Strings.Get(33752) + nTotal, DeviceType.UsbKey2);
                Logger.Audit(sPrefix + Strings.Get(33810) + nTotal);
            }
            else
            {
                Logger.DeviceInfo(sPrefix + Strings.Get(34026) + nTotal, DeviceType.UsbKey2);
                Logger.Audit(sPrefix + Strings.Get(34064) + nTotal);
            }
        }
        return nResult;
    }

    /// <summary>
    /// Must run inside an open session. A positive read result returns false, which stops the
    /// export. Otherwise the record is always written to the data file, and a record that fails
    /// VerifyCardInfo is also written to the error file and gets nFlag 1.
    /// </summary>
    private bool ReadInvoiceRecord(string sDataFile, string sErrorFile, ref int nIndex, ref int nFlag)
    {
        bool bResult = true;
        ulong ulKeyFlagNo = 0;
        int nHeadLen = 32;
        byte[] aHead = new byte[32];
        int nDataLen = 2048;
        byte[] aData = new byte[2048];
        int nRead = CardApi.CSW_ReadInvoice(aHead, ref nHeadLen, 0, aData, ref nDataLen, ref ulKeyFlagNo, ref nIndex);
        string sHead = Encoding.GetEncoding(Strings.Get(1336)).GetString(aHead);
        if (nRead > 0)
        {
            Logger.DeviceInfo(Strings.Get(34356), DeviceType.UsbKey2);
            return false;
        }
        CardInfo info = new CardInfo();
        byte[] aInfo = CommonTool.GetSubArray(aData, 0, 45);
        // Only ectNewBulky cards use the new layout. The parsers' return values are ignored,
        // because aInfo is always 45 bytes long.
        if (m_CswdTaxCard.ECardType == ECardType.ectNewBulky)
        {
            ParseNewCardInfo(aInfo, info);
        }
        else
        {
            ParseOldCardInfo(aInfo, info);
        }
        bool bKeyMatch = sHead.Substring(0, 1) == Strings.Get(5036);
        byte bFlag = aInfo[0];
        // Bit 1 of the first byte is the mark bit. The key match is on the first character of the
        // head. Unmarked with a match gives state 0, unmarked without one gives 1, marked with a
        // match gives 2, and marked without one gives 3.
        bool bMarked = (bFlag & 2) >> 1 > 0;
        byte bState = 0;
        if (!bMarked)
        {
            if (!bKeyMatch)
            {
                bState = 1;
            }
        }
        else
        {
            if (!bKeyMatch)
            {
                bState = 3;
            }
            else
            {
                bState = 2;
            }
        }
        // Keeps the high nibble and replaces bits 0 to 3 with the state. Example: 0x52 is marked;
        // with a key match it becomes 0x52, and without one it becomes 0x53.
        bFlag = (byte)((bFlag & 240) | bState);
        byte[] aCompare = new byte[45];
        aCompare[0] = bFlag;
        for (int i = 1; i < 45; i++)
        {
            aCompare[i] = aData[i];
        }
        string sReserved = "";
        if (!VerifyCardInfo(info, bKeyMatch, aCompare, sReserved))
        {
            // A failing record is written as its 45 info bytes with the new flag byte, to both
            // files.
            int nLen = aInfo.Length;
            byte[] aRecord = new byte[aInfo.Length];
            aRecord[0] = bFlag;
            for (int i = 1; i < nLen; i++)
            {
                aRecord[i] = aInfo[i];
            }
            WriteFile(sErrorFile, aRecord, true, 0);
            WriteFile(sDataFile, aRecord, true, 0);
            nFlag = 1;
        }
        else
        {
            // A passing record is written as the full 2048-byte data buffer with the new flag
            // byte.
            aData[0] = bFlag;
            WriteFile(sDataFile, aData, true, 0);
            Logger.Warn(string.Format(Strings.Get(34384), bFlag, ulKeyFlagNo, nIndex, info.Serial, info.CardNumber));
            nFlag = 0;
        }
        return bResult;
    }

    /// <summary>
    /// Layout: the high nibble of byte 0 is the type; bytes 1 to 4 hold the card number as an Int32
    /// in the machine's byte order; bytes 5 to 9 hold the serial; bytes 10 to 14 hold the quota;
    /// bytes 15 to 18 hold the remaining amount; byte 19 holds the rate; bytes 20 to 22 hold the
    /// version; the check code starts at byte 23. Amounts are divided by 100.
    /// </summary>
    private bool ParseOldCardInfo(byte[] aData, CardInfo info)
    {
        if (aData.Length < 45)
        {
            return false;
        }
        int nPos = 0;
        switch (aData[0] >> 4)
        {
            case 0:
                info.CardType = Strings.Get(26990);
                break;
            case 1:
                info.CardType = Strings.Get(12116);
                break;
            case 2:
                info.CardType = Strings.Get(5238);
                break;
            default:
                info.CardType = Strings.Get(5030);
                break;
        }
        nPos++;
        info.CardNumber = BitConverter.ToInt32(aData, nPos);
        nPos += 4;
        info.Serial = FormatSerial(aData, nPos);
        nPos += 5;
        // The fifth byte is added to the value, not shifted into it. On a little-endian machine,
        // bytes 10 27 00 00 05 give 10000 + 5 = 10005, which is 100.05.
        uint nQuota = BitConverter.ToUInt32(aData, nPos) + aData[nPos + 4];
        info.Quota = nQuota / 100d;
        nPos += 5;
        info.Remaining = BitConverter.ToUInt32(aData, nPos) / 100d;
        nPos += 4;
        info.Rate = aData[nPos] / 100d;
        nPos++;
        info.Version = FormatVersion(aData, nPos);
        nPos += 3;
        info.CheckCode = EncodeCheckCode(aData, nPos);
        return true;
    }

    /// <summary>
    /// Differs from the old layout in two ways. The whole of byte 0 is the type, and the remaining
    /// amount uses five bytes (15 to 19), added up the same way as the quota. This moves the rate
    /// to byte 20, the version to bytes 21 to 23, and the check code to byte 24.
    /// </summary>
    private bool ParseNewCardInfo(byte[] aData, CardInfo info)
    {
        if (aData.Length < 45)
        {
            return false;
        }
        int nPos = 0;
        switch (aData[0])
        {
            case 0:
                info.CardType = Strings.Get(26990);
                break;
            case 1:
                info.CardType = Strings.Get(12116);
                break;
            case 2:
                info.CardType = Strings.Get(5238);
                break;
            default:
                info.CardType = Strings.Get(5030);
                break;
        }
        nPos++;
        info.CardNumber = BitConverter.ToInt32(aData, nPos);
        nPos += 4;
        info.Serial = FormatSerial(aData, nPos);
        nPos += 5;
        uint nQuota = BitConverter.ToUInt32(aData, nPos) + aData[nPos + 4];
        info.Quota = nQuota / 100d;
        nPos += 5;
        uint nRemaining = BitConverter.ToUInt32(aData, nPos) + aData[nPos + 4];
        info.Remaining = nRemaining / 100d;
        nPos += 5;
        info.Rate = aData[nPos] / 100d;
        nPos++;
        info.Version = FormatVersion(aData, nPos);
        nPos += 3;
        info.CheckCode = EncodeCheckCode(aData, nPos);
        return true;
    }

    /// <summary>
    /// Major is the first byte times 16 plus the high nibble of the second byte. Minor is the low
    /// nibble of the second byte. Build is the top five bits of the third byte. Bytes 01 23 48 give
    /// major 18, minor 3 and build 9, which are then formatted and joined.
    /// </summary>
    private string FormatVersion(byte[] aData, int nPos)
    {
        int nMajor = (aData[nPos] << 4) + (aData[nPos + 1] >> 4);
        int nMinor = aData[nPos + 1] & 15;
        int nBuild = aData[nPos + 2] >> 3;
        return string.Concat(nMajor, nMinor.ToString(Strings.Get(28474)), nBuild.ToString(Strings.Get(28474)));
    }

    /// <summary>
    /// Starts with the decimal value of the low 24 bits of the Int32 at nPos. On a little-endian
    /// machine, bytes 01 02 03 give 197121. It then adds 14 characters from m_sCodeTable, taking 5
    /// bits at a time from the bytes starting at nPos + 3, least significant bits first. It refills
    /// 8 bits whenever fewer than 5 are left, so it reads 9 more bytes.
    /// </summary>
    private string EncodeCheckCode(byte[] aData, int nPos)
    {
        int nBits = 0;
        int nIdx = nPos + 3;
        string sCode = (BitConverter.ToInt32(aData, nPos) & 16777215).ToString();
        int nBitCount = 0;
        for (int i = 0; i < 14; i++)
        {
            if (nBitCount < 5)
            {
                nBits |= aData[nIdx] << nBitCount;
                nIdx++;
                nBitCount += 8;
            }
            sCode += m_sCodeTable[nBits & 31];
            nBitCount -= 5;
            nBits >>= 5;
        }
        return sCode;
    }

    /// <summary>
    /// Bit test on byte 0 of the whole block, not on the serial. When both top bits are set, the
    /// serial is the decimal form of the UInt32 in serial bytes 1 to 4, with the low 6 bits of
    /// serial byte 0 inserted at index 5; that decimal form must be at least 5 characters long.
    /// Otherwise each nibble becomes '0' plus its value, so 12 34 56 78 90 gives "1234567890", and
    /// a nibble above 9 gives a character from ':' to '?'.
    /// </summary>
    private string FormatSerial(byte[] aData, int nPos)
    {
        byte[] aSerial = CommonTool.GetSubArray(aData, nPos, 5);
        if ((aData[0] & 192) == 192)
        {
            string sNumber = BitConverter.ToUInt32(aSerial, 1).ToString(Strings.Get(5716));
            return sNumber.Insert(5, (aSerial[0] & 63).ToString(Strings.Get(28474)));
        }
        string sSerial = "";
        for (int i = 0; i < 5; i++)
        {
            sSerial += (char)((aSerial[i] >> 4) + 48);
            sSerial += (char)(aSerial[i] % 16 + 48);
        }
        return sSerial;
    }

    private bool VerifyCardInfo(CardInfo info, bool bKeyMatch, byte[] aCompare, string sReserved)
    {
        string sSerial = info.Serial;
        int nCardNumber = info.CardNumber;
        InvDetail detail = null;
        if (detail.OldTypeCode == null)
        {
            Logger.Error(string.Format(Strings.Get(34924), m_CswdTaxCard.GetCardClock(), sSerial, nCardNumber));
            return true;
        }
        string sExpected = Strings.Get(18080);
        string sMark = Encoding.GetEncoding(Strings.Get(1336)).GetString(detail.OldTypeCode, 0, sExpected.Length);
        if (sMark != sExpected)
        {
            Logger.Audit(string.Format(Strings.Get(34478), m_CswdTaxCard.GetCardClock(), sSerial, nCardNumber));
            Logger.Error(string.Format(Strings.Get(34540), sSerial, nCardNumber, sMark));
            return false;
        }
        byte[] aStored = CommonTool.GetSubArray(detail.OldTypeCode, 7, 45);
        for (int i = 0; i < 45; i++)
        {
            if (aStored[i] != aCompare[i])
            {
                Logger.Error(string.Format(Strings.Get(34656), sSerial, nCardNumber, i, aStored[i], aCompare[i]));
                Logger.Error(string.Format(Strings.Get(34826), m_CswdTaxCard.GetCardClock(), sSerial, nCardNumber));
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Does not open a session, and converts the buffer whatever CSW_GetClientID returned.
    /// InitializeDevice stores the ID only when that call returns 0.
    /// </summary>
    internal void GenerateDeviceSerial()
    {
        int nLen = 100;
        byte[] machineid = new byte[100];
        CardApi.CSW_GetClientID(machineid, ref nLen);
        m_sEncrpytTerminalID = CommonTool.GetStingByteArray(machineid);
    }

    /// <summary>
    /// Append mode adds data to the end of the file. Otherwise the file is created or truncated
    /// before writing.
    /// </summary>
    private void WriteFile(string sPath, byte[] aData, bool bAppend, int nOffset)
    {
        if (bAppend)
        {
            using (FileStream fs = new FileStream(sPath, FileMode.Append, FileAccess.Write))
            {
                fs.Write(aData, 0, aData.Length);
            }
        }
        else
        {
            using (FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.Write))
            {
                fs.Write(aData, 0, aData.Length);
            }
        }
    }

    /// <summary>
    /// OpenOrCreate does not truncate, so writing at offset 0 replaces only the first aData.Length
    /// bytes. Because the headers are 2048 bytes long, this replaces the header and keeps the
    /// appended records.
    /// </summary>
    private void OverwriteFileHeader(string sPath, byte[] aData)
    {
        using (FileStream fs = new FileStream(sPath, FileMode.OpenOrCreate, FileAccess.Write))
        {
            fs.Seek(0L, SeekOrigin.Begin);
            fs.Write(aData, 0, aData.Length);
        }
    }

    /// <summary>
    /// Builds the header text and copies it into a zero-filled 2048-byte array, keeping only the
    /// low 8 bits of each character. The fixed size lets OverwriteFileHeader replace the header in
    /// place later. A CorpCode shorter than 6 characters, or header text longer than 2048
    /// characters, throws.
    /// </summary>
    private byte[] BuildFileHeader(int nCount)
    {
        string sCorp = m_CswdTaxCard.CorpCode.Substring(0, 6);
        string sYear = m_CswdTaxCard.RepDate.Year.ToString(Strings.Get(26996));
        string sMonth = m_CswdTaxCard.RepDate.Month.ToString(Strings.Get(28474));
        StringBuilder sb = new StringBuilder();
        sb.Append(sCorp);
        sb.Append(Strings.Get(5752));
        sb.Append(sYear);
        sb.Append(sMonth);
        sb.Append(Strings.Get(5752));
        sb.Append(nCount);
        sb.Append(Strings.Get(5752));
        sb.Append(Strings.Get(3308));
        sb.Append(Strings.Get(5758));
        sb.Append(m_CswdTaxCard.TaxCode.Trim());
        sb.Append(Strings.Get(5752));
        sb.Append(m_CswdTaxCard.Machine);
        string sHeader = sb.ToString();
        byte[] aHeader = new byte[2048];
        for (int i = 0; i < sHeader.Length; i++)
        {
            aHeader[i] = (byte)sHeader[i];
        }
        return aHeader;
    }

    /// <summary>
    /// A positive result is logged only, and the buffer is converted and returned anyway.
    /// </summary>
    private string GetPeriodString()
    {
        int nLen = 32;
        byte[] aBuffer = new byte[32];
        int nResult = CardApi.CSW_GetPeriod(aBuffer, ref nLen);
        if (nResult > 0)
        {
            Logger.DeviceInfo(Strings.Get(35046) + nResult, DeviceType.UsbKey2);
        }
        return CommonTool.GetStingByteArray(aBuffer);
    }

    /// <summary>
    /// Both names share the same directory, tax code and timestamp and differ only in their prefix,
    /// which pairs the data file with its error file. If building them fails, both names fall back
    /// to the same resource string.
    /// </summary>
    private void BuildFileNames(ref string sDataFile, ref string sErrorFile)
    {
        try
        {
            string sDir = CommonTool.GetAppDataPath(Strings.Get(35114));
            string sTime = DateTime.Now.ToString(Strings.Get(35132));
            sDataFile = sDir + Strings.Get(35164) + m_CswdTaxCard.TaxCode + sTime + Strings.Get(35184);
            sErrorFile = sDir + Strings.Get(35196) + m_CswdTaxCard.TaxCode + sTime + Strings.Get(35184);
        }
        catch
        {
            sDataFile = Strings.Get(26996);
            sErrorFile = Strings.Get(26996);
        }
    }

    /// <summary>
    /// Opens its own session and encrypts the encoded text into a fixed 200-byte output buffer,
    /// which is then converted to a string. The session is closed at the end.
    /// </summary>
    internal string EncryptText(string sText)
    {
        CardApi.CSW_InitSDR();
        byte[] aInput = Encoding.GetEncoding(Strings.Get(1336)).GetBytes(sText);
        int nLen = aInput.Length;
        byte[] aOutput = new byte[200];
        CardApi.CSW_Encrypt(aInput, nLen, aOutput);
        string sResult = CommonTool.GetStingByteArray(aOutput);
        CardApi.CSW_UninitSDR();
        return sResult;
    }

    /// <summary>
    /// The output buffer is sized at twice the encoded byte count, so a 3-byte input gets a 6-byte
    /// buffer. That doubled count is also what is passed as the length argument.
    /// </summary>
    internal string EncodeHex(string sText)
    {
        CardApi.CSW_InitSDR();
        byte[] aInput = Encoding.GetEncoding(Strings.Get(1336)).GetBytes(sText);
        int nLen = aInput.Length * 2;
        byte[] aOutput = new byte[nLen];
        CardApi.CSW_EncodeHex(aInput, nLen, aOutput);
        string sResult = Encoding.GetEncoding(Strings.Get(1336)).GetString(aOutput);
        CardApi.CSW_UninitSDR();
        return sResult;
    }

    public int GetLastErrorCode()
    {
        int nCode = m_nLastError;
        return nCode;
    }

    /// <summary>
    /// Keeps the code for GetLastErrorCode and rebuilds the prompt text with that code placed
    /// between resource strings.
    /// </summary>
    public void SetLastError(int nCode)
    {
        m_nLastError = nCode;
        this.m_sErrorMessage = Strings.Get(4840) + nCode + Strings.Get(7652) + Strings.Get(5758);
    }

    /// <summary>
    /// After CheckCardState succeeds, it registers the key made from tax code, separator and
    /// machine. Only a positive result is a failure: it shows a prompt and returns false. On
    /// success, the certificate values and the client ID are each stored only when their call
    /// returns 0. The session is then closed. When CheckCardState fails, this method does not close
    /// the session. Exceptions are logged and return false.
    /// </summary>
    internal bool InitializeDevice()
    {
        bool bResult;
        try
        {
            bool bReady = CheckCardState();
            if (bReady)
            {
                m_sRegisterKey = m_CswdTaxCard.TaxCode + Strings.Get(13230) + m_CswdTaxCard.Machine;
                SetLastError(CardApi.CSW_Register(m_sRegisterKey));
                if (GetLastErrorCode() > 0)
                {
                    bReady = false;
                    m_CswdTaxCard.ConfirmMessage(m_sErrorMessage);
                }
                else
                {
                    int nKeyLen = 20;
                    int nIvLen = 20;
                    byte[] aKey = new byte[20];
                    byte[] aIv = new byte[20];
                    if (CardApi.CSW_GetCertInfo(aKey, ref nKeyLen, aIv, ref nIvLen) == 0)
                    {
                        m_sCA = CommonTool.GetStingByteArray(aKey);
                        m_sTer = CommonTool.GetStingByteArray(aIv);
                    }
                    int nIdLen = 100;
                    byte[] machineid = new byte[100];
                    if (CardApi.CSW_GetClientID(machineid, ref nIdLen) == 0)
                    {
                        m_sEncrpytTerminalID = CommonTool.GetStingByteArray(machineid);
                    }
                }
                this._NResult = CardApi.CSW_UninitSDR();
            }
            bResult = bReady;
        }
        catch (Exception ex)
        {
            Logger.Warn(Strings.Get(35216) + ex.ToString());
            bResult = false;
        }
        return bResult;
    }

    /// <summary>
    /// The first call creates the instance with the given TaxCard. Later calls return that same
    /// instance and ignore their argument.
    /// </summary>
    public static TaxCardManager GetInstance(TaxCard taxCard)
    {
        if (m_hInstance == null)
        {
            m_hInstance = new TaxCardManager(taxCard);
        }
        return m_hInstance;
    }

    /// <summary>
    /// Holds the values parsed from a 45-byte info block. Quota, Remaining and Rate are the raw
    /// integers divided by 100.
    /// </summary>
    private class CardInfo
    {
        public double Quota;
        public double Remaining;
        public double Rate;
        public int CardNumber;
        public string CardType;
        public string Serial;
        public string Version;
        public string CheckCode;

        public CardInfo()
        {
        }
    }
}
