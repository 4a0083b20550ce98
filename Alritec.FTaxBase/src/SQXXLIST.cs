/*
 * Holds twenty public boolean flags and no methods, so each flag is false until a caller sets it.
 */
namespace Alritec.FTaxBase
{
	public class SQXXLIST
	{
		/// <summary>
		/// No code here links one flag to another, so any combination of values can be set.
		/// </summary>
		public bool ISCPYBMD;
		public bool ISCPYJX;
		public bool ISCPYSC;
		public bool ISDXQY;
		public bool ISDZFPQY;
		public bool ISESC;
		public bool ISHY;
		public bool ISJDC;
		public bool ISNCPSG;
		public bool ISNCPXS;
		public bool ISPTFP;
		public bool ISPTFPDZ;
		public bool ISPTFPJSP;
		public bool ISSNY;
		public bool ISTDQY;
		public bool ISTLQY;
		public bool ISXGM;
		public bool ISXT;
		public bool ISYBNSR;
		public bool ISZYFP;
	}
}
