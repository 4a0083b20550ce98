/*
 * Holds one record's items as plain strings, in groups. Most items have a field label (_name), the
 * value, a display form (_show), and the earlier value and its display form (_old, _show_old), so
 * a caller can keep both forms of each item side by side. Every property reads or writes its
 * single backing field directly, with no conversion, validation or change notification, so setting
 * one member of a group never updates the others. The six items from Cpyqybz through Bmdjzsj have
 * no label field, and _Zs stands alone behind Note. All fields are null until set.
 */
namespace Alritec.Framework.MainForm.Wsbg
{
	public class BGXXModel
	{
		/// <summary>
		/// Label of the Nsrsbh group. The first five fields form one group, and this five-field
		/// layout repeats through the _Xgmzkzpbz fields.
		/// </summary>
		private string _Nsrsbh_name;
		private string _Nsrsbh;
		private string _Nsrsbh_show;
		private string _Nsrsbh_old;
		private string _Nsrsbh_show_old;
		private string _Nsrmc_name;
		private string _Nsrmc;
		private string _Nsrmc_show;
		private string _Nsrmc_old;
		private string _Nsrmc_show_old;
		private string _Ssswjgdm_name;
		private string _Ssswjgdm;
		private string _Ssswjgdm_show;
		private string _Ssswjgdm_old;
		private string _Ssswjgdm_show_old;
		private string _Swjgmc_name;
		private string _Swjgmc;
		private string _Swjgmc_show;
		private string _Swjgmc_old;
		private string _Swjgmc_show_old;
		private string _Nsrxz_name;
		private string _Nsrxz;
		/// <summary>
		/// From Nsrxz onward each group declares _old before _show; only the declaration order
		/// differs, and each property still maps to exactly one field.
		/// </summary>
		private string _Nsrxz_old;
		private string _Nsrxz_show;
		private string _Nsrxz_show_old;
		private string _Tdqy_name;
		private string _Tdqy;
		private string _Tdqy_old;
		private string _Tdqy_show;
		private string _Tdqy_show_old;
		private string _Syncpfpqybs_name;
		private string _Syncpfpqybs;
		private string _Syncpfpqybs_old;
		private string _Syncpfpqybs_show;
		private string _Syncpfpqybs_show_old;
		private string _Tlysqybs_name;
		private string _Tlysqybs;
		private string _Tlysqybs_old;
		private string _Tlysqybs_show;
		private string _Tlysqybs_show_old;
		private string _Dzfpbs_name;
		private string _Dzfpbs;
		private string _Dzfpbs_old;
		private string _Dzfpbs_show;
		private string _Dzfpbs_show_old;
		private string _Spbmtsqy_name;
		private string _Spbmtsqy;
		private string _Spbmtsqy_old;
		private string _Spbmtsqy_show;
		private string _Spbmtsqy_show_old;
		private string _Qylx_name;
		private string _Qylx;
		private string _Qylx_old;
		private string _Qylx_show;
		private string _Qylx_show_old;
		private string _Xgmzkzpbz_name;
		private string _Xgmzkzpbz;
		private string _Xgmzkzpbz_old;
		private string _Xgmzkzpbz_show;
		private string _Xgmzkzpbz_show_old;
		/// <summary>
		/// The Cpyqybz, Cpyqssj, Cpyjzsj, Bmdbz, Bmdqssj and Bmdjzsj groups have four fields each
		/// and no _name label.
		/// </summary>
		private string _Cpyqybz_old;
		private string _Cpyqybz;
		private string _Cpyqybz_show_old;
		private string _Cpyqybz_show;
		private string _Cpyqssj_old;
		private string _Cpyqssj;
		private string _Cpyqssj_show_old;
		private string _Cpyqssj_show;
		private string _Cpyjzsj_old;
		private string _Cpyjzsj;
		private string _Cpyjzsj_show_old;
		private string _Cpyjzsj_show;
		private string _Bmdbz_old;
		private string _Bmdbz;
		private string _Bmdbz_show_old;
		private string _Bmdbz_show;
		private string _Bmdqssj_old;
		private string _Bmdqssj;
		private string _Bmdqssj_show_old;
		private string _Bmdqssj_show;
		private string _Bmdjzsj_old;
		private string _Bmdjzsj;
		private string _Bmdjzsj_show_old;
		private string _Bmdjzsj_show;
		/// <summary>
		/// Single field with no label, display or earlier copy, exposed as Note.
		/// </summary>
		private string _Zs;
		/// <summary>
		/// Stores whatever label string the caller assigns; nothing in this class fills it, so it
		/// stays null until set.
		/// </summary>
		public string Nsrsbh_name
		{
			get
			{
				return this._Nsrsbh_name;
			}
			set
			{
				this._Nsrsbh_name = value;
			}
		}
		/// <summary>
		/// Current value of the Nsrsbh group. Setting it leaves Nsrsbh_show untouched, so a caller
		/// who changes the value must also refresh the display form if both are shown.
		/// </summary>
		public string TaxpayerId
		{
			get
			{
				return this._Nsrsbh;
			}
			set
			{
				this._Nsrsbh = value;
			}
		}
		public string Nsrsbh_show
		{
			get
			{
				return this._Nsrsbh_show;
			}
			set
			{
				this._Nsrsbh_show = value;
			}
		}
		/// <summary>
		/// Nsrsbh_old and Nsrsbh_show_old are plain slots and nothing copies the current value into
		/// them, so the earlier value must be stored here before TaxpayerId is overwritten, or it
		/// is lost.
		/// </summary>
		public string Nsrsbh_old
		{
			get
			{
				return this._Nsrsbh_old;
			}
			set
			{
				this._Nsrsbh_old = value;
			}
		}
		public string Nsrsbh_show_old
		{
			get
			{
				return this._Nsrsbh_show_old;
			}
			set
			{
				this._Nsrsbh_show_old = value;
			}
		}
		public string Nsrmc_name
		{
			get
			{
				return this._Nsrmc_name;
			}
			set
			{
				this._Nsrmc_name = value;
			}
		}
		/// <summary>
		/// TaxpayerName returns _Nsrmc, the value of the Nsrmc group; its label, display and old
		/// forms are the Nsrmc_* properties around it.
		/// </summary>
		public string TaxpayerName
		{
			get
			{
				return this._Nsrmc;
			}
			set
			{
				this._Nsrmc = value;
			}
		}
		public string Nsrmc_show
		{
			get
			{
				return this._Nsrmc_show;
			}
			set
			{
				this._Nsrmc_show = value;
			}
		}
		public string Nsrmc_old
		{
			get
			{
				return this._Nsrmc_old;
			}
			set
			{
				this._Nsrmc_old = value;
			}
		}
		public string Nsrmc_show_old
		{
			get
			{
				return this._Nsrmc_show_old;
			}
			set
			{
				this._Nsrmc_show_old = value;
			}
		}
		public string Ssswjgdm_name
		{
			get
			{
				return this._Ssswjgdm_name;
			}
			set
			{
				this._Ssswjgdm_name = value;
			}
		}
		/// <summary>
		/// TaxAuthorityCode is backed by _Ssswjgdm; the Ssswjgdm_* properties hold its label,
		/// display and old forms.
		/// </summary>
		public string TaxAuthorityCode
		{
			get
			{
				return this._Ssswjgdm;
			}
			set
			{
				this._Ssswjgdm = value;
			}
		}
		public string Ssswjgdm_show
		{
			get
			{
				return this._Ssswjgdm_show;
			}
			set
			{
				this._Ssswjgdm_show = value;
			}
		}
		public string Ssswjgdm_old
		{
			get
			{
				return this._Ssswjgdm_old;
			}
			set
			{
				this._Ssswjgdm_old = value;
			}
		}
		public string Ssswjgdm_show_old
		{
			get
			{
				return this._Ssswjgdm_show_old;
			}
			set
			{
				this._Ssswjgdm_show_old = value;
			}
		}
		public string Swjgmc_name
		{
			get
			{
				return this._Swjgmc_name;
			}
			set
			{
				this._Swjgmc_name = value;
			}
		}
		/// <summary>
		/// TaxAuthorityName is backed by _Swjgmc, with the Swjgmc_* properties as its companions.
		/// </summary>
		public string TaxAuthorityName
		{
			get
			{
				return this._Swjgmc;
			}
			set
			{
				this._Swjgmc = value;
			}
		}
		public string Swjgmc_show
		{
			get
			{
				return this._Swjgmc_show;
			}
			set
			{
				this._Swjgmc_show = value;
			}
		}
		public string Swjgmc_old
		{
			get
			{
				return this._Swjgmc_old;
			}
			set
			{
				this._Swjgmc_old = value;
			}
		}
		public string Swjgmc_show_old
		{
			get
			{
				return this._Swjgmc_show_old;
			}
			set
			{
				this._Swjgmc_show_old = value;
			}
		}
		public string Nsrxz_name
		{
			get
			{
				return this._Nsrxz_name;
			}
			set
			{
				this._Nsrxz_name = value;
			}
		}
		/// <summary>
		/// TaxpayerType maps to _Nsrxz and PreviousTaxpayerType to _Nsrxz_old. In this group the
		/// earlier value has a descriptive name, while its display forms keep the Nsrxz_show names.
		/// </summary>
		public string TaxpayerType
		{
			get
			{
				return this._Nsrxz;
			}
			set
			{
				this._Nsrxz = value;
			}
		}
		public string PreviousTaxpayerType
		{
			get
			{
				return this._Nsrxz_old;
			}
			set
			{
				this._Nsrxz_old = value;
			}
		}
		public string Nsrxz_show
		{
			get
			{
				return this._Nsrxz_show;
			}
			set
			{
				this._Nsrxz_show = value;
			}
		}
		public string Nsrxz_show_old
		{
			get
			{
				return this._Nsrxz_show_old;
			}
			set
			{
				this._Nsrxz_show_old = value;
			}
		}
		public string Tdqy_name
		{
			get
			{
				return this._Tdqy_name;
			}
			set
			{
				this._Tdqy_name = value;
			}
		}
		/// <summary>
		/// Region reads and writes _Tdqy; Tdqy_old, Tdqy_show and Tdqy_show_old complete the group.
		/// </summary>
		public string Region
		{
			get
			{
				return this._Tdqy;
			}
			set
			{
				this._Tdqy = value;
			}
		}
		public string Tdqy_old
		{
			get
			{
				return this._Tdqy_old;
			}
			set
			{
				this._Tdqy_old = value;
			}
		}
		public string Tdqy_show
		{
			get
			{
				return this._Tdqy_show;
			}
			set
			{
				this._Tdqy_show = value;
			}
		}
		public string Tdqy_show_old
		{
			get
			{
				return this._Tdqy_show_old;
			}
			set
			{
				this._Tdqy_show_old = value;
			}
		}
		public string Syncpfpqybs_name
		{
			get
			{
				return this._Syncpfpqybs_name;
			}
			set
			{
				this._Syncpfpqybs_name = value;
			}
		}
		/// <summary>
		/// PilotEnterpriseFlag is _Syncpfpqybs and PreviousPilotEnterpriseFlag is _Syncpfpqybs_old.
		/// The value is a string, so the caller decides how the flag is encoded, and it is stored
		/// unchecked.
		/// </summary>
		public string PilotEnterpriseFlag
		{
			get
			{
				return this._Syncpfpqybs;
			}
			set
			{
				this._Syncpfpqybs = value;
			}
		}
		public string PreviousPilotEnterpriseFlag
		{
			get
			{
				return this._Syncpfpqybs_old;
			}
			set
			{
				this._Syncpfpqybs_old = value;
			}
		}
		public string Syncpfpqybs_show
		{
			get
			{
				return this._Syncpfpqybs_show;
			}
			set
			{
				this._Syncpfpqybs_show = value;
			}
		}
		public string Syncpfpqybs_show_old
		{
			get
			{
				return this._Syncpfpqybs_show_old;
			}
			set
			{
				this._Syncpfpqybs_show_old = value;
			}
		}
		public string Tlysqybs_name
		{
			get
			{
				return this._Tlysqybs_name;
			}
			set
			{
				this._Tlysqybs_name = value;
			}
		}
		/// <summary>
		/// SourceEnterpriseFlag is backed by _Tlysqybs; like the other flags it is stored as an
		/// unchecked string.
		/// </summary>
		public string SourceEnterpriseFlag
		{
			get
			{
				return this._Tlysqybs;
			}
			set
			{
				this._Tlysqybs = value;
			}
		}
		public string Tlysqybs_old
		{
			get
			{
				return this._Tlysqybs_old;
			}
			set
			{
				this._Tlysqybs_old = value;
			}
		}
		public string Tlysqybs_show
		{
			get
			{
				return this._Tlysqybs_show;
			}
			set
			{
				this._Tlysqybs_show = value;
			}
		}
		public string Tlysqybs_show_old
		{
			get
			{
				return this._Tlysqybs_show_old;
			}
			set
			{
				this._Tlysqybs_show_old = value;
			}
		}
		public string Dzfpbs_name
		{
			get
			{
				return this._Dzfpbs_name;
			}
			set
			{
				this._Dzfpbs_name = value;
			}
		}
		/// <summary>
		/// ElectronicInvoiceFlag is backed by _Dzfpbs, and its earlier value by Dzfpbs_old.
		/// </summary>
		public string ElectronicInvoiceFlag
		{
			get
			{
				return this._Dzfpbs;
			}
			set
			{
				this._Dzfpbs = value;
			}
		}
		public string Dzfpbs_old
		{
			get
			{
				return this._Dzfpbs_old;
			}
			set
			{
				this._Dzfpbs_old = value;
			}
		}
		public string Dzfpbs_show
		{
			get
			{
				return this._Dzfpbs_show;
			}
			set
			{
				this._Dzfpbs_show = value;
			}
		}
		public string Dzfpbs_show_old
		{
			get
			{
				return this._Dzfpbs_show_old;
			}
			set
			{
				this._Dzfpbs_show_old = value;
			}
		}
		public string Spbmtsqy_name
		{
			get
			{
				return this._Spbmtsqy_name;
			}
			set
			{
				this._Spbmtsqy_name = value;
			}
		}
		/// <summary>
		/// GoodsCodeScope is backed by _Spbmtsqy.
		/// </summary>
		public string GoodsCodeScope
		{
			get
			{
				return this._Spbmtsqy;
			}
			set
			{
				this._Spbmtsqy = value;
			}
		}
		public string Spbmtsqy_old
		{
			get
			{
				return this._Spbmtsqy_old;
			}
			set
			{
				this._Spbmtsqy_old = value;
			}
		}
		public string Spbmtsqy_show
		{
			get
			{
				return this._Spbmtsqy_show;
			}
			set
			{
				this._Spbmtsqy_show = value;
			}
		}
		public string Spbmtsqy_show_old
		{
			get
			{
				return this._Spbmtsqy_show_old;
			}
			set
			{
				this._Spbmtsqy_show_old = value;
			}
		}
		public string Qylx_name
		{
			get
			{
				return this._Qylx_name;
			}
			set
			{
				this._Qylx_name = value;
			}
		}
		/// <summary>
		/// EnterpriseType is backed by _Qylx.
		/// </summary>
		public string EnterpriseType
		{
			get
			{
				return this._Qylx;
			}
			set
			{
				this._Qylx = value;
			}
		}
		public string Qylx_old
		{
			get
			{
				return this._Qylx_old;
			}
			set
			{
				this._Qylx_old = value;
			}
		}
		public string Qylx_show
		{
			get
			{
				return this._Qylx_show;
			}
			set
			{
				this._Qylx_show = value;
			}
		}
		public string Qylx_show_old
		{
			get
			{
				return this._Qylx_show_old;
			}
			set
			{
				this._Qylx_show_old = value;
			}
		}
		/// <summary>
		/// Every member of the Xgmzkzpbz group has a descriptive name. TaxScaleFlagFieldName is its
		/// label (_Xgmzkzpbz_name), and the next four properties are its value, old value, display
		/// and old display.
		/// </summary>
		public string TaxScaleFlagFieldName
		{
			get
			{
				return this._Xgmzkzpbz_name;
			}
			set
			{
				this._Xgmzkzpbz_name = value;
			}
		}
		/// <summary>
		/// Returns _Xgmzkzpbz, the group's current value and the counterpart of
		/// PreviousTaxScaleFlag; it holds no separate reason text.
		/// </summary>
		public string TaxScaleFlagReason
		{
			get
			{
				return this._Xgmzkzpbz;
			}
			set
			{
				this._Xgmzkzpbz = value;
			}
		}
		public string PreviousTaxScaleFlag
		{
			get
			{
				return this._Xgmzkzpbz_old;
			}
			set
			{
				this._Xgmzkzpbz_old = value;
			}
		}
		public string TaxScaleFlagDisplay
		{
			get
			{
				return this._Xgmzkzpbz_show;
			}
			set
			{
				this._Xgmzkzpbz_show = value;
			}
		}
		public string PreviousTaxScaleFlagDisplay
		{
			get
			{
				return this._Xgmzkzpbz_show_old;
			}
			set
			{
				this._Xgmzkzpbz_show_old = value;
			}
		}
		/// <summary>
		/// In the Cpyqybz group the old value comes first; PreviousRefinedOilEnterpriseFlag and
		/// RefinedOilEnterpriseFlag pair _Cpyqybz_old with _Cpyqybz.
		/// </summary>
		public string PreviousRefinedOilEnterpriseFlag
		{
			get
			{
				return this._Cpyqybz_old;
			}
			set
			{
				this._Cpyqybz_old = value;
			}
		}
		public string RefinedOilEnterpriseFlag
		{
			get
			{
				return this._Cpyqybz;
			}
			set
			{
				this._Cpyqybz = value;
			}
		}
		/// <summary>
		/// Cpyqybz_show_old keeps its short name, while the current display is exposed as
		/// RefinedOilEnterpriseFlagDisplay.
		/// </summary>
		public string Cpyqybz_show_old
		{
			get
			{
				return this._Cpyqybz_show_old;
			}
			set
			{
				this._Cpyqybz_show_old = value;
			}
		}
		public string RefinedOilEnterpriseFlagDisplay
		{
			get
			{
				return this._Cpyqybz_show;
			}
			set
			{
				this._Cpyqybz_show = value;
			}
		}
		/// <summary>
		/// RefinedOilStartTime and its Previous and Display forms are strings, so the date format
		/// is whatever the caller stores; no parsing or range check happens here.
		/// </summary>
		public string PreviousRefinedOilStartTime
		{
			get
			{
				return this._Cpyqssj_old;
			}
			set
			{
				this._Cpyqssj_old = value;
			}
		}
		public string RefinedOilStartTime
		{
			get
			{
				return this._Cpyqssj;
			}
			set
			{
				this._Cpyqssj = value;
			}
		}
		public string Cpyqssj_show_old
		{
			get
			{
				return this._Cpyqssj_show_old;
			}
			set
			{
				this._Cpyqssj_show_old = value;
			}
		}
		public string RefinedOilStartTimeDisplay
		{
			get
			{
				return this._Cpyqssj_show;
			}
			set
			{
				this._Cpyqssj_show = value;
			}
		}
		/// <summary>
		/// RefinedOilEndTime is likewise an unparsed string, so nothing here checks that it falls
		/// after RefinedOilStartTime.
		/// </summary>
		public string PreviousRefinedOilEndTime
		{
			get
			{
				return this._Cpyjzsj_old;
			}
			set
			{
				this._Cpyjzsj_old = value;
			}
		}
		public string RefinedOilEndTime
		{
			get
			{
				return this._Cpyjzsj;
			}
			set
			{
				this._Cpyjzsj = value;
			}
		}
		public string PreviousRefinedOilEndTimeDisplay
		{
			get
			{
				return this._Cpyjzsj_show_old;
			}
			set
			{
				this._Cpyjzsj_show_old = value;
			}
		}
		public string RefinedOilEndTimeDisplay
		{
			get
			{
				return this._Cpyjzsj_show;
			}
			set
			{
				this._Cpyjzsj_show = value;
			}
		}
		/// <summary>
		/// Bmdbz_old and Bmdbz_show_old pair with ExemptionFlag (_Bmdbz) and with Bmdbz_show, whose
		/// display keeps its short name.
		/// </summary>
		public string Bmdbz_old
		{
			get
			{
				return this._Bmdbz_old;
			}
			set
			{
				this._Bmdbz_old = value;
			}
		}
		public string ExemptionFlag
		{
			get
			{
				return this._Bmdbz;
			}
			set
			{
				this._Bmdbz = value;
			}
		}
		public string Bmdbz_show_old
		{
			get
			{
				return this._Bmdbz_show_old;
			}
			set
			{
				this._Bmdbz_show_old = value;
			}
		}
		public string Bmdbz_show
		{
			get
			{
				return this._Bmdbz_show;
			}
			set
			{
				this._Bmdbz_show = value;
			}
		}
		/// <summary>
		/// ExemptionStartTime and ExemptionEndTime, like the refined-oil times, are unparsed
		/// strings with Previous and Display companions; their old displays keep the
		/// Bmdqssj_show_old and Bmdjzsj_show_old names.
		/// </summary>
		public string PreviousExemptionStartTime
		{
			get
			{
				return this._Bmdqssj_old;
			}
			set
			{
				this._Bmdqssj_old = value;
			}
		}
		public string ExemptionStartTime
		{
			get
			{
				return this._Bmdqssj;
			}
			set
			{
				this._Bmdqssj = value;
			}
		}
		public string Bmdqssj_show_old
		{
			get
			{
				return this._Bmdqssj_show_old;
			}
			set
			{
				this._Bmdqssj_show_old = value;
			}
		}
		public string ExemptionStartTimeDisplay
		{
			get
			{
				return this._Bmdqssj_show;
			}
			set
			{
				this._Bmdqssj_show = value;
			}
		}
		public string PreviousExemptionEndTime
		{
			get
			{
				return this._Bmdjzsj_old;
			}
			set
			{
				this._Bmdjzsj_old = value;
			}
		}
		public string ExemptionEndTime
		{
			get
			{
				return this._Bmdjzsj;
			}
			set
			{
				this._Bmdjzsj = value;
			}
		}
		public string Bmdjzsj_show_old
		{
			get
			{
				return this._Bmdjzsj_show_old;
			}
			set
			{
				this._Bmdjzsj_show_old = value;
			}
		}
		public string ExemptionEndTimeDisplay
		{
			get
			{
				return this._Bmdjzsj_show;
			}
			set
			{
				this._Bmdjzsj_show = value;
			}
		}
		/// <summary>
		/// Reads and writes _Zs, which has no label, display or earlier copy.
		/// </summary>
		public string Note
		{
			get
			{
				return this._Zs;
			}
			set
			{
				this._Zs = value;
			}
		}
	}
}
