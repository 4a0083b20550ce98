namespace Alritec.Framework.MainForm.UpDown
{
    /// <summary>The upload/download part of the main window; its name is the category of its log.</summary>
    public class UpDownCore
    {
    }
}
