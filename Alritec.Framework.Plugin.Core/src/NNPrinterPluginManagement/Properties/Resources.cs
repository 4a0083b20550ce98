namespace NNPrinterPluginManagement.Properties
{
    /// <summary>
    /// The keywords of the plug-in XML (element and attribute names, type values) and the texts of
    /// the plug-in loader's log and error messages.
    /// </summary>
    internal static class Resources
    {
        // Elements of a plug-in file: <PlugIn><Runtime><Import/><Library/></Runtime><Path Name="..">functions</Path></PlugIn>
        internal const string PlugIn = "PlugIn";
        /// <summary>
        /// These strings are the XML format itself, so renaming one breaks every existing plug-in
        /// file that uses it.
        /// </summary>
        internal const string Runtime = "Runtime";
        internal const string Import = "Import";
        internal const string Library = "Library";
        internal const string Path = "Path";
        internal const string Print = "Print";

        // Attributes
        internal const string AssemblyName = "AssemblyName";
        internal const string ResourceName = "ResourceName";
        internal const string LibraryName = "LibraryName";
        internal const string Name = "Name";
        internal const string Id = "Id";
        internal const string Text = "Text";
        internal const string Class = "Class";
        internal const string Value = "Value";
        internal const string Tag = "Tag";
        internal const string Module = "Module";
        internal const string Schema = "Schema";
        internal const string Include = "Include";
        internal const string Global = "Global";
        internal const string Visible = "Visible";
        internal const string Trusted = "Trusted";
        internal const string TrustManager = "TrustManager";
        internal const string InsertBefore = "InsertBefore";
        internal const string InsertAfter = "InsertAfter";

        // Values
        internal const string Label = "Label";
        internal const string Command = "Command";
        internal const string Manage = "Manage";
        internal const string CheckBox = "CheckBox";
        internal const string Success = "Success";
        internal const string True = "True";
        internal const string False = "False";
        internal const string Enabled = "Enabled";
        internal const string Dot = ".";

        // Messages
        internal const string Info = "Loading plug-in assembly ";
        /// <summary>
        /// Error0, Error1 and Warn take one string.Format argument. Info, UnknownElement and
        /// UnsupportedType are prefixes joined to a value, hence the trailing space.
        /// </summary>
        internal const string Error0 = "Plug-in assembly {0} was not found";
        internal const string Error1 = "Plug-in assembly {0} could not be loaded";
        internal const string ImportError = "An Import element needs the AssemblyName attribute";
        internal const string UnknownElement = "Unknown element in Runtime: ";
        internal const string UnsupportedType = "Unsupported menu type: ";
        internal const string Warn = "No function with the Id {0} to order against";
    }
}
