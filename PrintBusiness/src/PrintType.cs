/*
 * Defines the PrintType enum with five print type values, including Print_NULL.
 */
namespace PrintBusiness {
    /// <summary>
    /// 打印类型
    /// </summary>
    public enum PrintType {
        Print_FP,
        Print_QD,
        Print_BatchFP,
        Print_BatchQD,
        Print_NULL
    }
}
