/*
 * Turns an InvoiceRecord into a flat dictionary. Each key is a localized string looked up by a
 * numeric ID through LocalizedStrings.GetString. Each value is either copied from a record field
 * or converted to int, double, decimal or DateTime. Boolean flags are stored as 1 or 0, and
 * missing data is replaced by empty strings, null or -1. The method reads only its argument and
 * static helpers, and it returns a new dictionary on every call.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Alritec.Fwkp.BusinessObject;
using Alritec.Fwkp.Fpkj.Common;
using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Plugin.Core.Util;

namespace Alritec.Fwkp.Fpkj.DAL
{
	public partial class XXFP : DockForm
	{
		/// <summary>
		/// Builds the dictionary with Dictionary.Add. If two resource IDs resolve to the same text,
		/// Add throws ArgumentException; a null text would throw ArgumentNullException. Each key
		/// therefore has to stay distinct, both across the IDs used here and across every language.
		/// </summary>
		private Dictionary<string, object> FpxxToDictionary(BusinessObject.InvoiceRecord fpxx)
		{
			Dictionary<string, object> dictionary;
			dictionary = new Dictionary<string, object>();
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(330), Invoice.FPLX2Str(fpxx.fplx));
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(154), fpxx.fpdm);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(142), Tool.ObjectToInt(fpxx.fphm));
			// The raw kprq value is first normalized by FormatDateTimeEx and then converted, so
			// the entry holds a DateTime rather than text.
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(364), Tool.ObjectToDateTime(ToolUtil.FormatDateTimeEx(fpxx.kprq)));
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(10920), fpxx.kpjh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14306), fpxx.jqbh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11574), fpxx.xsdjbh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(3198), fpxx.jmbbh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(3190), fpxx.mw);
			// This key is always written with an empty string, whatever the record contains.
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14816), "");
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(446), fpxx.gfmc);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(434), fpxx.gfsh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14318), fpxx.sfzhm);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11318), fpxx.cllx);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14330), fpxx.cpxh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14342), fpxx.cd);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14358), fpxx.hgzh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14366), fpxx.jkzmsh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14378), fpxx.sjdh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14388), fpxx.fdjhm);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14398), fpxx.clsbdh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(514), fpxx.xfmc);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14424), fpxx.xfdh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(502), fpxx.xfsh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14436), fpxx.xfzh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11350), fpxx.xfdz);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11366), fpxx.xfyh);
			// An empty sLv, or one equal to the localized text for ID 15496, stores null instead
			// of a number. Any other text goes through ObjectToDouble.
			bool flag = fpxx.sLv == "" || fpxx.sLv == LocalizationHelper.LocalizedStrings.GetString(15496);
			if (flag)
			{
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(412), null);
			}
			else
			{
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(412), Tool.ObjectToDouble(fpxx.sLv));
			}
			// se and je are both stored as decimal, through ObjectToDecimal.
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(422), Tool.ObjectToDecimal(fpxx.se));
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11334), fpxx.zgswjgmc);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14460), fpxx.zgswjgdm);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(400), Tool.ObjectToDecimal(fpxx.je));
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14472), fpxx.dw);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14486), fpxx.xcrs);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(618), fpxx.kpr);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(598), fpxx.skr);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(608), fpxx.fhr);
			// A null zyspmc is stored as an empty string so that this entry is never null. The
			// neighbouring fields such as zyspsm and bz are copied as they are.
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11382), (fpxx.zyspmc == null) ? "" : fpxx.zyspmc);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14508), fpxx.zyspsm);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(552), fpxx.bz);
			// The flags dybz, zfbz, bsbz and xfbz become the integers 1 or 0. The Qdxx entry
			// records only whether Qdxx is present (1) or null (0), not its contents.
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14496), fpxx.dybz ? 1 : 0);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14896), (fpxx.Qdxx == null) ? 0 : 1);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11292), fpxx.zfbz ? 1 : 0);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11280), fpxx.bsbz ? 1 : 0);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11258), fpxx.xfbz ? 1 : 0);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11430), fpxx.jym);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11270), fpxx.bsq);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11246), fpxx.ssyf);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11398), fpxx.redNum);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(11304), fpxx.yysbz);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(13738), fpxx.yshwxx);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14408), fpxx.sccjmc);
			// A keyFlagNo of zero blanks both this entry and the invQryNo entry. For example,
			// keyFlagNo 0 with invQryNo 5 gives "" and "". keyFlagNo 12 with invQryNo 3 gives "12"
			// and "3".
			bool flag2 = fpxx.keyFlagNo == 0UL;
			if (flag2)
			{
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14526), "");
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14538), "");
			}
			else
			{
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14526), fpxx.keyFlagNo.ToString());
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14538), fpxx.invQryNo.ToString());
			}
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14548), fpxx.bszt);
			// A null sign is stored as an empty string.
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14560), (fpxx.sign == null) ? "" : fpxx.sign);
			// Unlike kprq, zfsj is stored as FormatDateTimeEx returns it, with no DateTime
			// conversion.
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14572), ToolUtil.FormatDateTimeEx(fpxx.zfsj));
			// This key is also always written with an empty string.
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(314), "");
			string text = "";
			// Only a record with isRed set and with both blueFpdm and blueFphm non-empty gets a
			// value here; every other record stores an empty string. For example, blueFpdm "A" and
			// blueFphm "7" give "A", then the separator text for ID 7354, then
			// InvoiceNumberFormatter.Format("7").
			bool flag3 = fpxx.isRed && fpxx.blueFpdm != null && fpxx.blueFphm != null && fpxx.blueFpdm.Length > 0 && fpxx.blueFphm.Length > 0;
			if (flag3)
			{
				text = fpxx.blueFpdm + LocalizationHelper.LocalizedStrings.GetString(7354) + InvoiceNumberFormatter.Format(fpxx.blueFphm);
			}
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14584), text);
			// When OtherFields is present, seven values are copied out of it. Each one is read
			// under the same localized key it is written to. The indexer throws
			// KeyNotFoundException if any of those keys is absent.
			bool flag4 = (Dictionary<string, object>)fpxx.OtherFields != null;
			if (flag4)
			{
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14600), Tool.ObjectToDateTime(ToolUtil.FormatDateTimeEx(((Dictionary<string, object>)fpxx.OtherFields)[LocalizationHelper.LocalizedStrings.GetString(14600)])));
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14612), ((Dictionary<string, object>)fpxx.OtherFields)[LocalizationHelper.LocalizedStrings.GetString(14612)]);
				// The entries for IDs 14624 and 14650 are converted to int; the others keep the
				// type they had in OtherFields.
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14624), Tool.ObjectToInt(((Dictionary<string, object>)fpxx.OtherFields)[LocalizationHelper.LocalizedStrings.GetString(14624)]));
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14636), ((Dictionary<string, object>)fpxx.OtherFields)[LocalizationHelper.LocalizedStrings.GetString(14636)]);
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14650), Tool.ObjectToInt(((Dictionary<string, object>)fpxx.OtherFields)[LocalizationHelper.LocalizedStrings.GetString(14650)]));
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14662), ((Dictionary<string, object>)fpxx.OtherFields)[LocalizationHelper.LocalizedStrings.GetString(14662)]);
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14680), ((Dictionary<string, object>)fpxx.OtherFields)[LocalizationHelper.LocalizedStrings.GetString(14680)]);
			}
			else
			{
				// Without OtherFields, the date entry is parsed from the localized text for ID
				// 2302 through the same two conversions used in the branch above. The two int
				// entries get -1 and the text entries get empty strings, so the same seven keys
				// exist on both paths.
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14600), Tool.ObjectToDateTime(ToolUtil.FormatDateTimeEx(LocalizationHelper.LocalizedStrings.GetString(2302))));
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14612), "");
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14624), -1);
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14636), "");
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14650), -1);
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14662), "");
				dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14680), "");
			}
			// The remaining fields are copied unconverted, so these entries keep the record's own
			// types.
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14706), fpxx.dzsyh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14692), fpxx.kpsxh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14720), fpxx.bmbbbh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14736), fpxx.yddk);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14748), fpxx.dkbdbs);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(13766), fpxx.fwptlx);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14764), fpxx.fwptbh);
			dictionary.Add(LocalizationHelper.LocalizedStrings.GetString(14780), fpxx.randomNum);
			// The returned dictionary is never null.
			return dictionary;
		}
	}
}
