namespace MileNia
{
    /// <summary>
    /// Names ConfigHelper reads its settings under.
    /// </summary>
    public static class TELTETORConstants
    {
        /// <summary>
        /// The settings file beside the executable that ConfigHelper reads and writes.
        /// </summary>
        public const string NNPPRINTERPROPERTYFILENAME = "NNPrinterProperty.config";
    }
}
