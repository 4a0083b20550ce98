namespace Alritec.Framework.MainForm
{
    /// <summary>Editions and taxpayer kinds the main window tells apart.</summary>
    public static class UserType
    {
        /// <summary>TaxCard.SoftVersion of the AIS edition.</summary>
        public const string SOFTSTYLE_AIS = "AIS";

        /// <summary>Characters 8-9 of a 15-character tax code that mark a taxpayer left out of service evaluation.</summary>
        public const string NSRZTDM_LJJTNSR = "LJ";
    }
}
