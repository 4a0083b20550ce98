/*
 * Supplies shared string names as public static fields. The first group is computed by
 * Input.大16parse字符g when the class is first used, and the second group is plain literal tag names.
 */
namespace Alritec.Framework.MainForm.Wsbg
{
	public static class BGXX_NAME
	{
		/// <summary>
		/// Initializers run in declaration order during type initialization. If the parse call
		/// throws for any entry, the type fails to initialize, and every later access to any field
		/// here throws TypeInitializationException.
		/// </summary>
		public static string nsrsbh_name = Input.大16parse字符g("겴");
		public static string nsrmc_name = Input.大16parse字符g("게");
		public static string ssswjgdm_name = Input.大16parse字符g("게");
		public static string swjgmc_name = Input.大16parse字符g("겸");
		public static string yxqq_name = Input.大16parse字符g("겸");
		public static string nsrxz_name = Input.大16parse字符g("겼");
		public static string tdqy_name = Input.大16parse字符g("겼");
		public static string syncpfpqybs_name = Input.大16parse字符g("겾");
		public static string tlysqybs_name = Input.大16parse字符g("겾");
		public static string dzfpbs_name = Input.大16parse字符g("곀");
		public static string spbmtsqy_name = Input.大16parse字符g("곀");
		public static string qylx_name = Input.大16parse字符g("곂");
		public static string TaxScaleFlagField = Input.大16parse字符g("곃");
		public static string hysqdm_name = Input.大16parse字符g("계");
		public static string cpyqybs_name = Input.大16parse字符g("계");
		public static string RefinedOilStartTimeField = Input.大16parse字符g("곅");
		public static string RefinedOilEndTimeField = Input.大16parse字符g("곅");
		public static string bmdbz_name = Input.大16parse字符g("곆");
		public static string ExemptionStartTimeField = Input.大16parse字符g("곆");
		public static string ExemptionEndTimeField = Input.大16parse字符g("곇");
		/// <summary>
		/// Tag names of the QYCSTB change list (AnalyzeFromServer_BGXX_QYCSTB): the new values of the
		/// company record and the invoice-limit fields of each FPZL.
		/// </summary>
		public static string XgmzkzpBz = "XGMZKZPBZ";
		/// <summary>
		/// These fields are static but not readonly, so an assignment anywhere changes the value
		/// seen by all callers for the rest of the process.
		/// </summary>
		public static string HysqdmXx = "HYSQDMXX";
		public static string CpyqybzXx = "CPYQYBZXX";
		public static string CpyqylfSj = "CPYQYLFSJ";
		public static string CpyqyjzSj = "CPYQYJZSJ";
		public static string FpzlDm = "FPZLDM";
		public static string DzzgkpEd = "DZZGKPED";
		public static string LxkpSx = "LXKPSX";
		public static string LxkpLjEd = "LXKPLJED";
		public static string YljkpXe_Jdc = "YLJKPXE_JDC";
		public static string YljtpXe_Jdc = "YLJTPXE_JDC";
	}
}
