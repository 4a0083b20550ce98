using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Alritec.Fwkp.BusinessObject
{
    /// <summary>
    /// Invoice kind (the callers' FPLX). Values are the tax card's invoice-type codes;
    /// FPLX2Str/ParseInvoiceKind map them to the "0".."6" text form.
    /// </summary>
    [Serializable]
    public enum InvoiceType2
    {
        ZYFP = 0,
        ZZSFP = 1,
        PTFP = 2,
        HYFP = 11,
        JDCFP = 12,
        JSFP = 41,
        ESC = 42,
        DZFP = 51,
        // Kinds only Alritec names (values of their own).
        PTFP_ZY = 3,
        PTFP_DZ = 52,
        CPZFP = 61,
        TYFP = 81,
        ZYFP_PTFP = 200,
        // Other spellings callers use for the same kinds.
        XXFP = ZYFP,
        XHXXTXD = ZYFP,
        Hysy = HYFP,
        HYSY = HYFP,
        Jdcfp = JDCFP,
        JDC = JDCFP,
        Jszp = JSFP,
    }

    /// <summary>Special-invoice category of an invoice or line (the callers' ZYFP_LX).</summary>
    [Serializable]
    public enum InvoiceCategory
    {
        ZYFP = 0,
        HYSY,
        CEZS,
        JZ_50_15,
        NCP_SG,
        NCP_XS,
        SNY,
        SNY_DDZG,
        RLY,
        RLY_DDZG,
        CPY,
        XT_YCL,
        XT_CCP,
        XT_JSJHJ,
        XT_CPJGF,
        // Categories only Alritec names.
        GeneralInvoice,
        SpecialInvoice,
        vat_card_normal,
        vat_roll_normal,
        vat_elec_normal,
        vehicleInvoice,
        vehicleInvoiceElec,
        HY,
        HT,
        HT_ZRDW,
        DZFP,
        DZZP,
        JDC,
        ESC,
        FLSPXS,
        DZSYDPSJZP,
        ZPHZTKPXE,
        ZPHZFKPXE,
    }

    /// <summary>Keys of one goods line (the callers' SPXX).</summary>
    [Serializable]
    public enum InvoiceItemField
    {
        SPMC, GGXH, JLDW, SL, DJ, JE, SLV, SE, HSJBZ, SPSM, FPHXZ, FLBM, SPBH, XSYH, YHSM, LSLVBS, KCE, BZ, BMJC, XTHASH,
        // Keys only Alritec names.
        SPBM, XH, SLVMC, JSJE, SP_DJJE, ZK_RQ, ZK_JE, ZK_HJSE, ZKH, LC, FPSM, FLAG,
        SPHXZ = FPHXZ,
    }

    /// <summary>Nature of a goods line: plain, discounted, discount, list discount and so on.</summary>
    [Serializable]
    public enum LineNature
    {
        SPXX = 0,
        SPXX_ZK = 1,
        ZKXX = 2,
        XHQDZK = 3,
        XJDYZSFPQD = 4,
        XJXHQD = 5,
    }

    /// <summary>How the invoice is being issued (normal, encrypted, from a document ...).</summary>
    public enum OpType
    {
        KP,
        KT,
        KC,
        DJ,
        ER,
    }

    /// <summary>Field a long text is split on when a line is split.</summary>
    public enum SplittingField
    {
        Spmc,
        Jldw,
    }

    /// <summary>
    /// One invoice as built, issued, stored and read back (the callers' Fpxx).
    /// </summary>
    [Serializable]
    public class InvoiceRecord
    {
        public InvoiceType2 fplx;
        public InvoiceCategory zyfpLx;
        public string fpdm = "";
        public string fphm = "";
        public string kprq = "";
        public int kpjh;
        public string jqbh = "";
        public string xsdjbh = "";
        public string jmbbh = "";
        public string mw = "";
        public string jym = "";
        public string yysbz = "";
        public string sign = "";
        public string hxm = "";
        public string gfmc = "";
        public string gfsh = "";
        public string gfdzdh = "";
        public string gfyhzh = "";
        public string xfmc = "";
        public string xfsh = "";
        public string xfdzdh = "";
        public string xfyhzh = "";
        public string xfdh = "";
        public string xfzh = "";
        public string xfdz = "";
        public string xfyh = "";
        public string je = "";
        public string se = "";
        public string sLv = "";
        public string bz = "";
        public string kpr = "";
        public string skr = "";
        public string fhr = "";
        public string zyspmc = "";
        public string zyspsm = "";
        public int bsq;
        public int ssyf;
        public string redNum = "";
        public string blueFpdm = "";
        public string blueFphm = "";
        public string bszt = "";
        public string zfsj = "";
        public string yshwxx = "";
        public string sccjmc = "";
        public string zgswjgdm = "";
        public string zgswjgmc = "";
        public string dw = "";
        public string xcrs = "";
        public string sfzhm = "";
        public string cllx = "";
        public string cpxh = "";
        public string cd = "";
        public string hgzh = "";
        public string jkzmsh = "";
        public string sjdh = "";
        public string fdjhm = "";
        public string clsbdh = "";
        public string bmbbbh = "";
        public string yddk = "";
        public string dkbdbs = "";
        public string fwptlx = "";
        public string fwptbh = "";
        public string randomNum = "";
        public string dzsyh = "";
        public string kpsxh = "";
        public string dy_mb = "";
        public string spfmc = "";
        public string spfnsrsbh = "";
        public string cyrmc = "";
        public string cyrnsrsbh = "";
        public string shrmc = "";
        public string shrnsrsbh = "";
        public string fhrmc = "";
        public string fhrnsrsbh = "";
        public string qyd = "";
        public string czch = "";
        public string ccdw = "";
        public string sbbz = "";
        public string dkqysh = "";
        public string dkqymc = "";
        public string retCode = "";
        public string esc_kpr = "", esc_qylx = "", esc_gfdm = "", esc_gfdz = "", esc_gfdh = "", esc_xfmc = "", esc_xfdm = "",
            esc_xfdz = "", esc_xfdh = "", esc_cpzh = "", esc_djzh = "", esc_cllx = "", esc_cjh = "", esc_cpxh = "", esc_cgsmc = "",
            esc_jymc = "", esc_jydh = "", esc_jydz = "", esc_jysh = "", esc_jyyhzh = "", esc_scmc = "", esc_scdh = "", esc_scdz = "",
            esc_scsh = "", esc_scyhzh = "", esc_flbm = "", esc_xsyh = "", esc_yhsm = "", esc_lslbs = "", esc_zxbm = "", esc_bz = "";
        public bool isRed;
        public bool isBlankWaste;
        public bool isNewJdcfp;
        public bool hzfw;
        public bool zfbz;
        public bool dybz;
        public bool bsbz;
        public bool xfbz;
        public bool isCardMode;
        public bool IsLocked;
        public ulong keyFlagNo;
        public long invQryNo;
        public byte[] rdmByte;
        public object[] data;
        public object OtherFields;
        public Dictionary<string, object> CustomFields;
        public List<Dictionary<InvoiceItemField, string>> Mxxx;
        public List<Dictionary<InvoiceItemField, string>> Qdxx;

        /// <summary>Characters not allowed in the signed text; each becomes '?'.</summary>
        public static string SpecialChar = "\0\t\r\n";

        /// <summary>The unit price printed for a line: its price, else amount over quantity.</summary>
        public string Get_Print_Dj(Dictionary<InvoiceItemField, string> item, int scale, object unused)
        {
            string dj;
            if (item.TryGetValue(InvoiceItemField.DJ, out dj) && !string.IsNullOrEmpty(dj))
            {
                return dj;
            }
            string je, sl;
            item.TryGetValue(InvoiceItemField.JE, out je);
            item.TryGetValue(InvoiceItemField.SL, out sl);
            return FieldFormatter.Text2.Divide(je, sl, 15);
        }

        /// <summary>The remark marker of a deduction (CEZS) invoice, naming the first line's deduction.</summary>
        public string ChangeEzszbz()
        {
            string kce = "";
            if (Mxxx != null && Mxxx.Count > 0)
            {
                Mxxx[0].TryGetValue(InvoiceItemField.KCE, out kce);
            }
            return "差额征税扣除额" + (kce ?? "") + "。";
        }

        /// <summary>Fills the record from the card's copy of the invoice (machine -1: this one).</summary>
        public void RepairInv(Alritec.FTaxBase.InvDetail detail, int machine)
        {
            if (detail == null)
            {
                return;
            }
            fplx = (InvoiceType2)detail.InvType;
            fpdm = detail.TypeCode ?? "";
            fphm = detail.InvNo.ToString();
            kprq = detail.Date.ToString("yyyy-MM-dd HH:mm:ss");
            je = detail.Amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            se = detail.Tax.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            sLv = detail.TaxClass.ToString(System.Globalization.CultureInfo.InvariantCulture);
            zfbz = detail.CancelFlag;
            // The seller is the card's taxpayer; the buyer's tax number leads the stored record
            // (its byte count, then its bytes, as CreateInvoice sent them).
            xfsh = Alritec.Framework.Plugin.Core.TaxCardFactory.CreateTaxCard().TaxCode;
            if (detail.OldTypeCode != null && detail.OldTypeCode.Length >= 4)
            {
                gfsh = System.Text.Encoding.ASCII.GetString(detail.OldTypeCode, 4, Math.Min((int)BitConverter.ToUInt32(detail.OldTypeCode, 0), detail.OldTypeCode.Length - 4));
            }
            ssyf = detail.InvRepPeriod;
            keyFlagNo = detail.KeyFlagNo;
            invQryNo = detail.InvQryNo;
            if (machine >= 0)
            {
                kpjh = machine;
            }
        }

        /// <summary>A deep copy, made through the record's own serialised form.</summary>
        public InvoiceRecord Clone()
        {
            return DeSeriealize(Seriealize());
        }

        public byte[] Seriealize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, this);
                return ms.ToArray();
            }
        }

        public static InvoiceRecord DeSeriealize(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            using (MemoryStream ms = new MemoryStream(data))
            {
                return new BinaryFormatter().Deserialize(ms) as InvoiceRecord;
            }
        }

        /// <summary>The same read, for a record written by the device copy.</summary>
        public static InvoiceRecord DeSeriealize_Linux(byte[] data)
        {
            return DeSeriealize(data);
        }
    }
}
