/// <summary>
/// 授权许可模块
/// </summary>
internal class ILLicenseModule
{
    /// <summary>
    /// Empty constructor; the class holds no state.
    /// </summary>
    public ILLicenseModule()
    {
    }
}
