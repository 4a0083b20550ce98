namespace W
{
    /// <summary>
    /// 打印类型，发票/清单
    /// </summary>
    public enum PrintType
    {
        /// <summary>
        /// 打印发票
        /// </summary>
        Print_FP,
        /// <summary>
        /// 打印清单
        /// </summary>
         Print_QD ,
        /// <summary>
        /// 默认不打印
        /// </summary>
         Print_NULL,
    }
}
