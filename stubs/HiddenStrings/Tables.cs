// Stand-ins for the hidden-string and flag tables, under the names and members their callers
// use; all answer through Stubs.HiddenStrings (see README, "Stand-ins").
using Stubs;

namespace StringLookup
{
    public static class StringTable
    {
        public static string GetString(int id) { return HiddenStrings.Text(id); }
        public static string Get(int id) { return HiddenStrings.Text(id); }
        public static string uQBNJOeZxZ(int id) { return HiddenStrings.Text(id); }
        public static bool IsFlagSet(int id) { return HiddenStrings.Flag("StringTable", id); }
        public static bool IsSet(int id) { return HiddenStrings.Flag("StringTable", id); }
        public static bool GetFlag(int id) { return HiddenStrings.Flag("StringTable", id); }
        public static bool Check(int id) { return HiddenStrings.Flag("StringTable", id); }
        public static bool GetBoolean(int id) { return HiddenStrings.Flag("StringTable", id); }
        public static bool IsValid(int id) { return HiddenStrings.Flag("StringTable", id); }
    }
}

namespace ResourceStrings
{
    public static class StringLookup
    {
        public static string GetString(int id) { return HiddenStrings.Text(id); }
        public static string Get(int id) { return HiddenStrings.Text(id); }
        public static string GetText(int id) { return HiddenStrings.Text(id); }
        public static string AJHOYSOkPT(int id) { return HiddenStrings.Text(id); }
        public static bool IsFlagSet(int id) { return HiddenStrings.Flag("StringLookup", id); }
        public static bool StsOCF9Kds(int id) { return HiddenStrings.Flag("StringLookup", id); }
        public static bool IsDisabled(int id) { return HiddenStrings.Flag("StringLookup", id); }
    }
}

namespace StringResources
{
    public static class MessageTable
    {
        public static string GetString(int id) { return HiddenStrings.Text(id); }
        public static string Get(int id) { return HiddenStrings.Text(id); }
        public static string AJHOYSOkPT(int id) { return HiddenStrings.Text(id); }
        public static bool GetFlag(int id) { return HiddenStrings.Flag("MessageTable", id); }
        public static bool IsFlagSet(int id) { return HiddenStrings.Flag("MessageTable", id); }
        public static bool IsBlocked(int id) { return HiddenStrings.Flag("MessageTable", id); }
        public static bool IsSuppressed(int id) { return HiddenStrings.Flag("MessageTable", id); }
    }
}

namespace StringDecoder
{
    public static class StringResources
    {
        public static string yWa2Tvsy7f(int id) { return HiddenStrings.Text(id); }
    }
}

namespace AppResources
{
    public static class ResourceStrings
    {
        public static string Get(int id) { return HiddenStrings.Text(id); }
        public static string GetString(int id) { return HiddenStrings.Text(id); }
        public static bool IsDisabled(int id) { return HiddenStrings.Flag("ResourceStrings", id); }
        public static bool GetBool(int id) { return HiddenStrings.Flag("ResourceStrings", id); }
    }

    public static class Strings
    {
        public static string Get(int id) { return HiddenStrings.Text(id); }
        public static string tPlKJsqhDr(int id) { return HiddenStrings.Text(id); }
    }
}

namespace Features
{
    public static class FeatureGate
    {
        public static string GetString(int id) { return HiddenStrings.Text(id); }
    }
}

namespace m8MUrKJwRyMgH9RNiEX
{
    public static class FeatureGate
    {
        public static string bpoSWnitI5(int id) { return HiddenStrings.Text(id); }
    }
}

namespace LocalizationHelper
{
    public static class LocalizedStrings
    {
        public static string GetString(int id) { return HiddenStrings.Text(id); }
        public static bool IsEnabled(int id) { return HiddenStrings.Flag("LocalizedStrings", id); }
        public static bool CheckFlag(int id) { return HiddenStrings.Flag("LocalizedStrings", id); }
    }
}

namespace Language
{
    public static class LanguageSupport
    {
        public static string GetStrByID(int id) { return HiddenStrings.Text(id); }
    }
}

/// <summary>The tip texts Alritec.FTaxBase shows by id, through the same placeholders.</summary>
public class MessageBoxTipManager
{
    public static readonly MessageBoxTipManager instance = new MessageBoxTipManager();

    public string GetTipInfo(int id) { return HiddenStrings.Text(id); }
}
