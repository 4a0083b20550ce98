namespace PrintBusiness
{
    /// <summary>
    /// Record for reporting business data; both fields are strings and stay null until set.
    /// </summary>
    public class ReportClasscs
    {
        /// <summary>
        /// 业务uuid
        /// </summary>
        public string guid { get; set; }
        /// <summary>
        /// 证书和数据
        /// </summary>
        public string data { get; set; }
    }
}
