namespace Alritec.Framework.MainForm.UpDown
{
    /// <summary>Names of the files the system-option download keeps beside the program.</summary>
    public static class AttributeName
    {
        /// <summary>The company-information file the system-option download replaces.</summary>
        public const string QYXXFileName = "QYXX.xml";
    }
}
