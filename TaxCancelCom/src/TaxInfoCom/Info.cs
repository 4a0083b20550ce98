using System.Windows.Forms;

namespace TaxInfoCom
{
    /// <summary>
    /// 返回的税号结果集中包含如下部分：
    ///     1. IsInvEmpty  是 
    ///     2. IsRepReached 是 
    ///     3. IsLockReached 是 
    ///     4. InvSQInfo 是 发票授权
    ///     5. CompanyName 是  企业名称
    ///     5. LastRepDate 是  上报截止日期 最大上报日期
    ///     6. LocalTime 是  当前系统时间 
    ///     7. RepDate  是  上次上报日期
    ///     8. JGXX 
    ///     9. RegionCode 
    ///     10. CpyBz
    /// </summary>
    public class Info
    {
        /// <summary>
        /// A plain holder with no validation. Unset strings stay null and unset flags stay 0.
        /// </summary>
        private string _taxNo;
        /// <summary>
        /// Flags are stored as int rather than bool. Any value is kept as set, with no 0/1 range
        /// check.
        /// </summary>
        private int _isInvEmpty;
        private int _isRepReached;
        private int _isLockReached;
        private string _invSqInfo;
        private string _companyName;
        /// <summary>
        /// Dates and times are strings passed through unparsed, so their format is whatever the
        /// setter supplies.
        /// </summary>
        private string _lastRepDate;
        private string _localTime;
        private string _repDate;
        private string _jgxx;
        private string _regionCode;
        private string _cpyBz;

        /// <summary>
        /// 税号
        /// </summary>
        public string TaxNo
        {
            get { return _taxNo; }
            set { _taxNo = value; }
        }
        /// <summary>
        /// 发票库存是否为空
        /// </summary>
        public int IsInvEmpty
        {
            get { return _isInvEmpty; }
            set { _isInvEmpty = value; }
        }
        /// <summary>
        /// 是否超过上报时间
        /// </summary>
        public int IsRepReached
        {
            get { return _isRepReached; }
            set { _isRepReached = value; }
        }
        /// <summary>
        /// 是否锁死
        /// </summary>
        public int IsLockReached
        {
            get { return _isLockReached; }
            set { _isLockReached = value; }
        }
        /// <summary>
        /// 发票授权信息
        /// </summary>
        public string InvSQInfo
        {
            get { return _invSqInfo; }
            set { _invSqInfo = value; }
        }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName
        {
            get { return _companyName; }
            set { _companyName = value; }
        }
        /// <summary>
        /// 上报截止日期
        /// </summary>
        public string LastRepDate
        {
            get { return _lastRepDate; }
            set { _lastRepDate = value; }
        }
        /// <summary>
        /// 系统当前时间
        /// </summary>
        public string LocalTime
        {
            get { return _localTime; }
            set { _localTime = value; }
        }
        /// <summary>
        /// 上次上报日期
        /// </summary>
        public string RepDate
        {
            get { return _repDate; }
            set { _repDate = value; }
        }
        public string JGXX
        {
            get { return _jgxx; }
            set { _jgxx = value; }
        }
        /// <summary>
        /// 地区代码
        /// </summary>
        public string RegionCode
        {
            get { return _regionCode; }
            set { _regionCode = value; }
        }
        /// <summary>
        /// cpy标志位
        /// </summary>
        public string CpyBz
        {
            get { return _cpyBz; }
            set { _cpyBz = value; }
        }
    }
}
