namespace Alritec.Framework.MainForm.UpDown
{
    /// <summary>How a background worker of FormMain ended.</summary>
    public enum CancleStyle
    {
        Cancle,
        Exception
    }

    /// <summary>The result a background worker of FormMain leaves in e.Result.</summary>
    public struct BackWorkCancleStyle
    {
        public CancleStyle CanclType;
    }
}
