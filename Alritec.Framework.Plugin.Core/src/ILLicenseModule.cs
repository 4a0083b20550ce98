/// <summary>
/// Declares an empty class with no fields, methods or behavior of its own.
/// </summary>
class ILLicenseModule
{


}
