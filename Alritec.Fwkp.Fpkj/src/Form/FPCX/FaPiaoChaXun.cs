/*
 * Relabels the columns of a WinForms DataGridView according to an invoice-type code, and sets the
 * visibility of three extra columns. Each label is written only when a column with that name
 * exists, so grids without some of these columns are handled without errors. The four switch
 * groups apply the same label set and differ only in the GFSBH label, plus the GFMC label for "9".
 * The final block runs for every code: "7" shows two of the extra columns, and any other code
 * hides all three.
 */
using System;
using System.Windows.Forms;

using Alritec.Framework.Plugin.Core.Controls;

namespace Alritec.Fwkp.Fpkj.Form.FPCX
{
	public partial class FaPiaoChaXun : DockForm
	{
		/// <summary>
		/// Returns without changes when the collection is null or empty. Columns are looked up by
		/// Name through Contains(string), so a name that is absent is skipped instead of causing an
		/// indexer failure. The method returns nothing and only changes HeaderText and Visible on
		/// the existing column objects.
		/// </summary>
		private void ConvertColumnName(DataGridViewColumnCollection cols, string fplx)
		{
			if (cols == null || cols.Count <= 0)
			{
				return;
			}
			// A code that matches no case, including "7" and null, skips the whole switch and
			// leaves these headers as they were.
			switch (fplx)
			{
				// These four codes share one label set, in which GFSBH gets the generic
				// identification-number label.
				case "12":
				case "1":
				case "2":
				case "5":
					if (cols.Contains("GFMC"))
					{
						cols["GFMC"].HeaderText = "购方名称";
					}
					if (cols.Contains("GFSBH"))
					{
						cols["GFSBH"].HeaderText = "购方识别号";
					}
					if (cols.Contains("GFDZDH"))
					{
						cols["GFDZDH"].HeaderText = "购方地址、电话";
					}
					if (cols.Contains("GFYHZH"))
					{
						cols["GFYHZH"].HeaderText = "购方开户行及账号";
					}
					if (cols.Contains("XFMC"))
					{
						cols["XFMC"].HeaderText = "销方名称";
					}
					if (cols.Contains("XFSBH"))
					{
						cols["XFSBH"].HeaderText = "销方识别号";
					}
					if (cols.Contains("XFDZDH"))
					{
						cols["XFDZDH"].HeaderText = "销方地址、电话";
					}
					if (cols.Contains("XFYHZH"))
					{
						cols["XFYHZH"].HeaderText = "销方开户行及账号";
					}
					// JSHJ_XJ, JSHJ_DX and JSHJ are separate column names, and each one is labeled
					// independently if present.
					if (cols.Contains("JSHJ_XJ"))
					{
						cols["JSHJ_XJ"].HeaderText = "价税合计(小写)";
					}
					if (cols.Contains("JSHJ_DX"))
					{
						cols["JSHJ_DX"].HeaderText = "价税合计(大写)";
					}
					if (cols.Contains("HJJE"))
					{
						cols["HJJE"].HeaderText = "合计金额";
					}
					if (cols.Contains("HJSE"))
					{
						cols["HJSE"].HeaderText = "合计税额";
					}
					if (cols.Contains("JSHJ"))
					{
						cols["JSHJ"].HeaderText = "价税合计";
					}
					if (cols.Contains("CZJE"))
					{
						cols["CZJE"].HeaderText = "差额金额";
					}
					break;
				// Same as the group above except for GFSBH, which is labeled as an ID-card number.
				case "3":
					if (cols.Contains("GFMC"))
					{
						cols["GFMC"].HeaderText = "购方名称";
					}
					if (cols.Contains("GFSBH"))
					{
						cols["GFSBH"].HeaderText = "购方身份证号";
					}
					if (cols.Contains("GFDZDH"))
					{
						cols["GFDZDH"].HeaderText = "购方地址、电话";
					}
					if (cols.Contains("GFYHZH"))
					{
						cols["GFYHZH"].HeaderText = "购方开户行及账号";
					}
					if (cols.Contains("XFMC"))
					{
						cols["XFMC"].HeaderText = "销方名称";
					}
					if (cols.Contains("XFSBH"))
					{
						cols["XFSBH"].HeaderText = "销方识别号";
					}
					if (cols.Contains("XFDZDH"))
					{
						cols["XFDZDH"].HeaderText = "销方地址、电话";
					}
					if (cols.Contains("XFYHZH"))
					{
						cols["XFYHZH"].HeaderText = "销方开户行及账号";
					}
					if (cols.Contains("JSHJ_XJ"))
					{
						cols["JSHJ_XJ"].HeaderText = "价税合计(小写)";
					}
					if (cols.Contains("JSHJ_DX"))
					{
						cols["JSHJ_DX"].HeaderText = "价税合计(大写)";
					}
					if (cols.Contains("HJJE"))
					{
						cols["HJJE"].HeaderText = "合计金额";
					}
					if (cols.Contains("HJSE"))
					{
						cols["HJSE"].HeaderText = "合计税额";
					}
					if (cols.Contains("JSHJ"))
					{
						cols["JSHJ"].HeaderText = "价税合计";
					}
					if (cols.Contains("CZJE"))
					{
						cols["CZJE"].HeaderText = "差额金额";
					}
					break;
				// Same label set again; only GFSBH differs, labeled as a foreign individual's
				// identity number.
				case "26":
					if (cols.Contains("GFMC"))
					{
						cols["GFMC"].HeaderText = "购方名称";
					}
					if (cols.Contains("GFSBH"))
					{
						cols["GFSBH"].HeaderText = "购方外国人个人身份号码";
					}
					if (cols.Contains("GFDZDH"))
					{
						cols["GFDZDH"].HeaderText = "购方地址、电话";
					}
					if (cols.Contains("GFYHZH"))
					{
						cols["GFYHZH"].HeaderText = "购方开户行及账号";
					}
					if (cols.Contains("XFMC"))
					{
						cols["XFMC"].HeaderText = "销方名称";
					}
					if (cols.Contains("XFSBH"))
					{
						cols["XFSBH"].HeaderText = "销方识别号";
					}
					if (cols.Contains("XFDZDH"))
					{
						cols["XFDZDH"].HeaderText = "销方地址、电话";
					}
					if (cols.Contains("XFYHZH"))
					{
						cols["XFYHZH"].HeaderText = "销方开户行及账号";
					}
					if (cols.Contains("JSHJ_XJ"))
					{
						cols["JSHJ_XJ"].HeaderText = "价税合计(小写)";
					}
					if (cols.Contains("JSHJ_DX"))
					{
						cols["JSHJ_DX"].HeaderText = "价税合计(大写)";
					}
					if (cols.Contains("HJJE"))
					{
						cols["HJJE"].HeaderText = "合计金额";
					}
					if (cols.Contains("HJSE"))
					{
						cols["HJSE"].HeaderText = "合计税额";
					}
					if (cols.Contains("JSHJ"))
					{
						cols["JSHJ"].HeaderText = "价税合计";
					}
					if (cols.Contains("CZJE"))
					{
						cols["CZJE"].HeaderText = "差额金额";
					}
					break;
				// Differs in two labels: GFMC becomes a passenger-name header and GFSBH a
				// certificate-number header.
				case "9":
					if (cols.Contains("GFMC"))
					{
						cols["GFMC"].HeaderText = "旅客姓名";
					}
					if (cols.Contains("GFSBH"))
					{
						cols["GFSBH"].HeaderText = "购方证件号码";
					}
					if (cols.Contains("GFDZDH"))
					{
						cols["GFDZDH"].HeaderText = "购方地址、电话";
					}
					if (cols.Contains("GFYHZH"))
					{
						cols["GFYHZH"].HeaderText = "购方开户行及账号";
					}
					if (cols.Contains("XFMC"))
					{
						cols["XFMC"].HeaderText = "销方名称";
					}
					if (cols.Contains("XFSBH"))
					{
						cols["XFSBH"].HeaderText = "销方识别号";
					}
					if (cols.Contains("XFDZDH"))
					{
						cols["XFDZDH"].HeaderText = "销方地址、电话";
					}
					if (cols.Contains("XFYHZH"))
					{
						cols["XFYHZH"].HeaderText = "销方开户行及账号";
					}
					if (cols.Contains("JSHJ_XJ"))
					{
						cols["JSHJ_XJ"].HeaderText = "价税合计(小写)";
					}
					if (cols.Contains("JSHJ_DX"))
					{
						cols["JSHJ_DX"].HeaderText = "价税合计(大写)";
					}
					if (cols.Contains("HJJE"))
					{
						cols["HJJE"].HeaderText = "合计金额";
					}
					if (cols.Contains("HJSE"))
					{
						cols["HJSE"].HeaderText = "合计税额";
					}
					if (cols.Contains("JSHJ"))
					{
						cols["JSHJ"].HeaderText = "价税合计";
					}
					if (cols.Contains("CZJE"))
					{
						cols["CZJE"].HeaderText = "差额金额";
					}
					break;
			}
			// Runs after the switch for every code. Because "7" has no switch case, its remaining
			// headers keep whatever text they already had.
			if (fplx == "7")
			{
				if (cols.Contains("SPRQ_CX"))
				{
					cols["SPRQ_CX"].HeaderText = "乘车日期";
					// Visibility is set explicitly, so a column hidden by an earlier call with
					// another code becomes visible again.
					cols["SPRQ_CX"].Visible = true;
				}
				if (cols.Contains("JBR"))
				{
					cols["JBR"].HeaderText = "经办人";
					cols["JBR"].Visible = true;
				}
				if (cols.Contains("SPSJ"))
				{
					cols["SPSJ"].HeaderText = "上车时间";
					// SPSJ stays hidden even for "7", but its header is still set so it reads
					// correctly if it is shown later.
					cols["SPSJ"].Visible = false;
				}
				// The early return stops the block below from hiding the two columns that were
				// just shown.
				return;
			}
			// Every code other than "7", including the ones handled in the switch and unmatched
			// ones, hides all three columns. Calling the method again with a different code
			// therefore reverses what a "7" call made visible.
			if (cols.Contains("SPRQ_CX"))
			{
				cols["SPRQ_CX"].HeaderText = "乘车日期";
				cols["SPRQ_CX"].Visible = false;
			}
			if (cols.Contains("JBR"))
			{
				cols["JBR"].HeaderText = "经办人";
				cols["JBR"].Visible = false;
			}
			if (cols.Contains("SPSJ"))
			{
				cols["SPSJ"].HeaderText = "上车时间";
				cols["SPSJ"].Visible = false;
			}
		}
	}
}
