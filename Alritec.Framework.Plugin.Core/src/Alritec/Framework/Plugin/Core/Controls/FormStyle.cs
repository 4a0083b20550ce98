namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>How the framework's windows are framed (DockForm._showStyle).</summary>
    public enum FormStyle
    {
        /// <summary>Windows keep their own border and menu (the MDI main window).</summary>
        FormController_JustMenu,
        /// <summary>Plain white windows (the tabbed main window).</summary>
        White
    }
}
